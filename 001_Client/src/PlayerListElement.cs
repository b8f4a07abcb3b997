/*
 * Shows one player's name, with arrows that reflect the team and a background tint set by the
 * parent list.
 */
using HockeyModules.ClientApi.CacheObjects;
using UnityEngine;
using UnityEngine.UI;

public class PlayerListElement : MonoBehaviour
{
    public Text Name;
    public GameObject LeftArrow;
    public GameObject RightArrow;
    public Image Background;

    public void SetViewData(PlayerListViewData data)
    {
        // Names over 10 characters keep their first 9 plus "...", so an 11-character name becomes
        // 12 characters. The data's Name field is overwritten.
        if (data.Name.Length > 10)
        {
            data.Name = data.Name.Substring(0, 9) + "...";
        }

        Name.text = data.Name;
        SetTeam(data.Team);
    }

    public void SetTeam(EPlayerTeam team)
    {
        // Home shows only the right arrow, Away only the left, and any other team shows both.
        LeftArrow.SetActive(team != EPlayerTeam.Home);
        RightArrow.SetActive(team != EPlayerTeam.Away);
    }

    public void SetColor(Color color)
    {
        Background.color = color;
    }
}
