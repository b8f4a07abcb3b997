/*
 * Converts between client-side objects and network DTOs: gamepad input becomes an InputDto for
 * sending, while received game state, game model, goal and hit DTOs become view models and domain
 * objects. The FromDto overloads build on each other, so the GameStateDto conversion calls the
 * puck, goalie and player-array conversions, and the GameModelDto conversion calls the
 * player-model and team conversions. Goal and hit conversions need an already built GameModel to
 * resolve jersey numbers into HockeyPlayer objects, and goal conversion also reads the cached
 * connected players.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HockeyModules.ClientApi.CacheObjects;
using HockeyModules.DataModel;
using HockeyModules.Networking;
using HockeyModules.Networking.Dtos;
using HockeyModules.Networking.Dtos.GameModel;

namespace HockeyModules.ClientApi;

public static class DtoExtensions
{
    public static InputDto ToDto(this IGamePad input, int id)
    {
        // A button is sent as true when either IsButtonPressed or IsButtonDown reports it; stick
        // axes are narrowed to float for the DTO.
        return new InputDto
        {
            PlayerId = id,
            LeftStickX = (float)input.GetLeftStick().x,
            LeftStickY = (float)input.GetLeftStick().y,
            A = input.IsButtonPressed(EGamePadButton.A) || input.IsButtonDown(EGamePadButton.A),
            B = input.IsButtonPressed(EGamePadButton.B) || input.IsButtonDown(EGamePadButton.B),
            X = input.IsButtonPressed(EGamePadButton.X) || input.IsButtonDown(EGamePadButton.X),
            Y = input.IsButtonPressed(EGamePadButton.Y) || input.IsButtonDown(EGamePadButton.Y),
            Start = input.IsButtonPressed(EGamePadButton.Start) || input.IsButtonDown(EGamePadButton.Start),
            Select = input.IsButtonPressed(EGamePadButton.Select) || input.IsButtonDown(EGamePadButton.Select),
            RightStickX = (float)input.GetRightStick().x,
            RightStickY = (float)input.GetRightStick().y,
            LTrigger = input.IsButtonPressed(EGamePadButton.LeftTrigger) || input.IsButtonDown(EGamePadButton.LeftTrigger)
        };
    }

    public static GameViewModel FromDto(this GameStateDto dto)
    {
        // TimeLeft travels as ticks, so 10,000,000 becomes one second. Positions and velocities in
        // all nested conversions are 2D and get a z of 0.
        return new GameViewModel
        {
            TimeLeft = TimeSpan.FromTicks(dto.TimeLeft),
            Period = dto.Period,
            Puck = dto.Puck.FromDto(),
            AwayGoalie = dto.AwayGoalie.FromDto(),
            HomeGoalie = dto.HomeGoalie.FromDto(),
            Players = new Dictionary<ETeam, List<HockeyPlayerViewModel>>
            {
                { ETeam.Home, dto.HomeTeam.FromDto() },
                { ETeam.Away, dto.AwayTeam.FromDto() }
            },
            GameState = dto.GameState,
            SoundEvents = dto.SoundEvents
        };
    }
    
    public static PuckViewModel FromDto(this PuckDto dto)
    {
        return new PuckViewModel
        {
            Loose = dto.Loose,
            Position = new Vector(dto.Rigidbody.PositionX, dto.Rigidbody.PositionY, 0),
            Velocity = new Vector(dto.Rigidbody.VelocityX, dto.Rigidbody.VelocityY, 0)
        };
    }
    
    public static GoalieViewModel FromDto(this GoalieDto dto)
    {
        return new GoalieViewModel
        {
            Position = new Vector(dto.PositionX, dto.PositionY, 0),
            State = (EGoalieState)dto.State,
            Stamina = dto.Stamina
        };
    }

    public static HockeyPlayerViewModel FromDto(this HockeyPlayerDto dto)
    {
        return new HockeyPlayerViewModel
        {
            Facing = new Vector(dto.FacingX, dto.FacingY, 0),
            HasPuck = Convert.ToBoolean(dto.HasPuck),
            Id = dto.Number,
            Position = new Vector(dto.Rigidbody.PositionX, dto.Rigidbody.PositionY, 0),
            State = (EPlayerState)dto.State,
            SelectedBy = dto.SelectedBy,
            Charge = dto.Charge,
            ShotVariance = dto.ShotVariance,
            Stamina = dto.Stamina,
            ShotDirection = new Vector(dto.ShotX, dto.ShotY, 0),
            Velocity = new Vector(dto.Rigidbody.VelocityX, dto.Rigidbody.VelocityY, 0)
        };
    }
    
    public static List<HockeyPlayerViewModel> FromDto(this HockeyPlayerDto[] dtos)
    {
        return dtos.Select(x => x.FromDto()).ToList();
    }

    public static GameModel FromDto(this GameModelDto dto)
    {
        // Starting from GameModel.Default keeps the defaults for every field not assigned below.
        var model = GameModel.Default();
        // Players are split by their integer team value; a player whose Team is neither Away nor
        // Home is left out of both lists.
        model.Players = new Dictionary<ETeam, List<HockeyPlayer>>
        {
            { ETeam.Away, dto.Players.Where(x => x.Team == (int)ETeam.Away).Select(y => y.FromDto()).ToList() },
            { ETeam.Home, dto.Players.Where(x => x.Team == (int)ETeam.Home).Select(y => y.FromDto()).ToList() }
        };
        model.Teams = new Dictionary<ETeam, Team>
        {
            { ETeam.Away, dto.AwayTeam.FromDto() },
            { ETeam.Home, dto.HomeTeam.FromDto() }
        };
        model.AIEnabled = dto.AIEnabled != 0;
        return model;
    }

    public static HockeyPlayer FromDto(this HockeyPlayerModelDto dto)
    {
        // The jersey number is narrowed to short for the HockeyPlayer constructor.
        return new HockeyPlayer(dto.Name, (ETeam)dto.Team, (ERole)dto.Role, (short)dto.Number)
        {
            PlayerStats = new HockeyPlayer.Stats
            {
                CheckPower = dto.CheckPower,
                MaxSpeed = dto.MaxSpeed,
                MaxStamina = dto.MaxStamina,
                PassAccuracy = dto.PassAccuracy,
                PassPower = dto.PassPower,
                ShotAccuracy = dto.ShotAccuracy,
                ShotPower = dto.ShotPower
            },
        };
    }
    
    public static Team FromDto(this TeamDto dto)
    {
        return new Team(dto.Name, dto.PrimaryColor, dto.SecondaryColor, dto.TertiaryColor);
    }

    public static GoalEvent FromDto(this GoalDto dto, GameModel model)
    {
        // Scorer and assists are matched by jersey number within the scoring team only;
        // SingleOrDefault yields null when nobody matches and throws if two players share the
        // number.
        var scorer = model.Players[dto.Team].SingleOrDefault(x => x.Number == dto.Scorer);

        if (scorer is null)
        {
            Logger.Error("Received goal event with null scorer");
            // Callers treat a null result as a goal to skip.
            return null;
        }

        var assist1 = model.Players[dto.Team].SingleOrDefault(x => x.Number == dto.Assist1);
        var assist2 = model.Players[dto.Team].SingleOrDefault(x => x.Number == dto.Assist2);

        // SecondsLeft becomes a TimeSpan, so 90 gives 1:30; the last three arguments are the
        // connected players credited with the goal, resolved through the cache.
        return new GoalEvent(scorer, assist1, assist2, dto.Period, TimeSpan.FromSeconds(dto.SecondsLeft),
            GetPlayer(dto.PlayerScorer, dto.Team),
            GetPlayer(dto.PlayerAssist1, dto.Team),
            GetPlayer(dto.PlayerAssist2, dto.Team));
    }

    /// <summary>
    /// Returns the cached connected player with this id. An id of -1 that is not in the cache
    /// yields null, meaning no such player; any other unknown id yields a placeholder named Unknown
    /// Player with id -1 on the given team.
    /// </summary>
    private static Player GetPlayer(int id, ETeam team)
    {
        if (ClientApi.Cache.Players.TryGetValue(id, out var player))
            return player;

        if (id == -1)
            return null;

        return new Player(-1, "Unknown Player", EPlayerType.Remote)
        {
            Team = (EPlayerTeam)team
        };
    }

    public static HitEvent FromDto(this HitDto dto, GameModel model)
    {
        // The hitter must match exactly one player across both teams or Single throws; the victim
        // may be null when no player has that number.
        var hitter = model.Players.SelectMany(x => x.Value).Single(y => y.Number == dto.Hitter);
        var victim = model.Players.SelectMany(x => x.Value).SingleOrDefault(y => y.Number == dto.Victim);

        return new HitEvent(hitter, victim, (EHitResult)dto.Result);
    }
}
