/*
 * Singleton that turns a GameModel into spawned physics objects: two nets, both teams' players,
 * the puck and two goalies. All of them are parented to the builder and returned together as a
 * GamePhysicsModel. A second instance logs an error and destroys its own GameObject in Awake, so
 * Instance stays on the first.
 */
using System.Collections.Generic;
using UnityEngine;
using HockeyModules.DataModel;

namespace Game.Physics
{
    public class ServerGameBuilder : MonoBehaviour
    {
        public static ServerGameBuilder Instance { get; private set; }

        public HockeyPlayerPhysics HockeyPlayerPrefab;
        public PuckPhysics PuckPrefab;
        public NetPhysics NetPrefab;
        public GoaliePhysics GoaliePrefab;
        public float NetPos = 27.8f;

        private void Awake()
        {
            if ( Instance != null )
            {
                Debug.LogError("ServerGameBuilder already exists!");
                DestroyImmediate(gameObject);
            }
            else
                Instance = this;
        }

        public GamePhysicsModel BuildGameFromConfig ( GameModel model )
        {
            // The away net sits at +NetPos with rotation 0, and the home net sits at -NetPos
            // rotated 180 degrees. With the default value, they are at x = 27.8 and x = -27.8.
            NetPhysics awayNetModel = SpawnNet(model.AwayNet, new HockeyModules.DataModel.Vector(NetPos, 0, 0), 0);
            NetPhysics homeNetModel = SpawnNet(model.HomeNet, new HockeyModules.DataModel.Vector(-NetPos, 0, 0), 180);

            var homeTeam = new List<HockeyPlayerPhysics>();
            var awayTeam = new List<HockeyPlayerPhysics>();

            // model.Players must hold a list for both Home and Away. Spawned players keep the
            // order of their list.
            model.Players[ETeam.Home].ForEach(player => homeTeam.Add(SpawnHockeyPlayer(player)));
            model.Players[ETeam.Away].ForEach(player => awayTeam.Add(SpawnHockeyPlayer(player)));

            PuckPhysics puckModel = SpawnPuck(model.Puck);
            GoaliePhysics awayGoalieModel = SpawnGoalie(model.AwayGoalie);
            GoaliePhysics homeGoalieModel = SpawnGoalie(model.HomeGoalie);

            return new GamePhysicsModel(homeTeam, awayTeam, puckModel, homeNetModel, awayNetModel, homeGoalieModel, awayGoalieModel);
        }

        private NetPhysics SpawnNet ( Net net, Vector position, float rotation )
        {
            var newNet = Instantiate(NetPrefab, position.ToUnityVector(), Quaternion.Euler(0, 0, rotation), transform);
            newNet.Initialize(net);
            return newNet;
        }

        private PuckPhysics SpawnPuck ( Puck puck )
        {
            var newPuck = Instantiate(PuckPrefab, transform);
            newPuck.Initialize(puck);
            return newPuck;
        }

        private HockeyPlayerPhysics SpawnHockeyPlayer ( HockeyPlayer player )
        {
            var newPlayer = Instantiate(HockeyPlayerPrefab, transform);
            newPlayer.Initialize(player);
            return newPlayer;
        }

        private GoaliePhysics SpawnGoalie ( Goalie goalie )
        {
            var newGoalie = Instantiate(GoaliePrefab, transform);
            // Goalies are placed at x = 24 times the team's integer value, so teams with opposite
            // values end up on opposite sides.
            newGoalie.transform.position = new Vector3(24 * (int)goalie.Team, 0, 0);
            newGoalie.Initialize(goalie);
            return newGoalie;
        }
    }
}
