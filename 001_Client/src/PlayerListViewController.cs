/*
 * Keeps a PlayerListView in step with the client's player cache. Awake clears the view and
 * subscribes to join, leave and game join or leave events. Start sets team names and adds one row
 * per cached player. Each event then updates, adds or removes a row by player id, and OnDestroy
 * unsubscribes the same four handlers.
 */
using UnityEngine;
using HockeyModules.ClientApi;
using HockeyModules.DataModel;
using HockeyModules.ClientApi.CacheObjects;
using HockeyModules.Networking;

[RequireComponent(typeof(PlayerListView))]
public class PlayerListViewController : MonoBehaviour
{
    private PlayerListView m_View;

    /// <summary>
    /// Use this for initialization
    /// </summary>
    public void Awake()
    {
        m_View = GetComponent<PlayerListView>();
        m_View.DespawnPlayerList();
        ClientApi.OnPlayerJoined += PlayerJoined;
        ClientApi.OnPlayerLeft += PlayerLeft;
        ClientApi.OnPlayerJoinedGame += SetPlayerTeam;
        // Joining and leaving a game both route to SetPlayerTeam, which reapplies the player's
        // team and colour to the row.
        ClientApi.OnPlayerLeftGame += SetPlayerTeam;
    }

    public void Start()
    {
        // Set team names
        m_View.SetTeamNames(ClientApi.Cache.Teams[ETeam.Home], ClientApi.Cache.Teams[ETeam.Away]);

        // Set up player list.
        BuildPlayerList();
    }

    public void PlayerJoined(Player player)
    {
        // When SetListElementState reports false, a row is built from the player, added, and then
        // given its team and colour.
        if (!m_View.SetListElementState(player.Id, player.Team, player.ColorId))
        {
            PlayerListViewData playerData = new PlayerListViewData
            {
                Id = player.Id,
                Name = player.Name,
                Team = player.Team,
                ColorId = player.ColorId,
            };

            m_View.AddPlayerListElement(playerData);
            m_View.SetListElementState(player.Id, player.Team, player.ColorId);
        }
    }

    public void PlayerLeft(Player player)
    {
        m_View.RemovePlayerListElement(player.Id);
    }

    private void SetPlayerTeam(Player p)
    {
        m_View.SetListElementState(p.Id, p.Team, p.ColorId);
    }

    private void BuildPlayerList()
    {
        // AddPlayerListElement gives each row its team and colour state.
        foreach (var p in ClientApi.Cache.Players.Values)
        {
            var playerData = new PlayerListViewData
            {
                Id = p.Id,
                Name = p.Name,
                Team = p.Team,
                ColorId = p.ColorId,
            };
            m_View.AddPlayerListElement(playerData);
        }
    }

    private void OnDestroy()
    {
        // The handlers are removed from ClientApi's events, which outlive this object; a
        // NullReferenceException during removal is only logged as a warning.
        try
        { 
            ClientApi.OnPlayerJoined -= PlayerJoined;
            ClientApi.OnPlayerLeft -= PlayerLeft;
            ClientApi.OnPlayerJoinedGame -= SetPlayerTeam;
            ClientApi.OnPlayerLeftGame -= SetPlayerTeam;
        }
        catch (System.NullReferenceException)
        {
            Debug.LogWarning("Tried to unsub from clientAPi events when cache is null");
        }
    }
}

public class PlayerListViewData
{
    public EPlayerTeam Team;
    public int Id;
    public int ColorId;
    public string Name;
}
