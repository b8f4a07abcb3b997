/*
 * Turns server game events into client events. Goals and hits are converted against the cached
 * game model, recorded in the cache and raised, while reset, faceoff and emote messages raise
 * their events directly.
 */
using System;
using HockeyModules.ClientApi.CacheObjects;
using HockeyModules.DataModel;
using HockeyModules.Networking;
using HockeyModules.Networking.Dtos;
using HockeyModules.Networking.Dtos.GameModel;

namespace HockeyModules.ClientApi;

internal class GameEventHandler : IncomingDataHandler
{
    public event Action<GoalEvent> OnGoalScored;
    public event Action<HitEvent> OnHit;
    public event Action OnReset;
    public event Action OnFaceoff;
    public event Action<Emote> OnEmote;

    protected override void Process(IncomingData dto)
    {
        // Until an init response has built the game model, every event is dropped.
        if (ClientApi.s_Cache.m_GameModel is null)
            return;

        if (dto.Data is GoalDto goal)
        {
            var goalEvent = goal.FromDto(ClientApi.s_Cache.m_GameModel);

            if (goalEvent is not null)
            {
                ClientApi.s_Cache.m_Goals.Add(goalEvent);
                OnGoalScored?.Invoke(goalEvent);
            }
        }
        else if (dto.Data is HitDto hit)
        {
            var hitEvent = hit.FromDto(ClientApi.s_Cache.m_GameModel);

            // Every hit is raised, but only hits with a victim during the Play state are kept in
            // the cache.
            if (hitEvent.Victim is not null && ClientApi.s_Cache.GameState.GameState == EGameState.Play)
                ClientApi.s_Cache.m_Hits.Add(hitEvent);

            OnHit?.Invoke(hitEvent);
        }
        else if (dto.Data is ResetDto)
        {
            // The cache is cleared before subscribers run, so handlers see the reset state.
            ClientApi.s_Cache.Reset();
            OnReset?.Invoke();
        }
        else if (dto.Data is FaceoffDto)
        {
            OnFaceoff?.Invoke();
        }
        else if (dto.Data is EmoteDto emote)
        {
            OnEmote?.Invoke(new Emote
            {
                PlayerId = emote.PlayerId,
                EmoteType = emote.EmoteType
            });
        }
    }
}
