using System.Linq;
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
            SceneManager.Register("Boot", BootScene.Build);
            SceneManager.Register("Frontend", FrontendScene.Build);
            SceneManager.Register("Server", ServerScene.Build);
            SceneManager.Register("Client", ClientScene.Build);
        }

        /// <summary>
        /// As a build made to run headless too: in batch mode (-batchmode) the dedicated server, the
        /// "Server" scene; else the boot scene, which goes on to "Frontend" (or joins the server id
        /// given).
        /// </summary>
        public static void Main(string[] args)
        {
            RegisterScenes();
            SceneManager.LoadScene(args.Contains("-batchmode") ? "Server" : "Boot");
            PlayerLoop.Run(() => false, Timeout.InfiniteTimeSpan);
        }
    }
}
