// Stand-in for the Fungus framework's Draggable2D: only the switch the story commands turn.
using UnityEngine;

namespace Fungus
{
    /// <summary>
    /// An object the player may drag while DragEnabled.
    /// </summary>
    public class Draggable2D : MonoBehaviour
    {
        [SerializeField] protected bool dragEnabled = true;

        public bool DragEnabled
        {
            get { return dragEnabled; }
            set { dragEnabled = value; }
        }
    }
}
