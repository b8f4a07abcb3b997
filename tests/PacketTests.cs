/*
 * Checks that DTOs survive a Packet serialize and deserialize round trip, and that malformed bytes
 * are rejected with InvalidDataException. RoundTrip wraps a DTO in a Packet of the given type and
 * reads the bytes back. It asserts that the type and the DTO class match. AssertSame then compares
 * both objects through their Json.NET serialization, so every public member has to come back equal
 * without any DTO implementing equality itself.
 */
using System.IO;
using HockeyModules.DataModel;
using HockeyModules.Networking;
using HockeyModules.Networking.Dtos;
using HockeyModules.Networking.Dtos.GameModel;
using Newtonsoft.Json;
using Xunit;

public class PacketTests
{
    static T RoundTrip<T>(EPacketType type, T dto) where T : HockeyModules.Networking.Interfaces.ISerializable
    {
        var back = Packet.Deserialize(new Packet(type, dto).Serialize());
        Assert.Equal(type, back.Type);
        return Assert.IsType<T>(back.Data);
    }

    static void AssertSame(object expected, object actual)
    {
        // Ignoring reference loops skips members that refer back into the object graph instead of
        // throwing during serialization.
        var settings = new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore };
        Assert.Equal(JsonConvert.SerializeObject(expected, settings), JsonConvert.SerializeObject(actual, settings));
    }

    /// <summary>
    /// Fills every field with nonzero values, so a field that is dropped or zeroed on the way back
    /// shows up as a difference.
    /// </summary>
    static HockeyPlayerDto Skater(int number)
    {
        return new HockeyPlayerDto
        {
            Number = number, FacingX = 1, FacingY = -0.5f, State = (int)EPlayerState.Shooting, HasPuck = 1,
            Rigidbody = new RigidbodyDto { PositionX = 3, PositionY = 4, VelocityX = 5, VelocityY = 6 },
            SelectedBy = 7, Charge = 0.5f, ShotVariance = 0.25f, Stamina = 80, ShotX = 0.1f, ShotY = 0.2f
        };
    }

    [Fact]
    public void GameStateComesBackEqual()
    {
        // The count fields agree with their arrays' lengths, such as 2 with two home skaters and 2
        // with two sound events.
        var state = new GameStateDto
        {
            HomeTeamSize = 2, AwayTeamSize = 1,
            HomeTeam = new[] { Skater(1), Skater(2) }, AwayTeam = new[] { Skater(5) },
            HomeGoalie = new GoalieDto { PositionX = -24, PositionY = 1, State = 1, Stamina = 50 },
            AwayGoalie = new GoalieDto { PositionX = 24, PositionY = -1, State = 0, Stamina = 100 },
            Puck = new PuckDto { Loose = true, Rigidbody = new RigidbodyDto { PositionX = 9, VelocityY = -2 } },
            TimeLeft = 1234567, Period = 3, GameState = EGameState.Play,
            NumSoundEvents = 2, SoundEvents = new[] { ESoundEvent.Goal, ESoundEvent.matchStop }
        };

        AssertSame(state, RoundTrip(EPacketType.HockeyPlayerState, state));
    }

    [Fact]
    public void InitResponseComesBackEqual()
    {
        var color = new TeamColor(0.5f, 0.25f, 1);
        // One color object is used for all three team colors, so any one of them coming back wrong
        // changes the JSON comparison.
        var init = new InitResponse
        {
            NumPlayers = 1, Players = new[] { new PlayerJoinedRoomDto { PlayerId = 3, Name = "Ann", NameLength = 64 } },
            NumPlayerTeams = 1, PlayerTeams = new[] { new PlayerJoinedGameDto { PlayerId = 3, Team = -1, ColorId = 2 } },
            NumGoalsScored = 1, GoalsScored = new[] { new GoalDto(1, 2, -1, ETeam.Home, 1, 90, 3, -1, -1) },
            GameModel = new GameModelDto
            {
                NumPlayers = 1, AIEnabled = 1,
                Players = new[] { new HockeyPlayerModelDto { Name = "Bo", MaxSpeed = 10, Role = (int)ERole.Right, Team = 1, Number = 5 } },
                HomeTeam = new TeamDto { Name = "Reds", PrimaryColor = color, SecondaryColor = color, TertiaryColor = color },
                AwayTeam = new TeamDto { Name = "Blues", PrimaryColor = color, SecondaryColor = color, TertiaryColor = color }
            }
        };

        AssertSame(init, RoundTrip(EPacketType.InitResponse, init));
    }

    [Fact]
    public void BadCountsAreRejected()
    {
        // A count larger than the bytes that follow, and a negative one.
        Assert.Throws<InvalidDataException>(() => new InputDtoCollection().Deserialize(new byte[] { 2, 0, 0, 0, 1, 2, 3 }));
        Assert.Throws<InvalidDataException>(() => new GameStateDto().Deserialize(new byte[] { 255, 255, 255, 255, 0, 0, 0, 0 }));
        Assert.Throws<InvalidDataException>(() => new AdminCommandRequest().Deserialize(new byte[] { 1, 0, 0, 0, 1, 0, 0, 0, 9, 0, 0, 0, 1 }));
        // Packet.Deserialize itself must also reject input it cannot parse rather than return a
        // packet.
        Assert.Throws<InvalidDataException>(() => Packet.Deserialize(new byte[] { 200 }));
    }
}
