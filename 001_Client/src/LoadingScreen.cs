using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The persistent overlay shown while scenes load; every scene change goes through it.
/// </summary>
public class LoadingScreen : MonoBehaviour
{
    public static LoadingScreen Instance { get; private set; }

    /// <summary>
    /// The overlay, and the controller message shown on it at boot.
    /// </summary>
    public GameObject Overlay;
    public GameObject ControllerMsg;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Shows the overlay and loads the scene at the next frame. At boot (showControllerMsg) the
    /// overlay also shows the controller message and stays until the loaded scene hides it; otherwise
    /// it goes once the scene has loaded.
    /// </summary>
    public void LoadScene(string scene, bool showControllerMsg = false)
    {
        Toggle(true);
        ToggleControllerMsg(showControllerMsg);
        SceneManager.LoadScene(scene);
        if (!showControllerMsg)
            StartCoroutine(HideWhenLoaded());
    }

    /// <summary>
    /// Loads the first scene alone and each next one beside it once the one before has started, so
    /// "Server" runs before "Client" connects to it. The overlay stays until the last scene hides it.
    /// </summary>
    public void LoadScenes(string[] scenes)
    {
        Toggle(true);
        StartCoroutine(LoadScenesInTurn(scenes));
    }

    public void Toggle(bool on)
    {
        Overlay.SetActive(on);
    }

    public void ToggleControllerMsg(bool on)
    {
        ControllerMsg.SetActive(on);
    }

    private IEnumerator HideWhenLoaded()
    {
        yield return null;
        Toggle(false);
    }

    private IEnumerator LoadScenesInTurn(string[] scenes)
    {
        for (int i = 0; i < scenes.Length; i++)
        {
            SceneManager.LoadScene(scenes[i], i == 0 ? LoadSceneMode.Single : LoadSceneMode.Additive);
            yield return null;
        }
    }
}
