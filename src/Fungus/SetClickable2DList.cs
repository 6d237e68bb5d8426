/*
 * Sets the click-enabled flag of every assigned Clickable2D to one shared boolean value when the
 * command runs, then lets the block continue.
 */
using UnityEngine;

namespace Fungus
{
    [CommandInfo("Sprite",
                 "Set Clickable 2D List",
                 "Sets a Clickable2D components to be clickable / non-clickable.")]
    public class SetClickable2DList : Command 
    {  
        [Tooltip("Reference to Clickable2D component on a gameobject")]
        [SerializeField] protected Clickable2D[] targetClickable2D;

        [SerializeField] [Tooltip("Set to true to enable the component")]
        protected BooleanData activeState;

        public override void OnEnter()
        {
			foreach (var target in targetClickable2D)
			{
				// Null slots in the array are skipped, so unassigned entries do not stop the other
				// targets from being set.
				if (target != null)
				{
					target.ClickEnabled = activeState.Value;
				}
			}
            Continue();
        }
        public override string GetSummary()
        {
			// Only a null array gives the error; an empty array still shows the normal summary.
			if (targetClickable2D == null)
            {
                return "Error: No Clickable2D component selected";
            }
            return "clickable  = " + activeState.GetDescription();
        }
        
        public override Color GetButtonColor() 
        {
            return new Color32(235, 191, 217, 255);
        }
    }
}
