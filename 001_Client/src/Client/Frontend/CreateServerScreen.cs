/*
 * Lets the player pick any two teams for a game. On entry it takes the team set from the league
 * save or the general team save, depending on ServerSettings.IsLeagueGame. It starts with the
 * first two teams and fills two CycleOption pickers, each list leaving out the team chosen on the
 * other side. Names sort ignoring a leading "The ". OnSetHomeTeam and OnSetAwayTeam store a pick
 * in the field and in ServerSettings, recolour the icons and rebuild the opposite list so one team
 * can't face itself. Visibility defaults to Public, and the AI toggle is hidden for league games.
 */
using System.Collections.Generic;
using System.Linq;
using Game;
using HockeyModules.DataModel;
using UnityEngine;
using UnityEngine.UI;


namespace Client.Frontend
{
    public class CreateServerScreen : MenuScreen
    {
        public ColorSwapDemo HomeIcon;
        public ColorSwapDemo AwayIcon;
        public CycleOption HomeSelect;
        public CycleOption AwaySelect;
        public CycleOption AIToggle;
        public CycleOption GameVisibility;
        public GameObject[] Graphics;
        public InputField GameName;
        public Text HomeTeamName;
        public Text AwayTeamName;
        Team m_HomeTeam;
        Team m_AwayTeam;
        Dictionary<string, Team> m_Teams;

        public override void OnTransitionIn()
        {
            m_Teams = ServerSettings.IsLeagueGame ? LeagueSaveData.GetTeams() : TeamSaveData.Teams;

            HomeIcon.InitColorSwapTex();
            AwayIcon.InitColorSwapTex();
            OnSetServerPublic("Public");
            GameVisibility.SetOption("Public");
            OnSetAIEnabled("Enabled");
            AIToggle.gameObject.SetActive(!ServerSettings.IsLeagueGame);

            // Skip(1).First() throws when fewer than two teams exist; which teams come first
            // follows the dictionary's enumeration order.
            m_HomeTeam = m_Teams.Values.First();
            m_AwayTeam = m_Teams.Values.Skip(1).First();

            // The query is lazy and is enumerated again by each Where below; sorting drops a
            // leading "The ", so "The Bears" sorts as "Bears".
            var teams = m_Teams.Values
                .Select(x => x.Name)
                .OrderBy(x => x.StartsWith("The ") ? x.Substring(4) : x);

            if (!m_Teams.Keys.Contains(m_HomeTeam.Name) || !m_Teams.Keys.Contains(m_AwayTeam.Name))
            {
                m_HomeTeam = m_Teams.Values.First();
                m_AwayTeam = m_Teams.Values.Skip(1).First();
            }

            // Each side's options exclude the other side's team, so with teams A, B, C, home A and
            // away B, the home list is A, C and the away list is B, C.
            HomeSelect.Options = teams.Where(x => x != m_AwayTeam.Name).ToList();
            HomeSelect.SetOption(m_HomeTeam.Name);
            AwaySelect.Options = teams.Where(x => x != m_HomeTeam.Name).ToList();
            AwaySelect.SetOption(m_AwayTeam.Name);
            HomeTeamName.text = m_HomeTeam.Name;
            // Within this screen, ServerSettings.HomeTeam and AwayTeam are written by
            // OnSetHomeTeam and OnSetAwayTeam, not by this entry code.
            AwayTeamName.text = m_AwayTeam.Name;

            // Toggle animation
            base.OnTransitionIn();
            Graphics[0].SetActive(true);
            Graphics[0].GetComponent<Animator>().speed *= Random.Range(0.9f, 1.1f);
            Graphics[1].SetActive(true);
            Graphics[1].GetComponent<Animator>().speed *= Random.Range(0.9f, 1.1f);
            // ChangeColors paints both icons and name labels from m_HomeTeam and m_AwayTeam, so it
            // runs after they are chosen.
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
            // Any label other than "Normal" selects Easy.
            ServerSettings.Difficulty = hardMode == "Normal" ? EGameDifficulty.Normal : EGameDifficulty.Easy;
        }

        public void OnSetServerPublic(string pub)
        {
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

        public void OnSetHomeTeam(string name)
        {
            // Throws for a name not in m_Teams, which is filled only in OnTransitionIn, so this
            // handler relies on an earlier transition.
            m_HomeTeam = m_Teams[name];
            ServerSettings.HomeTeam = m_HomeTeam;
            ChangeColors();

            var teams = m_Teams.Values.Select(x => x.Name).OrderBy(x => x.StartsWith("The ") ? x.Substring(4) : x);
            // Only the away list is rebuilt, dropping the new home team from it; the home list is
            // left as it was.
            AwaySelect.Options = teams.Where(x => x != m_HomeTeam.Name).ToList();
        }

        public void OnSetAwayTeam(string name)
        {
            m_AwayTeam = m_Teams[name];
            ServerSettings.AwayTeam = m_AwayTeam;
            ChangeColors();

            var teams = m_Teams.Values.Select(x => x.Name).OrderBy(x => x.StartsWith("The ") ? x.Substring(4) : x);
            HomeSelect.Options = teams.Where(x => x != m_AwayTeam.Name).ToList();
        }
    }
}
