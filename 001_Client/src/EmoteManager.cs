/*
 * Loads a table of emote strings per emote type from the "emotes" text resource, sends an emote
 * for each D-pad press on any cached local input, and plays received emotes. An incoming emote is
 * matched to the player whose SelectedBy equals the sender's id; one of that type's strings is
 * picked at random and passed to the game view controller. The OnEmote handler is attached in
 * Start and detached in OnDestroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HockeyModules.ClientApi;
using HockeyModules.ClientApi.CacheObjects;
using HockeyModules.DataModel;
using Newtonsoft.Json;
using UnityEngine;

public class EmoteManager : MonoBehaviour
{
    /// <summary>
    /// Replaced wholesale by the deserialized resource in Start; emote types missing from the JSON
    /// throw on lookup in HandleEmote.
    /// </summary>
    private Dictionary<EEmote, string[]> Emotes = new Dictionary<EEmote, string[]>();
    private GameViewController m_GameView;

    private void Start()
    {
        ClientApi.OnEmote += HandleEmote;

        m_GameView = FindObjectOfType<GameViewController>();

        var emoteJson = Resources.Load<TextAsset>("emotes");

        Emotes = JsonConvert.DeserializeObject<Dictionary<EEmote, string[]>>(emoteJson.text);
    }

    /// <summary>
    /// A local player's D-pad sends an emote: up, down, left and right in EEmote's order.
    /// </summary>
    void Update()
    {
        // The cache can be null before the client is connected, so polling is skipped until it
        // exists.
        if (ClientApi.Cache == null)
            return;
        foreach (var input in ClientApi.Cache.Inputs)
        {
            foreach (EEmote emote in Enum.GetValues(typeof(EEmote)))
            {
                if (input.Value.IsButtonPressed(EGamePadButton.DUp + (int)emote))
                    ClientApi.SendEmote(input.Key, emote);
            }
        }
    }

    private void HandleEmote(Emote emote)
    {
        
        // Searches both teams; SingleOrDefault throws if two players are selected by the same id.
        var selectedPlayer = ClientApi.Cache.GameState.Players.SelectMany(x => x.Value)
                                                  .SingleOrDefault(x => x.SelectedBy == emote.PlayerId);

        if (selectedPlayer == null)
        {
            Debug.LogWarning("Tried to play emote for player id " + emote.PlayerId + " but could not find selected player");
            return;
        }

        // Unity's integer Range excludes the maximum, so with three strings the index is 0, 1 or
        // 2.
        var ind = UnityEngine.Random.Range(0, Emotes[emote.EmoteType].Length);
        // The player's Id is passed as the number that GameView matches against each view's
        // Number.
        m_GameView.PlayEmote(selectedPlayer.Id, Emotes[emote.EmoteType][ind]);
    }

    private void OnDestroy()
    {
        ClientApi.OnEmote -= HandleEmote;
    }
}
