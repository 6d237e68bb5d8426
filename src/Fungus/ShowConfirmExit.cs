/*
 * When the command runs, it pushes an ExitConfirmLayer through LayersManager and calls Instantiate
 * with true on what Push returns.
 */
using UnityEngine;

namespace Fungus
{
	[CommandInfo("ODL",
				 "Show Exit Confirm",
				 "Shows Exit confirm dialog")]
	public class ShowConfirmExit : Command
	{

        [SerializeField]
        protected ButtonEvents YesEvent;

        [SerializeField]
        protected ButtonEvents NoEvent;
        
        public override void OnEnter()
		{
            LayersManager.Push<ExitConfirmLayer>().Instantiate(true);
        }
        
		public override Color GetButtonColor() 
		{
			return new Color32(191, 235, 217, 255);
		}
	}
}
