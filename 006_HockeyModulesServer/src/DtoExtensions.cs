/*
 * Converts server-side game controller, physics and data-model objects into network DTOs.
 * GameController.ToDto builds the per-tick state by calling the skater, puck and goalie converters
 * and attaching the pending sound events. The other overloads map goals, hits, teams, player
 * models and room joins field by field. Double physics values are narrowed to float, and booleans
 * and enums become integers.
 */
using System.Linq;
using System.Collections.Generic;
using Game;
using Game.Physics;
using HockeyModules.DataModel;
using HockeyModules.Networking.Dtos;
using HockeyModules.Networking.Dtos.GameModel;

namespace HockeyModules.Server
{
    public static class DtoExtensions
    {
		/// <summary>
		/// Each skater is paired with the control entry whose selected player has the same number;
		/// the entry key becomes SelectedBy, or -1 when no entry controls that skater.
		/// </summary>
		public static GameStateDto ToDto(this Game.GameController controller, HockeyModules.DataModel.ESoundEvent[] soundEvents)
		{
			var model = controller.Model;
		
			var physics = controller.Physics;

		    var selection = controller.Players;

			GameStateDto dto = new GameStateDto();
            dto.HomeTeam = physics.HomeTeam.Select(x =>
            {
                // SingleOrDefault throws if more than one entry matches; with no match it returns
                // a default pair, which the next line detects by comparing against a new default
                // KeyValuePair.
                var controlEntry = selection.SingleOrDefault(y => y.Value.Selected.Number == x.Number);
                if (controlEntry.Equals(new KeyValuePair<int, PlayerControls>()))
                {
                    return x.ToDto(-1, Vector.Zero);
                }
                else
                {
                    // Home skaters send the stored ShotDir as their aim direction.
                    var shotDir = controlEntry.Value.ShotDir;
                    return x.ToDto(controlEntry.Key, shotDir);
                }
            }).ToArray();
            // The size fields repeat the array lengths, so five home skaters give HomeTeamSize 5.
            dto.HomeTeamSize = dto.HomeTeam.Length;
            dto.AwayTeam = physics.AwayTeam.Select(x =>
            {
                var controlEntry = selection.SingleOrDefault(y => y.Value.Selected.Number == x.Number);
                if (controlEntry.Equals(new KeyValuePair<int, PlayerControls>()))
                {
                    return x.ToDto(-1, Vector.Zero);
                }
                else
                {
                    // Away skaters instead aim with the live right-stick input, falling back to
                    // their normalized facing when the stick reads exactly zero.
                    Vector rightStickInput = controlEntry.Value.Input.GetRightStick();

                    if (rightStickInput == Vector.Zero)
                        rightStickInput = x.Facing.NormalizeOrDefault();

                    // If the vector is still NaN after that fallback, the aim is forced to (-1,
                    // 0), pointing along negative x.
                    if (Vector.IsNaN(rightStickInput))
                        rightStickInput = new Vector(-1, 0);

                    return x.ToDto(controlEntry.Key, rightStickInput);
                }
            }
            ).ToArray();
			dto.AwayTeamSize = dto.AwayTeam.Length;
			dto.Puck = physics.Puck.ToDto();

			dto.HomeGoalie = physics.HomeGoalie.ToDto();
			dto.AwayGoalie = physics.AwayGoalie.ToDto();

			dto.Period = (short)model.GameClock.Period;
			// TimeLeft is sent as TimeSpan ticks of 100 nanoseconds, so 90 seconds left becomes
			// 900,000,000.
			dto.TimeLeft = model.GameClock.TimeLeft.Ticks;
			dto.GameState = controller.GameState;

			// The array reference is stored directly, and NumSoundEvents is taken from its length.
			dto.SoundEvents = soundEvents;
			dto.NumSoundEvents = soundEvents.Length;
			return dto;
		}
	
		public static HockeyPlayerDto ToDto(this HockeyPlayerPhysics value, int selectedBy, Vector shotDir)
		{
			return new HockeyPlayerDto
			{
				Number = value.Number,
				HasPuck = System.Convert.ToInt32(value.HasPuck),
				FacingX = (float)value.Facing.x,
				FacingY = (float)value.Facing.y,
			    State = (int)value.State,
				Rigidbody = new RigidbodyDto{
					PositionX = (float)value.Position.x, 
					PositionY = (float)value.Position.y, 
					VelocityX = (float)value.Velocity.x, 
					VelocityY = (float)value.Velocity.y
				},
                SelectedBy = selectedBy,
                Charge = value.Charge,
                ShotVariance = value.ChargeShot.Variance,
                Stamina = value.CurrentStamina,
                ShotX = (float)shotDir.x,
                ShotY = (float)shotDir.y
			};
		}
	
		public static GoalieDto ToDto(this GoaliePhysics physics)
		{
			return new GoalieDto
			{
				PositionX = (float)physics.Position.x,
				PositionY = (float)physics.Position.y,
				State = (byte)physics.State,
                Stamina = physics.Stamina
			};
		}

        public static HitDto ToDto(this Hit hit)
        {
            return new HitDto
            {
                Hitter = hit.Hitter,
                Victim = hit.Victim,
                Result = (int)hit.Result
            };
        }
	
		public static PuckDto ToDto(this Game.Physics.PuckPhysics puck)
		{
			return new PuckDto{
				Loose = (puck.Owner == null), 
				Rigidbody = new RigidbodyDto{
					PositionX = (float)puck.Position.x, 
					PositionY = (float)puck.Position.y, 
					VelocityX = (float)puck.Velocity.x, 
					VelocityY = (float)puck.Velocity.y
				}
			};
		}

        public static GoalDto ToDto(this Goal goal)
        {
            // The int cast truncates TimeLeft to whole seconds, so 42.9 seconds is sent as 42.
            return new GoalDto(goal.Scorer, goal.Assist1, goal.Assist2, goal.Team, goal.Period, (int)goal.TimeLeft.TotalSeconds,
                goal.PlayerScorer, goal.PlayerAssist1, goal.PlayerAssist2);
        }

        public static GameModelDto ToDto(this GameModel model)
        {
            // SelectMany is lazy, so the player lists are enumerated twice, once for the array and
            // once for Count; NumPlayers therefore matches the array length.
            var allPlayers = model.Players.Values.SelectMany(x => x);
            return new GameModelDto
            {
                Players = allPlayers.Select(x => x.ToDto()).ToArray(),
                NumPlayers = allPlayers.Count(),
                HomeTeam = model.Teams[ETeam.Home].ToDto(),
                AwayTeam = model.Teams[ETeam.Away].ToDto(),
                AIEnabled = model.AIEnabled ? 1 : 0
            };
        }

        public static TeamDto ToDto(this Team team)
        {
            return new TeamDto
            {
                Name = team.Name,
                PrimaryColor = team.PrimaryColor,
                SecondaryColor = team.SecondaryColor,
                TertiaryColor = team.TertiaryColor
            };
        }

        public static HockeyPlayerModelDto ToDto(this HockeyPlayer model)
        {
            return new HockeyPlayerModelDto
            {
                Name = model.Name,
                CheckPower = model.PlayerStats.CheckPower,
                MaxSpeed = model.PlayerStats.MaxSpeed,
                MaxStamina = model.PlayerStats.MaxStamina,
                PassAccuracy = model.PlayerStats.PassAccuracy,
                PassPower = model.PlayerStats.PassPower,
                ShotAccuracy = model.PlayerStats.ShotAccuracy,
                ShotPower = model.PlayerStats.ShotPower,
                Number = model.Number,
                Role = (int)model.Role,
                Team = (int)model.Team,
            };
        }

        internal static PlayerJoinedRoomDto ToDto(this GamePlayer player)
        {
            return new PlayerJoinedRoomDto {
                Name = player.Name,
                NameLength = player.Name.Length,
                PlayerId = player.Id
            };
        }
    }
}
