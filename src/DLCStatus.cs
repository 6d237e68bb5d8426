using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

/// <summary>
/// Promised is zero, so an unset status reads as Promised.
/// </summary>
public enum DLCStatus
{
    Promised, Released, Bought, //owner
    Downloading, Installed, //if downloadable
    Locked, //no download sertification
}
