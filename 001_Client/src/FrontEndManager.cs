/*
 * While the static m_Started is false, plays music, turns off UI input and loads saved teams and
 * settings. It waits until two seconds from the start have passed, hides the loading screen and
 * re-enables input. After another second it plays the title sheen. Later loads only start the
 * music.
 */
using System;
using System.Collections;
using HockeyModules.DataModel;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Object = System.Object;
using Rewired.Integration.UnityUI;

public class FrontEndManager : MonoBehaviour
{
    public Animator TitleSheen;

    private static bool m_Started = false;

    // Load music and initialize data
    IEnumerator Start()
    {
        MusicManager.Instance.Play();

        if (!m_Started)
        {
            var rsim = EventSystem.current.GetComponent<RewiredStandaloneInputModule>();
            rsim.enabled = false;
            var loadFinished = DateTime.UtcNow + TimeSpan.FromSeconds(2.0f);

            TeamSaveData.LoadTeams();
            ClientSettings.LoadSettings();
            yield return new WaitUntil(() => loadFinished < DateTime.UtcNow);
            LoadingScreen.Instance.ToggleControllerMsg(false);
            LoadingScreen.Instance.Toggle(false);
            rsim.enabled = true;

            m_Started = true;
            yield return new WaitForSeconds(1.0f);
            TitleSheen.Play("titleintro");
        }
    }

    void OnDestroy()
    {
        
    }
}
