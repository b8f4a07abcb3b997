/*
 * Sets up the pre-match screen for the next scheduled league game. On entry it looks up both teams
 * in the league save and writes them into ServerSettings. It resets visibility to Private, AI to
 * on and difficulty to Normal, then shows each team's name, colours, rank and record. The OnSet
 * handlers turn option labels into ServerSettings values. ClickStart loads the Server and Client
 * scenes with whatever ServerSettings then holds. SimulateGame asks for confirmation and, on
 * accept, resolves the game through the league save and goes back.
 */
using System.Collections.Generic;
using System.Linq;
using Game;
using HockeyModules.DataModel;
using UnityEngine;
using UnityEngine.UI;

namespace Client.Frontend
{
    public class CreateLeagueGameScreen : MenuScreen
    {
        public ColorSwapDemo HomeIcon;
        public ColorSwapDemo AwayIcon;
        public CycleOption GameVisibility;
        public CycleOption Difficulty;
        public GameObject[] Graphics;
        public InputField GameName;
        public Text HomeTeamName;
        public Text AwayTeamName;
        Team m_HomeTeam;
        Team m_AwayTeam;
        public Text HomeTeamRecord;
        public Text AwayTeamRecord;

        public override void OnTransitionIn()
        {
            LeagueDb.LeagueGame game = LeagueScreen.NextGame;
            Dictionary<string, Team> teams = LeagueSaveData.GetTeams();

            // A missing next game is logged and the base transition still runs, so the screen
            // opens without teams or records filled in and ServerSettings keeps its earlier teams.
            if (game == null) {
                Debug.LogError("Tried to create server for game that doesn't exist.");
                base.OnTransitionIn();
                return;
            }

            // Both lookups throw if the game names a team absent from the league save; the same
            // dictionary also fills m_HomeTeam and m_AwayTeam below.
            ServerSettings.HomeTeam = teams[game.HomeTeamName];
            ServerSettings.AwayTeam = teams[game.AwayTeamName];

            HomeIcon.InitColorSwapTex();
            AwayIcon.InitColorSwapTex();
            OnSetServerPublic("Private");
            GameVisibility.SetOption("Private");
            OnSetAIEnabled("Enabled");
            OnSetDifficulty("Normal");
            Difficulty.SetOption("Normal");

            m_HomeTeam = teams[game.HomeTeamName];
            m_AwayTeam = teams[game.AwayTeamName];

            HomeTeamName.text = m_HomeTeam.Name;
            AwayTeamName.text = m_AwayTeam.Name;

            // Single throws unless exactly one standing carries the team's name; rank is the list
            // position plus one, so the team at index 0 shows as rank 1.
            var homeStanding = LeagueScreen.TeamStandings.Single(x => x.Name == LeagueScreen.NextGame.HomeTeamName);
            var awayStanding = LeagueScreen.TeamStandings.Single(x => x.Name == LeagueScreen.NextGame.AwayTeamName);

            int homeRank = LeagueScreen.TeamStandings.IndexOf(homeStanding)+1;
            int awayRank = LeagueScreen.TeamStandings.IndexOf(awayStanding)+1;

            HomeTeamRecord.text = Utils.GetRecordString(homeRank, homeStanding.Wins, homeStanding.Losses);
            AwayTeamRecord.text = Utils.GetRecordString(awayRank, awayStanding.Wins, awayStanding.Losses);

            // Toggle animation
            base.OnTransitionIn();
            Graphics[0].SetActive(true);
            // Animator speed is multiplied, not set, so the random 0.9 to 1.1 factor compounds
            // across each visit and each ChangeColors call.
            Graphics[0].GetComponent<Animator>().speed *= Random.Range(0.9f, 1.1f);
            Graphics[1].SetActive(true);
            Graphics[1].GetComponent<Animator>().speed *= Random.Range(0.9f, 1.1f);
            ChangeColors();
        }

        public override void OnTransitionOut()
        {
            Graphics[0].SetActive(false);
            Graphics[1].SetActive(false);
            base.OnTransitionOut();
        }

        private void ChangeColors()
        {
            var homeTeam = m_HomeTeam;
            var awayTeam = m_AwayTeam;

            // Each icon receives three colours in primary, secondary, tertiary order.
            HomeIcon.SwapColors(new List<Color>{ homeTeam.PrimaryColor.ToUnityColor(), homeTeam.SecondaryColor.ToUnityColor(), homeTeam.TertiaryColor.ToUnityColor() });
            AwayIcon.SwapColors(new List<Color>{ awayTeam.PrimaryColor.ToUnityColor(), awayTeam.SecondaryColor.ToUnityColor(), awayTeam.TertiaryColor.ToUnityColor() });

            // Update animation
            Graphics[0].GetComponent<Animator>().speed *= Random.Range(0.9f, 1.1f);
            Graphics[1].GetComponent<Animator>().speed *= Random.Range(0.9f, 1.1f);

            HomeTeamName.text = homeTeam.Name;
            HomeTeamName.color = homeTeam.PrimaryColor.ToUnityColor();

            AwayTeamName.text = awayTeam.Name;
            AwayTeamName.color = awayTeam.PrimaryColor.ToUnityColor();
        }

        public void ClickStart()
        {
            // Both scenes start from ServerSettings as left by the entry code and the handlers
            // below.
            LoadingScreen.Instance.LoadScenes(new[] { "Server", "Client" });
        }

        public void OnSetServerName(string name)
        {
            ServerSettings.ServerName = name;
        }

        public void OnSetAIEnabled(string enabled)
        {
            ServerSettings.AIEnabled = enabled == "Enabled";
        }

        public void OnSetDifficulty(string hardMode)
        {
            // Only the exact label "Normal" gives Normal difficulty; every other string gives
            // Easy.
            ServerSettings.Difficulty = hardMode == "Normal" ? EGameDifficulty.Normal : EGameDifficulty.Easy;
        }

        public void OnSetServerPublic(string pub)
        {
            // Labels other than the three listed leave visibility and the name field unchanged;
            // only Public shows the name field, pre-filled with the current ServerName.
            if (pub == "Public") {
                ServerSettings.SetGameVisibility(EGameVisibility.Public);
                GameName.gameObject.SetActive(true);
                GameName.text = ServerSettings.ServerName;
            }
            else if (pub == "Friends Only") {
                GameName.gameObject.SetActive(false);
                ServerSettings.SetGameVisibility(EGameVisibility.Friends);
            }
            else if (pub == "Private") {
                GameName.gameObject.SetActive(false);
                ServerSettings.SetGameVisibility(EGameVisibility.Private);
            }
        }

        public void SimulateGame()
        {
            PopupManager.Instance.Show("Simulate", "Are you sure you want to simulate this game?",
                new ModalDialog.ButtonConfig { Text = "Simulate", OnPress = DoSimulate },
                ModalDialog.ButtonConfig.Cancel);
        }

        private void DoSimulate()
        {
            // Simulates the game, closes the dialog as every other button does, then returns to
            // the previous screen.
            LeagueSaveData.SimulateGame(LeagueScreen.NextGame);
            PopupManager.Instance.Hide();
            MenuScreenManager.Instance.Back();
        }
    }
}
