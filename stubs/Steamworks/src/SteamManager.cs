// Plain stand-in for SteamManager, the component that starts the Steam client library: Steam is not
// running here, so Initialized is false.
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    /// <summary>
    /// False: Steam is not running. A test may set it to stand for a signed-in Steam user.
    /// </summary>
    public static bool Initialized { get; set; }
}
