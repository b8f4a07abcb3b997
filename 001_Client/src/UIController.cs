/*
 * Creates the notification view and menu under UIRoot and switches players between menu and
 * gameplay input. LoadUI must run first, because Update and ToggleGameMenu use m_Menu. Update acts
 * only once ClientApi.Cache and the menu both exist. While the menu is hidden, any player's Start
 * opens it; while it is shown, UIStart or Return closes it and transitions to no screen.
 */
using UnityEngine;
using System.Linq;
using Client.Frontend;
using HockeyModules.ClientApi;

public class UIController : MonoBehaviour {
    public Transform UIRoot;
    public MenuScreenManager MenuPrefab;
    public NotificationView NotificationView;

    private MenuScreenManager m_Menu;
    private GameViewController m_GameViewController;
    private MenuFXManager m_Sounds;

    public void LoadUI()
    {
        Instantiate(NotificationView, UIRoot);
        m_Menu = Instantiate(MenuPrefab, UIRoot);
        m_GameViewController = FindObjectOfType<GameViewController>();
        m_Sounds = m_Menu.GetComponent<MenuFXManager>();

        // If the instantiated menu is already active, this returns early without playing a sound
        // or switching input maps.
        ToggleGameMenu(true);
        m_Menu.Transition(EMenu.MainMenu);
    }

    // Update is called once per frame
    void Update()
    {
        if (ClientApi.Cache != null && m_Menu != null) {
            // Inputs go to the game only while the menu is hidden.
            ClientApi.SendingInputs = !m_Menu.gameObject.activeSelf;

            foreach (var player in Rewired.ReInput.players.AllPlayers) {
                // activeSelf is re-read for each player. If the first player opens the menu, later
                // players in the same frame are tested against UIStart instead of Start.
                if (!m_Menu.gameObject.activeSelf) {
                    if (player.GetButtonDown("Start")) {
                        ToggleGameMenu(true);
                    }
                } else if (player.GetButtonDown("UIStart") || Input.GetKeyDown(KeyCode.Return) /* debug */) {
                    ToggleGameMenu(false);
                    m_Menu.Transition(EMenu.None);
                }
            }
        }
    }

    public void ToggleGameMenu(bool on) {
        // The early return stops the sound from replaying and the maps from being reset when
        // nothing changes.
        if (m_Menu.gameObject.activeSelf == on) {
            return;
        }

        if (on) {
            m_Sounds.PlaySelect();
        } else {
            m_Sounds.PlayCancel();
        }

        m_Menu.gameObject.SetActive(on);
        // Gameplay maps are enabled only while the menu is off, and Menu maps only while it is on.
        Rewired.ReInput.players.AllPlayers.ToList().ForEach(x => x.controllers.maps.SetMapsEnabled(!on, "Gameplay"));
        Rewired.ReInput.players.AllPlayers.ToList().ForEach(x => x.controllers.maps.SetMapsEnabled(on, "Menu"));
        Cursor.visible = on;
    }
}
