/*
 * Carries one snapshot of play: team sizes, each skater, both goalies, the puck, the clock, the
 * period, the game state and a list of sound events. Each nested record is read as a slice of
 * Marshal.SizeOf bytes for its type, so a nested struct's marshaled size must equal the length its
 * Serialize writes; for HockeyPlayerDto that is 60 bytes. Serialize and Deserialize walk the
 * fields in the same order.
 */
using System.IO;
using System.Runtime.InteropServices;
using HockeyModules.DataModel;
using HockeyModules.Networking.Interfaces;

namespace HockeyModules.Networking.Dtos
{
	public class GameStateDto : ISerializable
	{
		public int HomeTeamSize;
		public int AwayTeamSize;
		public HockeyPlayerDto[] HomeTeam;
		public HockeyPlayerDto[] AwayTeam;
		public GoalieDto HomeGoalie;
		public GoalieDto AwayGoalie;
		public PuckDto Puck;

		public long TimeLeft;
		public short Period;

		public EGameState GameState;


		public int NumSoundEvents;
		public ESoundEvent[] SoundEvents;

		

		public void Deserialize(byte[] data)
		{
			using (MemoryStream mem = new MemoryStream(data))
			{
				using (BinaryReader rdr = new BinaryReader(mem))
				{
					HomeTeamSize = rdr.ReadInt32();
					AwayTeamSize = rdr.ReadInt32();

					// Casting to long keeps the sum of two large counts from overflowing int. The
					// sum is checked against the whole player records left, so 130 bytes left
					// allows at most 2 players of 60 bytes.
					if (HomeTeamSize < 0 || AwayTeamSize < 0 ||
					    (long) HomeTeamSize + AwayTeamSize > (mem.Length - mem.Position) / Marshal.SizeOf(typeof(HockeyPlayerDto)))
					{
						throw new InvalidDataException();
					}

					HomeTeam = new HockeyPlayerDto[HomeTeamSize];
					AwayTeam = new HockeyPlayerDto[AwayTeamSize];
					for (int i = 0; i < HomeTeamSize; i++)
					{
						HomeTeam[i].Deserialize(rdr.ReadBytes(Marshal.SizeOf(typeof(HockeyPlayerDto))));
					}
					for (int i = 0; i < AwayTeamSize; i++)
					{
						AwayTeam[i].Deserialize(rdr.ReadBytes(Marshal.SizeOf(typeof(HockeyPlayerDto))));
					}

					HomeGoalie.Deserialize(rdr.ReadBytes(Marshal.SizeOf(typeof(GoalieDto))));
					AwayGoalie.Deserialize(rdr.ReadBytes(Marshal.SizeOf(typeof(GoalieDto))));

					Puck = new PuckDto();
					Puck.Deserialize(rdr.ReadBytes(Marshal.SizeOf(typeof(PuckDto))));

					// After the nested records come an 8-byte TimeLeft, a 2-byte Period and a
					// 4-byte game state value.
					TimeLeft = rdr.ReadInt64();
					Period = rdr.ReadInt16();

					GameState = (EGameState) rdr.ReadInt32();

					NumSoundEvents = rdr.ReadInt32();
					// Each sound event is a 4-byte int, so the count cannot exceed the remaining
					// bytes divided by four.
					if (NumSoundEvents < 0 || NumSoundEvents > (mem.Length - mem.Position) / sizeof(int))
					{
						throw new InvalidDataException();
					}
					SoundEvents = new ESoundEvent[NumSoundEvents];
					for (int i = 0; i < NumSoundEvents; i++)
					{
						SoundEvents[i] = (ESoundEvent) rdr.ReadInt32();
					}
				}
			}
		}

		public byte[] Serialize()
		{
			using (MemoryStream mem = new MemoryStream())
			{
				using (BinaryWriter wri = new BinaryWriter(mem))
				{
					// The loops run to HomeTeamSize, AwayTeamSize and NumSoundEvents, so each
					// array must hold at least that many entries or indexing throws.
					wri.Write(HomeTeamSize);
					wri.Write(AwayTeamSize);
					for (int i = 0; i < HomeTeamSize; i++)
					{
						wri.Write(HomeTeam[i].Serialize());
					}
					for (int i = 0; i < AwayTeamSize; i++)
					{
						wri.Write(AwayTeam[i].Serialize());
					}

					wri.Write(HomeGoalie.Serialize());
					wri.Write(AwayGoalie.Serialize());

					wri.Write(Puck.Serialize());

					wri.Write(TimeLeft);
					wri.Write(Period);

					wri.Write((int) GameState);

					wri.Write(NumSoundEvents);
					for (int i = 0; i < NumSoundEvents; ++i)
					{
						wri.Write((int) SoundEvents[i]);
					}
				}

				return mem.ToArray();
			}
		}
	}
}
