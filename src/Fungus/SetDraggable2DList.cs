/*
 * Sets the drag-enabled flag of every assigned Draggable2D to the same boolean value, then
 * continues the block; the command is hidden from the component menu.
 */
using UnityEngine;

namespace Fungus
{
	[AddComponentMenu("")]
    [CommandInfo("Sprite",
                 "Set Draggable 2D List",
                 "Sets a Draggable2D components to be draggable / non-draggable.")]
    public class SetDraggable2DList : Command 
    {
		[SerializeField] [Tooltip("Reference to Draggable2D component on a gameobject")]
        protected Draggable2D[] targetDraggable2D;

        [SerializeField] [Tooltip("Set to true to enable the component")]
        protected BooleanData activeState;

        public override void OnEnter()
        {
			foreach (var target in targetDraggable2D)
			{
				// Null entries are skipped, leaving the remaining targets to be updated.
				if (target != null)
				{
					target.DragEnabled = activeState.Value;
				}
			}
            Continue();
        }
        
        public override string GetSummary()
        {
			// An empty array passes this check and produces the normal summary text.
			if (targetDraggable2D == null)
            {
                return "Error: No Draggable2D components selected";
            }
            return "draggable = " + activeState.GetDescription();
        }
        
        public override Color GetButtonColor() 
        {
            return new Color32(235, 191, 217, 255);
        }
    }
}
