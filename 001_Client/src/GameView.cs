/*
 * Owns the on-screen objects of one game: player views per team keyed by id, the puck, both
 * goalies and both nets. Update draws a frame between two received view models, blending each
 * position by a shared percentage, and pushes the newer model's data into each view. Destroy
 * removes every owned game object. The static Hermite helpers give an eased blend by component.
 */
using System.Collections.Generic;
using System.Linq;
using HockeyModules.ClientApi.CacheObjects;
using HockeyModules.DataModel;
using UnityEngine;

public class GameView
{
    public readonly Dictionary<ETeam, Dictionary<int, HockeyPlayerView>> HockeyPlayers = new Dictionary<ETeam, Dictionary<int, HockeyPlayerView>>();
    private readonly Dictionary<ETeam, GoalieView> m_Goalies = new Dictionary<ETeam, GoalieView>();
    /// <summary>
    /// Added after interpolation so player views sit half a unit above the model's position.
    /// </summary>
    private static Vector3 PlayerOffset = new Vector3(0, 0.5f, 0);
    public readonly PuckView Puck;
    private Vector3 m_PuckVel = Vector3.zero;
    private readonly NetView m_HomeNet;
    private readonly NetView m_AwayNet;

    public GameView(Dictionary<int, HockeyPlayerView> home, Dictionary<int, HockeyPlayerView> away, PuckView puck, GoalieView homeGoalie, GoalieView awayGoalie, NetView homeNet, NetView awayNet)
    {
        HockeyPlayers[ETeam.Home] = home;
        HockeyPlayers[ETeam.Away] = away;
        Puck = puck;
        m_Goalies[ETeam.Home] = homeGoalie;
        m_Goalies[ETeam.Away] = awayGoalie;
        m_HomeNet = homeNet;
        m_AwayNet = awayNet;
    }

    public void PlayEmote(int playerNumber, string emote)
    {
        // Searches both teams; Single throws unless exactly one view has that number.
        HockeyPlayers.SelectMany(x => x.Value)
                     .Select(x => x.Value)
                     .Single(y => y.Number == playerNumber)
                     .PlayEmote(emote);
    }

    /// <summary>
    /// Vector3.Lerp clamps the percentage to 0..1, so values past 1 hold every object at the newer
    /// state.
    /// </summary>
    public void Update(GameViewModel from, GameViewModel to, float interpolationPercentage)
    {
        // Puck
        Puck.transform.position = Vector3.Lerp(from.Puck.Position.ToUnityVector3(), to.Puck.Position.ToUnityVector3(), interpolationPercentage);
        // Non-positional view data always comes from the newer state and is not blended.
        Puck.SetViewData(to.Puck);

        // Hockey Players
        foreach (KeyValuePair<ETeam, List<HockeyPlayerViewModel>> kvp in to.Players)
        {
            foreach (var player in kvp.Value)
            {
                // The same player is found in the older state by Id across all teams; First throws
                // if that player is absent there.
                var lastPosition = from.Players.SelectMany(x => x.Value).First(x => x.Id == player.Id);
                HockeyPlayers[kvp.Key][player.Id].transform.position = Vector3.Lerp(
                    lastPosition.Position.ToUnityVector3(), player.Position.ToUnityVector3(), interpolationPercentage) + PlayerOffset;

                // The team key from the newer state and the player's Id must both exist in the
                // view dictionaries, or the indexer throws.
                HockeyPlayers[kvp.Key][player.Id].SetViewData(player);
            }
        }

        // Goalie
        m_Goalies[ETeam.Home].transform.position = Vector3.Lerp(from.HomeGoalie.Position.ToUnityVector3(), to.HomeGoalie.Position.ToUnityVector3(), interpolationPercentage);
        // Goalies are blended the same way as the puck but without the player height offset.
        m_Goalies[ETeam.Away].transform.position = Vector3.Lerp(from.AwayGoalie.Position.ToUnityVector3(), to.AwayGoalie.Position.ToUnityVector3(), interpolationPercentage);
        m_Goalies[ETeam.Home].SetViewData(to.HomeGoalie);
        m_Goalies[ETeam.Away].SetViewData(to.AwayGoalie);
    }

    public void Destroy()
    {
        foreach (GameObject go in HockeyPlayers.SelectMany(x => x.Value).Select(y => y.Value.gameObject))
        {
            // Object here is Unity's, whose Destroy takes effect at the end of the frame, not
            // immediately.
            Object.Destroy(go);
        }

        Object.Destroy(Puck.gameObject);
        Object.Destroy(m_HomeNet.gameObject);
        Object.Destroy(m_AwayNet.gameObject);
        Object.Destroy(m_Goalies[ETeam.Home].gameObject);
        Object.Destroy(m_Goalies[ETeam.Away].gameObject);
    }


    /// <summary>
    /// Overwrites the model's own position with the blended one.
    /// </summary>
    private void InterpolatePlayer(Vector currentPos, HockeyPlayerViewModel model, float percent)
    {
        model.Position = Vector3.Lerp(currentPos.ToUnityVector3(), model.Position.ToUnityVector3(), percent).FromUnityVector();
    }

    public static float Hermite(float start, float end, float value)
    {
        // Smoothstep easing: value 0.5 maps to 0.5, value 0.25 maps to 0.0625 × 2.5 = 0.15625, so
        // motion starts and ends slowly; Mathf.Lerp clamps the result to the range.
        return Mathf.Lerp(start, end, value * value * (3.0f - 2.0f * value));
    }

    public static Vector2 Hermite(Vector2 start, Vector2 end, float value)
    {
        // Each component is eased on its own with the same value.
        return new Vector2(Hermite(start.x, end.x, value), Hermite(start.y, end.y, value));
    }

    public static Vector3 Hermite(Vector3 start, Vector3 end, float value)
    {
        return new Vector3(Hermite(start.x, end.x, value), Hermite(start.y, end.y, value), Hermite(start.z, end.z, value));
    }
}
