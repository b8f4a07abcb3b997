using System.Collections.Generic;
using Client.Frontend;
using HockeyModules.DataModel;
using UnityEngine;
using UnityEngine.UI;

public class CreateTeamScreen : MenuScreen
{
    /// <summary>
    /// Up to 3, assumes primary, alternate, other
    /// </summary>
    public ColorPicker[] Pickers;

    /// <summary>
    /// Team name input.
    /// </summary>
    public InputField TeamName;

    /// <summary>
    /// Static so the team to edit is set before this screen opens; it must hold at least three
    /// colours.
    /// </summary>
    public static Team CurrentTeam;
    public static bool IsEditing;
    public GameObject Graphic;

    public override void OnTransitionIn()
    {
        Graphic.SetActive(true);
        base.OnTransitionIn();
        Init();
    }

    public override void OnTransitionOut()
    {
        TeamName.text = string.Empty;
        IsEditing = false;
        Graphic.SetActive(false);
        base.OnTransitionOut();
    }

    private void Update()
    {
    }

    /// <summary>
    /// Load team info for the selected team and populate the color selections.
    /// </summary>
    private void Init()
    {
        // A team with a name counts as being edited and keeps its colours; a new team starts each
        // picker on black.
        var editing = !string.IsNullOrEmpty(CurrentTeam.Name);

        for (int i = 0; i < 3; i++)
        {
            var color = CurrentTeam.Colors[i].ToUnityColor();
            Pickers[i].CurrentColor = editing ? color : Color.black;

            int index = i; // Cache the index so it doesn't change in the delegate
            // The last visit's listener goes first, so each entry adds the only one.
            Pickers[i].onValueChanged.RemoveAllListeners();
            Pickers[i].onValueChanged.AddListener(x => ChangeButtonColor(x, index));
            // The banner and the team take the colour the picker shows.
            ChangeButtonColor(Pickers[i].CurrentColor, i); // Update the banner
        }
        TeamName.text = CurrentTeam.Name;
        // The name cannot change while editing an existing team.
        TeamName.interactable = !IsEditing;
    }

    /// <summary>
    /// Called when a new color button gets clicked.
    /// Sets the selected team's dictionary entry with the new team colors.
    /// </summary>
    private void ChangeButtonColor(Color color, int section)
    {
        // A new Team is built with one colour section swapped, 0 primary, 1 secondary, 2 tertiary,
        // the rest kept.
        CurrentTeam = new Team(
            CurrentTeam.Name,
            section == 0 ? color.FromUnityColor() : CurrentTeam.PrimaryColor, 
            section == 1 ? color.FromUnityColor() : CurrentTeam.SecondaryColor, 
            section == 2 ? color.FromUnityColor() : CurrentTeam.TertiaryColor);

        ManageTeamsScreen.SetGraphicColors(CurrentTeam.Colors);
    }
    

    public void OnSaveTeam()
    {
        // An empty name means nothing is saved and the screen stays open.
        if(string.IsNullOrEmpty(TeamName.text))
        {
            return;
        }

        var colors = new List<TeamColor>
        {
            CurrentTeam.Colors[0],
            CurrentTeam.Colors[1],
            CurrentTeam.Colors[2]
        };
        var newTeam = new Team(TeamName.text, colors[0], colors[1], colors[2]);
        TeamSaveData.AddTeam(newTeam);
        MenuScreenManager.Instance.Back();
    }
}
