/*
 * Collects settings for a new league: the player's team, an even team count and a season length.
 * CreateLeague shows the loading screen, loads names and runs LeagueSaveData.CreateLeague on a
 * worker thread, checking once per frame until it ends. It then moves to menu screen 7.
 * UnityExtensions copies red, green and blue between TeamColor and Unity's Color.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Client.Frontend;
using Game;
using UnityEngine;
using UnityEngine.UI;

public class CreateLeagueScreen : MenuScreen
{
    public ColorSwapDemo TeamIcon;
    public GameObject Graphic;
    public CycleOption TeamSelect;
    public CycleOption NumTeams;
    public CycleOption NumWeeks;

    string m_SelectedTeam;
    int m_NumTeams;
    int m_NumWeeks = 10;


    public override void OnTransitionIn()
    {
        Graphic.SetActive(true);
        // Load the roster into the drop-downs
        var teamKeys = TeamSaveData.Teams.Keys.ToList();
        TeamSelect.Options = teamKeys;
        m_SelectedTeam = teamKeys[0];
        TeamSelect.SetOption(m_SelectedTeam);

        var numTeamOptions = new List<string>();
        // Only even counts up to the number of saved teams are offered; with 7 teams the options
        // are 2, 4, 6 and 6 is preselected, while fewer than two teams leaves the list empty.
        for(int x = 1; x <= teamKeys.Count; x++)
        {
            if (x % 2 == 0)
                numTeamOptions.Add(x.ToString());
        }
        NumTeams.Options = numTeamOptions;
        NumTeams.SetOption(numTeamOptions[numTeamOptions.Count - 1]);
        base.OnTransitionIn();
    }

    public void SelectTeam(string teamName)
    {
        m_SelectedTeam = teamName;
        var team = TeamSaveData.Teams[teamName];

        TeamIcon.SwapColors(new List<Color> { team.PrimaryColor.ToUnityColor(), team.SecondaryColor.ToUnityColor(), team.TertiaryColor.ToUnityColor() });

        // Update animation
        Graphic.GetComponent<Animator>().speed *= Random.Range(0.9f, 1.1f);
    }

    public void SelectNumTeams(string numTeams)
    {
        m_NumTeams = int.Parse(numTeams);
    }

    public void SetNumWeeks(string numWeeks)
    {
        // Takes the number before the first space, so "12 Weeks" gives 12; m_NumWeeks stays 10
        // until a choice is made.
        m_NumWeeks = int.Parse(numWeeks.Split(' ')[0]);
    }
    
    public void CreateLeague() { StartCoroutine(CreateLeagueCoroutine()); }
    private IEnumerator CreateLeagueCoroutine()
    {
        LoadingScreen.Instance.Toggle(true);
        NameGenerator.LoadNames();

        // The worker reads the three fields when it runs; the loop below yields one frame per
        // check so the UI keeps updating.
        var thread = new Thread(() => LeagueSaveData.CreateLeague(m_SelectedTeam, m_NumTeams, m_NumWeeks));
        thread.Start();

        while (thread.IsAlive)
        {
            yield return null;
        }

        MenuScreenManager.Instance.Transition(7);
    }

    public override void OnTransitionOut()
    {
        Graphic.SetActive(false);
        base.OnTransitionOut();
    }
}

public static class UnityExtensions
{
    public static Color ToUnityColor(this HockeyModules.DataModel.TeamColor color)
    {
        return new Color(color.Red, color.Green, color.Blue);
    }

    public static HockeyModules.DataModel.TeamColor FromUnityColor(this Color color)
    {
        return new HockeyModules.DataModel.TeamColor(color.r, color.g, color.b);
    }
}
