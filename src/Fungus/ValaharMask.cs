/*
 * Fadable mask overlay placed under the main camera's EffectLocation, with an optional tattoo
 * object and an eyes effect; the last instance enabled becomes CurrentMask. Show stores its
 * options, fades the mask in through AlphaManager if it is not already visible, and can chain the
 * eyes effect after that. Hide fades it out. With WaitUntilFinished, callbacks wait out the fade
 * in a coroutine; otherwise they run at once. The stored options are what GetState and SetState
 * save and restore.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PNetJson;
using UnityEngine;
using UnityEasing;

namespace Fungus
{
    [ExecuteInEditMode]

    public class ValaharMask : AlphaModifier,IHasState
    {
        private AlphaManager _alphaManager;
        private ValaharMaskOptions _lastOptions;


        public static ValaharMask CurrentMask;

        public GameObject Tattoo;
        public Effect EyesEffect;

        /// <summary>
        /// Hidden whenever either Alpha or AlphaMaster is zero.
        /// </summary>
        private bool IsVisible
        {
            get { return Alpha * AlphaMaster > 0; }
        }

        /// <summary>
        /// The AlphaManager is created before base.Awake runs, and AlphaMaster is zeroed so the
        /// mask starts invisible.
        /// </summary>
        protected override void Awake()
        {
            _alphaManager = new AlphaManager(this);
            base.Awake();
            AlphaMaster = 0f;
        }

        public void OnEnable()
        {
            CurrentMask = this;
        }

        /// <summary>
        /// When the eyes effect is wanted, the callback is wrapped, so the eyes start only after
        /// the mask's show finishes. They are hidden instantly and then shown with the fade, so
        /// they always start from transparent.
        /// </summary>
        public void Show(ValaharMaskOptions options, Action callback)
        {
            _lastOptions = options;

            
            Transform effectLocation = Camera.main.transform.Find("EffectLocation");
            transform.SetParent(effectLocation, false);
            Tattoo.SetActive(options.Tattoo);
            Action c = callback;
            if (options.EyesEffect)
            {    
                c = () =>
                {
                    EffectOption eyeOption = new EffectOption()
                    {
                        Alpha = 1,
                        FadeDuration = options.FadeDuration,
                        WaitUntilFinished = options.WaitUntilFinished,
                        Speed = 1
                    };
                    EyesEffect.gameObject.SetActive(true);
                    EyesEffect.Hide(new EffectOption(){FadeDuration = 0},null);
                    EyesEffect.Show(eyeOption,callback);
                };
            }
            ShowMask(options,c);
            
            
        }

        /// <summary>
        /// If the mask is already visible, nothing fades and the callback runs at once. If it is
        /// not, the eyes are switched off first so they cannot appear before the mask.
        /// </summary>
        private void ShowMask(ValaharMaskOptions options, Action callback)
        {
            
            if (!IsVisible)
            {
                EyesEffect.gameObject.SetActive(false);
                Tattoo.SetActive(options.Tattoo);
                _alphaManager.Show(this, options.FadeDuration, options.Alpha);
                if (options.WaitUntilFinished)
                {
                    StartCoroutine(WaitRoutine(options.FadeDuration,callback));
                    return;
                }
            }

            if (callback != null) callback();
        }

        public class ValaharMaskOptions
        {
            public ValaharMaskOptions()
            {

            }
            public bool Tattoo { get; set; }
            public bool EyesEffect { get; set; }
            public float Alpha { get; set; }
            public float FadeDuration { get; set; }
            public bool WaitUntilFinished { get; set; }
        }


        /// <summary>
        /// The options are cleared first, so saved state reads as hidden even while the fade is
        /// still running. A mask that is already invisible runs the callback at once.
        /// </summary>
        public void Hide(ValaharMaskOptions options, Action callback)
        {
            _lastOptions = null;
            if (IsVisible)
            {
                _alphaManager.Hide(this, options.FadeDuration);
                if (options.WaitUntilFinished)
                {
                    StartCoroutine(WaitRoutine(options.FadeDuration, callback));
                    return;
                }
                
            }

            if (callback != null) callback();
        }

        IEnumerator WaitRoutine(float time, Action callback)
        {
            yield return new WaitForSeconds(time);
            if (callback != null) callback();
        }

        /// <summary>
        /// The "tatoo" key is spelled this way here and in SetState, so the two must stay the same.
        /// WaitUntilFinished is not saved.
        /// </summary>
        public JSONValue GetState()
        {
            return _lastOptions == null? new JSONValue(false): new JSONValue(new JSONObject(new []
            {
                new JOPair("tatoo",_lastOptions.Tattoo),
                new JOPair("eyes",_lastOptions.EyesEffect),
                new JOPair("alpha",_lastOptions.Alpha),
                new JOPair("fade_duration",_lastOptions.FadeDuration),
            }));
        }

        /// <summary>
        /// Only a false boolean hides the mask, instantly. Any other state is read as saved options
        /// and shown without waiting.
        /// </summary>
        public void SetState(JSONValue state)
        {
            if (state.Type == JSONValueType.Boolean && !(bool)state)
            {
              
                Hide(new ValaharMaskOptions()
                {
                    FadeDuration = 0,
                    WaitUntilFinished = false
                },null);
             
            }
            else
            {
             
                Show(new ValaharMaskOptions()
                {
                    Tattoo = (bool)state["tatoo"],
                    EyesEffect = (bool)state["eyes"],
                    Alpha = (float)state["alpha"],
                    FadeDuration = (float)state["fade_duration"],
                    WaitUntilFinished = false
                },null);
            }
        }
    }
}
