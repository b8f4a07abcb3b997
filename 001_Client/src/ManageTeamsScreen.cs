using System.Collections.Generic;
using System.Linq;
using Client.Frontend;
using HockeyModules.DataModel;

/// <summary>
/// The saved teams: choose one to edit or delete, or make a new one; CreateTeamScreen comes back
/// here. At least two teams stay, which a quick match needs.
/// </summary>
public class ManageTeamsScreen : MenuScreen
{
    private static ManageTeamsScreen s_Instance;

    /// <summary>
    /// The team banner, shared with CreateTeamScreen.
    /// </summary>
    public ColorSwapDemo Banner;

    /// <summary>
    /// The team list; its onValueChanged calls SelectTeam.
    /// </summary>
    public CycleOption TeamSelect;

    /// <summary>
    /// CreateTeamScreen's index in the menu.
    /// </summary>
    public int CreateTeamScreenIndex;

    private string m_SelectedTeam;

    void Awake()
    {
        s_Instance = this;
    }

    public static void SetGraphicColors(List<TeamColor> colors)
    {
        s_Instance.Banner.SwapColors(colors.Select(x => x.ToUnityColor()).ToList());
    }

    public override void OnTransitionIn()
    {
        base.OnTransitionIn();
        ShowTeams();
    }

    public void SelectTeam(string name)
    {
        m_SelectedTeam = name;
        SetGraphicColors(TeamSaveData.Teams[name].Colors);
    }

    public void NewTeam()
    {
        EditTeam(TeamSaveData.GetEmptyTeam(), false);
    }

    public void EditTeam()
    {
        EditTeam(TeamSaveData.Teams[m_SelectedTeam], true);
    }

    public void DeleteTeam()
    {
        if (TeamSaveData.Teams.Count <= 2)
            return;
        TeamSaveData.DeleteTeam(m_SelectedTeam);
        ShowTeams();
    }

    public void RestoreDefaultTeams()
    {
        TeamSaveData.RestoreDefaultTeams();
        ShowTeams();
    }

    private void ShowTeams()
    {
        TeamSelect.Options = TeamSaveData.Teams.Keys.ToList();
        TeamSelect.SetOption(TeamSelect.Options.Contains(m_SelectedTeam) ? m_SelectedTeam : TeamSelect.Options[0]);
    }

    private void EditTeam(Team team, bool editing)
    {
        CreateTeamScreen.CurrentTeam = team;
        CreateTeamScreen.IsEditing = editing;
        MenuScreenManager.Instance.Transition(CreateTeamScreenIndex);
    }
}
