/*
 * Keeps one list element per player id and places each under the home, away or spectator root,
 * with a color for its team. New elements are created under the spectator root, and
 * SetListElementState then moves and recolors them. The same call handles later team changes.
 */
using Client.Frontend;
using HockeyModules.ClientApi.CacheObjects;
using HockeyModules.DataModel;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerListView : MenuScreen
{
    public PlayerListElement PlayerListElementPrefab;
    public Transform PlayerListRoot;
    public Transform HomeRoot;
    public Transform AwayRoot;
    public Color NeutralColor;
    public Text HomeTeam;
    public Text AwayTeam;

    /// <summary>
    /// Keyed by player id. Ids must be unique, because Dictionary.Add throws on a duplicate key.
    /// </summary>
    private Dictionary<int, PlayerListElement> m_PlayerList = new Dictionary<int, PlayerListElement>();

    public void SetTeamNames(Team homeTeam, Team awayTeam)
    {
        HomeTeam.text = homeTeam.Name;
        HomeTeam.color = homeTeam.PrimaryColor.ToUnityColor();
        AwayTeam.text = awayTeam.Name;
        AwayTeam.color = awayTeam.PrimaryColor.ToUnityColor();
    }

    public void AddPlayerListElement(PlayerListViewData data)
    {
        PlayerListElement element = Instantiate(PlayerListElementPrefab, PlayerListRoot, false);
        element.SetViewData(data);
        m_PlayerList.Add(data.Id, element);
        SetListElementState(data.Id, data.Team, data.ColorId);
    }

    public bool SetListElementState(int id, EPlayerTeam team, int colorId)
    {
        PlayerListElement element;
        // An unknown id returns false and changes nothing. A known id returns true, even when the
        // team falls to the logged default case.
        if (m_PlayerList.TryGetValue(id, out element))
        {
            element.SetTeam(team);
            switch (team)
            {
                case EPlayerTeam.Home:
                    element.transform.SetParent(HomeRoot);
                    // Home and away elements take the player's color from ViewSettings by colorId,
                    // while spectators get NeutralColor.
                    element.SetColor(ViewSettings.Instance.GetPlayerColor(colorId));
                    break;
                case EPlayerTeam.Spectator:
                    element.transform.SetParent(PlayerListRoot);
                    element.SetColor(NeutralColor);
                    break;
                case EPlayerTeam.Away:
                    element.transform.SetParent(AwayRoot);
                    element.SetColor(ViewSettings.Instance.GetPlayerColor(colorId));
                    break;
                default:
                    Debug.LogError("Unhandled player list element state: " + team);
                    break;
            }

            return true;

        }

        return false;
    }

    public void RemovePlayerListElement(int id)
    {
        // The indexer throws KeyNotFoundException for an id that is not in the list.
        Destroy(m_PlayerList[id].gameObject);
        m_PlayerList.Remove(id);
    }

    public void DespawnPlayerList()
    {
        foreach (var element in m_PlayerList)
        {
            // DestroyImmediate removes the objects within this call rather than at the end of the
            // frame.
            DestroyImmediate(element.Value.gameObject);
        }

        m_PlayerList.Clear();
        m_PlayerList = new Dictionary<int, PlayerListElement>();
    }
}
