// Stand-in for the SteamManager component that starts the Steam client connection; the stand-in
// has no client to start, Starter only holds a reference to it.
using UnityEngine;

/// <summary>
/// The scene's Steam connection object.
/// </summary>
public class SteamManager : MonoBehaviour
{
}
