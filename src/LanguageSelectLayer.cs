/*
 * Borderless layer that applies the chosen language, records that it was picked manually, and then
 * runs the callback from Initialize if one was given.
 */
using System;
using UnityEngine.Events;

public class LanguageSelectLayer : LayerBase
{
    private Action _callback;

    public override BordersType NeedBorders
    {
        get { return BordersType.None; }
    }

    public void Initialize(Action callback)
    {
        _callback = callback;
    }

    public void OnSelectLang(string lang)
    {
        OwlLocalization.SetActiveLanguage(lang);
        GameSettings.LanguageManualSelected = true;
        if (_callback != null)
            _callback();
    }
}
