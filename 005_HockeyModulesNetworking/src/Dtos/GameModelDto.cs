/*
 * Packs the player list, both teams and an AI flag. The layout is a player count, that many
 * fixed-size player records, two fixed-size team records, then AIEnabled as an int. size is the
 * fixed length a reader such as InitResponse takes for this record.
 */
using System;
using System.IO;
using HockeyModules.DataModel;
using HockeyModules.Networking.Dtos.GameModel;
using HockeyModules.Networking.Interfaces;

namespace HockeyModules.Networking.Dtos
{
	[Serializable]
	public struct GameModelDto : ISerializable
	{
		public int NumPlayers;
		public int AIEnabled;

		public HockeyPlayerModelDto[] Players;
		public TeamDto HomeTeam;
		public TeamDto AwayTeam;

		/// <summary>
		/// Counts room for eight player records (Size * 2 * 4), two team records, and two ints for
		/// the count and AIEnabled.
		/// </summary>
		public static int size = HockeyPlayerModelDto.Size * 2 * 4 + 2 * TeamDto.Size + 4 + 4;

		public void Deserialize(byte[] data)
		{
			using (MemoryStream mem = new MemoryStream(data))
			{
				using (BinaryReader rdr = new BinaryReader(mem))
				{
					NumPlayers = rdr.ReadInt32();
					// Caps the count by the remaining bytes divided by one record's size, so a
					// corrupt count cannot force a huge array allocation.
					if (NumPlayers < 0 || NumPlayers > (mem.Length - mem.Position) / HockeyPlayerModelDto.Size)
					{
						throw new InvalidDataException();
					}
					Players = new HockeyPlayerModelDto[NumPlayers];

					for (int i = 0; i < NumPlayers; ++i)
					{
						Players[i] = new HockeyPlayerModelDto();
						Players[i].Deserialize(rdr.ReadBytes(HockeyPlayerModelDto.Size));
					}
					HomeTeam.Deserialize(rdr.ReadBytes(TeamDto.Size));
					AwayTeam.Deserialize(rdr.ReadBytes(TeamDto.Size));
					AIEnabled = rdr.ReadInt32();
				}
			}
		}

		public byte[] Serialize()
		{
			using (MemoryStream mem = new MemoryStream())
			{
				using (BinaryWriter wri = new BinaryWriter(mem))
				{
					// The count written is Players.Length, not NumPlayers, so Players must be set
					// before serializing.
					wri.Write(Players.Length);
					for (int i = 0; i < Players.Length; ++i)
					{
						wri.Write(Players[i].Serialize());
					}

					wri.Write(HomeTeam.Serialize());
					wri.Write(AwayTeam.Serialize());
					wri.Write(AIEnabled);
				}

				return mem.ToArray();
			}
		}
	}
}
