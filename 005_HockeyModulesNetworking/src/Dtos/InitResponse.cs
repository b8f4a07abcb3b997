/*
 * Bundles what a joining client receives: the room's players, each player's team and color, the
 * goals scored so far, and the game model. Each list is a count followed by fixed-size records,
 * and the model comes last, which is not the order of the field declarations. Every count is
 * checked against the bytes remaining before its array is allocated.
 */
using System.IO;
using System.Runtime.InteropServices;
using HockeyModules.Networking.Interfaces;

namespace HockeyModules.Networking.Dtos
{
	public struct InitResponse : ISerializable
	{
		public GameModelDto GameModel;
		public int NumPlayers;
		public PlayerJoinedRoomDto[] Players;
		public int NumPlayerTeams;
		public PlayerJoinedGameDto[] PlayerTeams;
		public GoalDto[] GoalsScored;
		public int NumGoalsScored;
		
		public void Deserialize(byte[] data)
		{
			using (MemoryStream mem = new MemoryStream(data))
			{
				using (BinaryReader rdr = new BinaryReader(mem))
				{
					NumPlayers = rdr.ReadInt32();
					// A room player record is 72 bytes (a 4-byte length, a 64-byte name and a
					// 4-byte id), so 150 bytes left allows at most 2.
					if (NumPlayers < 0 || NumPlayers > (mem.Length - mem.Position) / PlayerJoinedRoomDto.Size)
					{
						throw new InvalidDataException();
					}
					Players = new PlayerJoinedRoomDto[NumPlayers];
					for (int i = 0; i < NumPlayers; ++i)
					{
						Players[i] = new PlayerJoinedRoomDto();
						Players[i].Deserialize(rdr.ReadBytes(PlayerJoinedRoomDto.Size));
					}

					NumPlayerTeams = rdr.ReadInt32();
					if (NumPlayerTeams < 0 || NumPlayerTeams > (mem.Length - mem.Position) / PlayerJoinedGameDto.Size)
					{
						throw new InvalidDataException();
					}
					PlayerTeams = new PlayerJoinedGameDto[NumPlayerTeams];
					for (int i = 0; i < NumPlayerTeams; ++i)
					{
						PlayerTeams[i] = new PlayerJoinedGameDto();
						PlayerTeams[i].Deserialize(rdr.ReadBytes(PlayerJoinedGameDto.Size));
					}

					NumGoalsScored = rdr.ReadInt32();
					// Goals are sliced by Marshal.SizeOf(GoalDto), which must match the 36 bytes
					// GoalDto writes.
					if (NumGoalsScored < 0 || NumGoalsScored > (mem.Length - mem.Position) / Marshal.SizeOf(typeof(GoalDto)))
					{
						throw new InvalidDataException();
					}
					GoalsScored = new GoalDto[NumGoalsScored];
					for (int i = 0; i < NumGoalsScored; i++)
					{
						GoalsScored[i].Deserialize(rdr.ReadBytes(Marshal.SizeOf(typeof(GoalDto))));
					}

					// The model is last, so when it is shorter than GameModelDto.size, ReadBytes
					// returns only what remains and GameModelDto reads by its own counts.
					GameModel.Deserialize(rdr.ReadBytes(GameModelDto.size));
				}
			}
		}

		public byte[] Serialize()
		{
			using (MemoryStream mem = new MemoryStream())
			{
				using (BinaryWriter wri = new BinaryWriter(mem))
				{
					// Serialize loops by the Num fields, so each array must hold at least that
					// many entries.
					wri.Write(NumPlayers);
					for (int i = 0; i < NumPlayers; ++i)
					{
						wri.Write(Players[i].Serialize());
					}

					wri.Write(NumPlayerTeams);
					for (int i = 0; i < NumPlayerTeams; ++i)
					{
						wri.Write(PlayerTeams[i].Serialize());
					}

					wri.Write(NumGoalsScored);
					for (int i = 0; i < NumGoalsScored; i++)
					{
						wri.Write(GoalsScored[i].Serialize());
					}

					wri.Write(GameModel.Serialize());
				}

				return mem.ToArray();
			}
		}
	}
}
