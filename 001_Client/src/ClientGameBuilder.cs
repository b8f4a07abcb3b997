using System.Linq;
using HockeyModules.DataModel;
using UnityEngine;

/// <summary>
/// Spawns a match's views from its model, where the server's builder spawns its bodies. They are not
/// children of this object, which the camera moves.
/// </summary>
public class ClientGameBuilder : MonoBehaviour
{
    public HockeyPlayerView HockeyPlayerPrefab;
    public PuckView PuckPrefab;
    public NetView NetPrefab;
    public GoalieView GoaliePrefab;
    public float NetPos = 27.8f;

    public GameView BuildGameFromModel(GameModel model)
    {
        // As on the server: the away net at +NetPos, the home net mirrored at -NetPos.
        NetView awayNet = Instantiate(NetPrefab, new Vector3(NetPos, 0, 0), Quaternion.Euler(0, 0, 0));
        NetView homeNet = Instantiate(NetPrefab, new Vector3(-NetPos, 0, 0), Quaternion.Euler(0, 0, 180));

        // Keyed by Number, the Id that game states give each skater.
        var home = model.Players[ETeam.Home].ToDictionary(x => (int)x.Number, SpawnHockeyPlayer);
        var away = model.Players[ETeam.Away].ToDictionary(x => (int)x.Number, SpawnHockeyPlayer);

        return new GameView(home, away, Instantiate(PuckPrefab), SpawnGoalie(model.HomeGoalie), SpawnGoalie(model.AwayGoalie), homeNet, awayNet);
    }

    private HockeyPlayerView SpawnHockeyPlayer(HockeyPlayer player)
    {
        var view = Instantiate(HockeyPlayerPrefab);
        // Set before its Start, which colours it for its team and shows its name.
        view.Number = player.Number;
        view.Team = player.Team;
        view.Name = player.Name;
        return view;
    }

    private GoalieView SpawnGoalie(Goalie goalie)
    {
        // As on the server: the sign of the team gives the end.
        var view = Instantiate(GoaliePrefab, new Vector3(24 * (int)goalie.Team, 0, 0), Quaternion.identity);
        view.SetModel(goalie);
        return view;
    }
}
