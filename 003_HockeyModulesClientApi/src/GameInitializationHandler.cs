/*
 * Rebuilds the client cache from the server's init response and announces the new game model. The
 * cache is replaced by a fresh instance and filled with the game model, connected players, their
 * teams and colours, and goals already scored, then InitializationEvent fires.
 */
using System;
using HockeyModules.ClientApi.CacheObjects;
using HockeyModules.DataModel;
using HockeyModules.Networking;
using HockeyModules.Networking.Dtos;

namespace HockeyModules.ClientApi;

internal class GameInitializationHandler : IncomingDataHandler
{
    public event Action<GameModel> InitializationEvent;
    public bool Initialized = false;

    protected override void Process(IncomingData inc)
    {
        var response = (InitResponse)inc.Data;
        Logger.Trace("Received init response");

        InitDataCache(response);
    }

    internal void TriggerInitializationEvent(GameModel model)
    {
        ClientApi.Cache.m_GameModel = model;
        InitializationEvent?.Invoke(model);
    }

    private void InitDataCache(InitResponse response)
    {
        // Initialized stays false while the cache is rebuilt and until subscribers of
        // InitializationEvent have returned.
        Initialized = false;

        ClientApi.s_Cache = new();
        ClientApi.s_Cache.m_GameModel = response.GameModel.FromDto();

        foreach (var p in response.Players)
        {
            ClientApi.s_Cache.AddPlayer(new Player(p.PlayerId, p.Name, EPlayerType.Remote));
        }

        foreach (var p in response.PlayerTeams)
        {
            var player = ClientApi.s_Cache.Players[p.PlayerId];
            player.Team = (EPlayerTeam)p.Team;
            player.ColorId = p.ColorId;
        }

        // Goals are converted last because they resolve scorers in the new game model and credited
        // players in the cache.
        foreach (var g in response.GoalsScored)
        {
            var goalEvent = g.FromDto(ClientApi.s_Cache.m_GameModel);
            if (goalEvent is not null)
                ClientApi.s_Cache.m_Goals.Add(goalEvent);
        }

        TriggerInitializationEvent(ClientApi.s_Cache.m_GameModel);
        Initialized = true;
    }
}
