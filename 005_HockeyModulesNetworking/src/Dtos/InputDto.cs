/*
 * Carries one player's controller sample: the player id, two pairs of stick axes as floats, and
 * eight buttons as bools. BinaryWriter stores each bool as one byte, so a sample is 4 + 4*4 + 8 =
 * 28 bytes.
 */
using System;
using System.IO;
using System.Linq;
using HockeyModules.Networking.Interfaces;

namespace HockeyModules.Networking.Dtos
{
	public struct InputDto : ISerializable, IEquatable<InputDto>
	{
		/// <summary>
		/// InputDtoCollection slices entries by this value, so it must change with any field added
		/// to Serialize or entries are read at the wrong offsets.
		/// </summary>
		public const int SIZE_OF_STRUCT = 28;
		
		public int PlayerId;

		public float LeftStickX;
		public float LeftStickY;

		public float RightStickX;
		public float RightStickY;

		public bool A;
		public bool B;
		public bool X;
		public bool Y;

		public bool Start;
		public bool Select;

		public bool RTrigger;
		public bool LTrigger;

		public void Deserialize(byte[] data)
		{
			using (MemoryStream stream = new MemoryStream(data))
			{
				using (BinaryReader reader = new BinaryReader(stream))
				{
					PlayerId = reader.ReadInt32();

					LeftStickX = reader.ReadSingle();
					LeftStickY = reader.ReadSingle();

					RightStickX = reader.ReadSingle();
					RightStickY = reader.ReadSingle();

					// ReadBoolean treats any nonzero byte as true.
					A = reader.ReadBoolean();
					B = reader.ReadBoolean();
					X = reader.ReadBoolean();
					Y = reader.ReadBoolean();
					Start = reader.ReadBoolean();
					Select = reader.ReadBoolean();
					RTrigger = reader.ReadBoolean();
					LTrigger = reader.ReadBoolean();
				}
			}
		}

		/// <summary>
		/// Compares sticks and buttons only. PlayerId is not compared, so samples from two players
		/// with identical controls are equal, and because floats use ==, a NaN axis never equals
		/// itself.
		/// </summary>
		public bool Equals(InputDto other)
		{
			return LeftStickX == other.LeftStickX && LeftStickY == other.LeftStickY && A == other.A && B == other.B
			       && X == other.X && Y == other.Y && Start == other.Start && Select == other.Select &&
			       RTrigger == other.RTrigger && LTrigger == other.LTrigger && RightStickX == other.RightStickX &&
			       RightStickY == other.RightStickY;
		}

		public byte[] Serialize()
		{
			using (MemoryStream mem = new MemoryStream())
			{
				using (BinaryWriter wri = new BinaryWriter(mem))
				{
					wri.Write(PlayerId);

					wri.Write(LeftStickX);
					wri.Write(LeftStickY);

					wri.Write(RightStickX);
					wri.Write(RightStickY);

					wri.Write(A);
					wri.Write(B);
					wri.Write(X);
					wri.Write(Y);

					wri.Write(Start);
					wri.Write(Select);
					wri.Write(RTrigger);
					wri.Write(LTrigger);
				}

				return mem.ToArray();
			}
		}
	}
}
