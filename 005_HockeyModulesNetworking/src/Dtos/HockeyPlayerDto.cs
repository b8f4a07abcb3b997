/*
 * Carries one skater's live state: number, facing, state, puck flag, a nested RigidbodyDto,
 * selection, shot charge and variance, stamina and shot direction. On the wire that is eleven
 * 4-byte values plus the 16-byte rigidbody, 60 bytes, which equals the Marshal.SizeOf of this
 * struct that GameStateDto uses to slice each player.
 */
using System.IO;
using System.Runtime.InteropServices;
using HockeyModules.Networking.Interfaces;

namespace HockeyModules.Networking.Dtos
{
	public struct HockeyPlayerDto : ISerializable
	{
		public int Number;
		public float FacingX;
		public float FacingY;
		public int State;
		public RigidbodyDto Rigidbody;
		public int HasPuck;

		public int SelectedBy;

		public float Charge;
		public float ShotVariance;

		public int Stamina;

		public float ShotX;
		public float ShotY;

		public void Deserialize(byte[] data)
		{
			using (MemoryStream stream = new MemoryStream(data))
			{
				using (BinaryReader reader = new BinaryReader(stream))
				{
					Number = reader.ReadInt32();
					FacingX = reader.ReadSingle();
					FacingY = reader.ReadSingle();
					State = reader.ReadInt32();
					// HasPuck is read and written before Rigidbody, not in declaration order, and
					// both methods must keep this same order.
					HasPuck = reader.ReadInt32();
					// The rigidbody is taken as a 16-byte slice, the marshaled size of four
					// floats.
					Rigidbody.Deserialize(reader.ReadBytes(Marshal.SizeOf(typeof(RigidbodyDto))));
					SelectedBy = reader.ReadInt32();
					Charge = reader.ReadSingle();
					ShotVariance = reader.ReadSingle();
					Stamina = reader.ReadInt32();
					ShotX = reader.ReadSingle();
					ShotY = reader.ReadSingle();
				}
			}
		}

		public byte[] Serialize()
		{
			using (MemoryStream mem = new MemoryStream())
			{
				using (BinaryWriter wri = new BinaryWriter(mem))
				{
					wri.Write(Number);
					wri.Write(FacingX);
					wri.Write(FacingY);
					wri.Write(State);
					wri.Write(HasPuck);
					wri.Write(Rigidbody.Serialize());
					wri.Write(SelectedBy);
					wri.Write(Charge);
					wri.Write(ShotVariance);
					wri.Write(Stamina);
					wri.Write(ShotX);
					wri.Write(ShotY);
				}
				return mem.ToArray();
			}
		}
	}
}
