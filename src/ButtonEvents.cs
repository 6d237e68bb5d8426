/*
 * Pairs a FungusMessage string with a UnityEvent in one Serializable record.
 */
using System;
using UnityEngine.Events;

[Serializable]
public class ButtonEvents
{
    public string FungusMessage;
    public UnityEvent Event;
}
