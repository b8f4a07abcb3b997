/*
 * Displays one player's stat row from a view model that holds team, name, goals and assists.
 * Points are not stored but computed as goals plus assists, the same sum BoxscoreView sorts by.
 */
using HockeyModules.DataModel;
using UnityEngine.UI;
using UnityEngine;

public class PlayerStatLineView : MonoBehaviour
{
    public Text Name;
    public Text Goals;
    public Text Assists;
    public Text Points;

    public void SetViewData(PlayerStatLineViewModel model)
    {
        Name.text = model.Name;
        Goals.text = model.Goals.ToString();
        Assists.text = model.Assists.ToString();
        Points.text = (model.Goals + model.Assists).ToString();
    }
}

public class PlayerStatLineViewModel
{
    public ETeam Team;
    public string Name;
    public int Goals;
    public int Assists;
}
