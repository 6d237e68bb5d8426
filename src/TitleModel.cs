/*
 * Serializable title entry: its kind, mascot name, text lines and display delay.
 */
using System;

[Serializable]
public struct TitleModel
{
    public TitleType Type;
    public string MascotName;
    public string[] Text;
    public float Delay;
}
