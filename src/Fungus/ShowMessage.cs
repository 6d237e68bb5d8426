using System;
using UnityEngine.Events;

namespace Fungus
{
    /// <summary>
    /// Holds the button settings a MessageLayer is shown with.
    /// </summary>
    public class ShowMessage
    {
        /// <summary>
        /// One message button: its localization key and what it runs.
        /// </summary>
        [Serializable]
        public class ButtonSetting
        {
            public string TextId;
            public UnityEvent Event;
        }
    }
}
