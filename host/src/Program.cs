using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>
    /// Does the engine's part: registers the scenes the code loads by name and runs the player loop.
    /// </summary>
    public static class Program
    {
        public static void RegisterScenes()
        {
            SceneManager.Register("Server", ServerScene.Build);
        }

        public static void Main(string[] args)
        {
            RegisterScenes();
            PlayerLoop.Run(() => false, Timeout.InfiniteTimeSpan);
        }
    }
}
