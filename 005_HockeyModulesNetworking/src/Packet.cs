using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HockeyModules.Networking.Dtos;
using HockeyModules.Networking.Interfaces;

namespace HockeyModules.Networking
{
	/// <summary>
	/// Wire form is one byte holding the EPacketType, then the DTO's own bytes. Reading a packet
	/// back builds the DTO that its type stands for.
	/// </summary>
	public class Packet
	{
		private static readonly Dictionary<EPacketType, Type> k_DtoTypes = new Dictionary<EPacketType, Type>
		{
			{ EPacketType.InitRequest, typeof(InitRequest) },
			{ EPacketType.InitResponse, typeof(InitResponse) },
			{ EPacketType.ChatMessage, typeof(ChatMessageDto) },
			{ EPacketType.AuthRequest, typeof(AuthRequest) },
			{ EPacketType.AuthResponse, typeof(AuthResponse) },
			{ EPacketType.JoinRoomRequest, typeof(JoinRoomRequest) },
			{ EPacketType.JoinRoomResponse, typeof(JoinRoomResponse) },
			{ EPacketType.JoinGameRequest, typeof(JoinGameRequest) },
			{ EPacketType.JoinGameResponse, typeof(JoinGameResponse) },
			{ EPacketType.LeaveGameRequest, typeof(LeaveGameRequest) },
			{ EPacketType.LeaveGameResponse, typeof(LeaveGameResponse) },
			{ EPacketType.PlayerLeftRoom, typeof(PlayerLeftRoomDto) },
			{ EPacketType.PlayerJoinedRoom, typeof(PlayerJoinedRoomDto) },
			{ EPacketType.PlayerJoinedGame, typeof(PlayerJoinedGameDto) },
			{ EPacketType.PlayerLeftGame, typeof(PlayerLeftGameDto) },
			{ EPacketType.HockeyPlayerState, typeof(GameStateDto) },
			{ EPacketType.Input, typeof(InputDtoCollection) },
			{ EPacketType.GoalEvent, typeof(GoalDto) },
			{ EPacketType.HitEvent, typeof(HitDto) },
			{ EPacketType.ResetEvent, typeof(ResetDto) },
			{ EPacketType.FaceoffEvent, typeof(FaceoffDto) },
			{ EPacketType.AdminCommandRequest, typeof(AdminCommandRequest) },
			{ EPacketType.AdminCommandResponse, typeof(AdminCommandResponse) },
			{ EPacketType.Emote, typeof(EmoteDto) },
		};

		public readonly EPacketType Type;
		public readonly ISerializable Data;

		public Packet(EPacketType type, ISerializable data)
		{
			Type = type;
			Data = data;
		}

		public byte[] Serialize()
		{
			return new[] { (byte)Type }.Concat(Data.Serialize()).ToArray();
		}

		/// <summary>
		/// An empty message or an unknown type id throws InvalidDataException.
		/// </summary>
		public static Packet Deserialize(byte[] data)
		{
			Type dtoType;
			if (data.Length == 0 || !k_DtoTypes.TryGetValue((EPacketType)data[0], out dtoType))
			{
				throw new InvalidDataException();
			}

			// The DTO is boxed here, so a struct is filled in place and handed on filled.
			var dto = (ISerializable)Activator.CreateInstance(dtoType);
			dto.Deserialize(data.Skip(1).ToArray());
			return new Packet((EPacketType)data[0], dto);
		}
	}
}
