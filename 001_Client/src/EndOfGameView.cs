/*
 * Watches the cached game state each frame and opens the end-of-game panel once the game reaches
 * Gameover, filling it with the final score, the winner and the team colors. Opening switches
 * every Rewired player from the Gameplay map to the Menu map, and closing switches them back.
 * While the panel is up, UIStart asks the player to confirm a return to the Frontend scene, and
 * UICancel closes the panel outside league games.
 */
using Client.Frontend;
using HockeyModules.ClientApi;
using HockeyModules.DataModel;
using Rewired;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class EndOfGameView : MonoBehaviour
{
    public GameObject ViewRoot;
    /// <summary>
    /// Set when Gameover is first seen and reset when the state leaves it, so a later Gameover
    /// opens the panel again.
    /// </summary>
    private bool m_triggered = false;
    public Text Score;
    public Text Winner;
    public Text homeTeamName;
    public Text awayTeamName;
    public List<Image> HomeTeamPrimaryColors;
    public List<Image> HomeTeamSecondarycolors;
    public List<Image> AwayTeamPrimaryColors;
    public List<Image> AwayTeamSecondarycolors;
    public GameObject BackButton;
    public Text homeStatsTitle;
    public Text awayStatsTitle;

    /// <summary>
    /// For one second after m_triggered is set, Update keeps asking for the panel to open. After
    /// that a player can close it and it stays closed.
    /// </summary>
    private TimeSpan m_LockLength = TimeSpan.FromSeconds(1);
    private DateTime m_LockStart = DateTime.MinValue;

    void Start()
    {

    }

    void Update()
    {
        if (ClientApi.Cache != null && ClientApi.Cache.GameState != null)
        {
            if (!m_triggered)
            {
                if (ClientApi.Cache.GameState.GameState == EGameState.Gameover)
                {
                    m_triggered = true;
                    m_LockStart = DateTime.UtcNow;
                }
            }
            else
            {
                if (ClientApi.Cache.GameState.GameState != EGameState.Gameover)
                {
                    m_triggered = false;
                }
            }
        }

        // This runs every frame during that second. ToggleEOGView returns early while the panel is
        // already active, so the panel is filled only once.
        if (m_triggered && m_LockStart + m_LockLength > DateTime.UtcNow)
        {
            ToggleEOGView(true);
        }

        if (ViewRoot.activeInHierarchy)
        {
            // Every player's input is polled, so any controller can act on the panel.
            foreach (Player playerInput in ReInput.players.AllPlayers)
            {
                if (playerInput.GetButtonDown("UIStart"))
                {
                    Continue();
                }

                if (playerInput.GetButtonDown("UICancel") && !Client.ServerSettings.IsLeagueGame)
                {
                    Resume();
                }
            }
        }
    }

    private void Continue()
    {
        PopupManager.Instance.Show("Exit to Main Menu.", "Are you sure?", new ModalDialog.ButtonConfig
        {
            Text = "Exit",
            OnPress = () =>  GoToFrontend()
        }, ModalDialog.ButtonConfig.Cancel);
    }

    private void GoToFrontend()
    {
        // League games store a starting screen index on MenuScreenManager before the Frontend
        // scene loads.
        if (Client.ServerSettings.IsLeagueGame)
        {
            MenuScreenManager.StartingScreenIndex = 7;
        }
        PopupManager.Instance.Hide();
        LoadingScreen.Instance.LoadScene("Frontend", false);
    }
    private void Resume()
    {
        ToggleEOGView(false);
    }

    private void ToggleEOGView(bool on)
    {
        if (on)
        {
            // Don't intitialize if already active
            if (ViewRoot.activeInHierarchy)
            {
                return;
            }

            // League games call GameReporter.CaptureGame at the moment the panel is first filled.
            if (Client.ServerSettings.IsLeagueGame)
            {
                GameReporter.CaptureGame();
            }
            

            int homeScore = ClientApi.Cache.HomeScore;
            int awayScore = ClientApi.Cache.AwayScore;
            // The winner's score is printed first: home 2 and away 4 gives "4 - 2". With equal
            // scores isHomeWinner is false, so the away branch decides both the score order and
            // the winner text.
            bool isHomeWinner = homeScore > awayScore;
            Score.text = isHomeWinner ? string.Format("{0} - {1}", homeScore, awayScore) : string.Format("{0} - {1}", awayScore, homeScore);
            ETeam winner = isHomeWinner ? ETeam.Home : ETeam.Away;
            Winner.text = ClientApi.Cache.Teams[winner].Name + " win!";
            Color homeColor = ClientApi.Cache.Teams[ETeam.Home].PrimaryColor.ToUnityColor();
            Color homeColor2 = ClientApi.Cache.Teams[ETeam.Home].SecondaryColor.ToUnityColor();
            Color awayColor = ClientApi.Cache.Teams[ETeam.Away].PrimaryColor.ToUnityColor();
            Color awayColor2 = ClientApi.Cache.Teams[ETeam.Away].SecondaryColor.ToUnityColor();
            homeTeamName.text = ClientApi.Cache.Teams[ETeam.Home].Name;
            awayTeamName.text = ClientApi.Cache.Teams[ETeam.Away].Name;
            // Name text is black on a light primary color and white otherwise, as judged by
            // Utils.IsLightColor.
            homeTeamName.color = Utils.IsLightColor(homeColor) ? Color.black : Color.white;
            awayTeamName.color = Utils.IsLightColor(awayColor) ? Color.black : Color.white;
            homeStatsTitle.text = ClientApi.Cache.Teams[ETeam.Home].Name;
            awayStatsTitle.text = ClientApi.Cache.Teams[ETeam.Away].Name;
            homeStatsTitle.color = Utils.IsLightColor(homeColor) ? Color.black : Color.white;
            awayStatsTitle.color = Utils.IsLightColor(awayColor) ? Color.black : Color.white;
            HomeTeamPrimaryColors.ForEach(x => x.color = homeColor);
            AwayTeamPrimaryColors.ForEach(x => x.color = awayColor);
            HomeTeamSecondarycolors.ForEach(x => x.color = homeColor2);
            AwayTeamSecondarycolors.ForEach(x => x.color = awayColor2);
            // The back button is hidden in league games, which matches Update ignoring UICancel
            // there.
            BackButton.SetActive(!Client.ServerSettings.IsLeagueGame);
        }

        // Showing and hiding both pass through here: showing disables the Gameplay maps and
        // enables the Menu maps, and hiding does the reverse.
        ReInput.players.AllPlayers.ToList().ForEach(x => x.controllers.maps.SetMapsEnabled(!on, "Gameplay"));
        ReInput.players.AllPlayers.ToList().ForEach(x => x.controllers.maps.SetMapsEnabled(on, "Menu"));

        ViewRoot.SetActive(on);
    }
}
