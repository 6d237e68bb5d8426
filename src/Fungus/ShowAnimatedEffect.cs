/*
 * Plays an assigned AnimatedEffect under the main camera's EffectLocation child and resumes the
 * block through the effect's callback; the location lookup is cached in a static field shared by
 * every instance.
 */
using UnityEngine;

namespace Fungus
{
	[CommandInfo("Effects",
				 "AnimatedEffect",
				 "Effect with animator")]
	public class ShowAnimatedEffect : Command
    {
        public bool WaitUntilFinished;

		public AnimatedEffect CurrentEffect;

        public bool UseDefaultValues;

        public float Speed = 1f;

        static Transform _location;

        public override void OnEnter()
		{
            if(_location==null)
            {
                _location = Camera.main.transform.Find("EffectLocation");
            }
            if (_location == null)
            {
                Debug.Log("EffectLocation not found!");
                Continue();
                return;
            }

            if (CurrentEffect != null)
            {
				// Passing false keeps the effect's local transform, so it is placed relative to
				// the location rather than keeping its world position.
				CurrentEffect.transform.SetParent(_location, false);
				EffectOption option = new EffectOption()
				{
					Alpha = 1f,
					FadeDuration = 0.5f,
					Speed = Speed,
					WaitUntilFinished = WaitUntilFinished
				};
				// Continue is passed as the callback, so PlayEffect decides when the block moves
				// on.
				CurrentEffect.PlayEffect(option, Continue);
            }
            else
            {
                Continue();
            }
		}
		
		public override string GetSummary()
		{
            if(CurrentEffect!=null)
            {
                return CurrentEffect.name;
            }
            return string.Empty;
		}
		
		public override Color GetButtonColor() 
		{
			return new Color32(255, 200, 100, 255);
		}
	}
}
