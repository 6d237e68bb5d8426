// Stand-in for the Fungus framework's SayDialog: the story text box, with the game's own
// additions (style type and the borders the dialog layer asks for).
using UnityEngine;
using UnityEngine.UI;

namespace Fungus
{
    /// <summary>
    /// A dialog box showing the story text; ActiveSayDialog is the one the story writes to.
    /// </summary>
    public class SayDialog : MonoBehaviour
    {
        public enum StyleType
        {
            Default,
            Comic
        }

        /// <summary>
        /// The dialog the story currently writes to, null when none.
        /// </summary>
        public static SayDialog ActiveSayDialog { get; set; }

        public StyleType DialogType;

        /// <summary>
        /// Borders DialogsLayer asks for while this dialog is active.
        /// </summary>
        public BordersType NeedBorders;

        public Text StoryText;

        /// <summary>
        /// Empties the story text.
        /// </summary>
        public virtual void Clear()
        {
            if (StoryText != null)
            {
                StoryText.text = string.Empty;
            }
        }
    }
}
