/*
 * Records one goal as nine 4-byte ints, 36 bytes in all: Scorer, the two assists, the team as its
 * int value, the period, the seconds left, then the three Player fields. InitResponse reads each
 * goal as a slice of Marshal.SizeOf(GoalDto) bytes, so this layout and the struct's marshaled size
 * must stay equal.
 */
using System.IO;
using HockeyModules.DataModel;
using HockeyModules.Networking.Interfaces;

namespace HockeyModules.Networking.Dtos
{
	public struct GoalDto : ISerializable
	{
		public int Scorer;
		public int Assist1;
		public int Assist2;
		public ETeam Team;
		public int Period;
		public int SecondsLeft;

		public int PlayerScorer;
		public int PlayerAssist1;
		public int PlayerAssist2;

		/// <summary>
		/// Sets all nine fields in one call, with the arguments in wire order.
		/// </summary>
		public GoalDto (int scorer, int assist1, int assist2, ETeam team, int period, int secondsLeft, int playerScorer, int playerAssist1, int playerAssist2)
		{
			Scorer = scorer;
			Assist1 = assist1;
			Assist2 = assist2;
			Team = team;
			Period = period;
			SecondsLeft = secondsLeft;
			PlayerScorer = playerScorer;
			PlayerAssist1 = playerAssist1;
			PlayerAssist2 = playerAssist2;
		}


		public void Deserialize(byte[] data)
		{
			using (MemoryStream stream = new MemoryStream(data))
			{
				using (BinaryReader reader = new BinaryReader(stream))
				{
					Scorer = reader.ReadInt32();
					Assist1 = reader.ReadInt32();
					Assist2 = reader.ReadInt32();
					// The enum cast accepts any int, including values with no ETeam member.
					Team = (ETeam) reader.ReadInt32();
					Period = reader.ReadInt32();
					SecondsLeft = reader.ReadInt32();
					PlayerScorer = reader.ReadInt32();
					PlayerAssist1 = reader.ReadInt32();
					PlayerAssist2 = reader.ReadInt32();
				}
			}
		}

		public byte[] Serialize()
		{
			using (MemoryStream mem = new MemoryStream())
			{
				using (BinaryWriter wri = new BinaryWriter(mem))
				{
					wri.Write(Scorer);
					wri.Write(Assist1);
					wri.Write(Assist2);
					wri.Write((int)Team);
					wri.Write(Period);
					wri.Write(SecondsLeft);

					wri.Write(PlayerScorer);
					wri.Write(PlayerAssist1);
					wri.Write(PlayerAssist2);
				}

				return mem.ToArray();
			}
		}
	}
}
