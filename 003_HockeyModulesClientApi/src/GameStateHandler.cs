/*
 * Turns each incoming game state snapshot into a view model, stores it as the cache's latest view
 * model, then notifies subscribers with it.
 */
using System;
using HockeyModules.ClientApi.CacheObjects;
using HockeyModules.Networking;
using HockeyModules.Networking.Dtos;

namespace HockeyModules.ClientApi;

internal class GameStateHandler : IncomingDataHandler
{
    internal event Action<GameViewModel> OnGameStateReceived;

    protected override void Process(IncomingData incoming)
    {
        var dto = (GameStateDto)incoming.Data;
        var model = dto.FromDto();

        ClientApi.Cache.m_GameViewModel = model;
        OnGameStateReceived?.Invoke(model);
    }
}
