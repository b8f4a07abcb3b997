/*
 * Sends admin commands (set admin, kick, ban, clear bans) to the server and routes each reply back
 * to the caller's callback. Every request gets a fresh id from an incrementing counter, and its
 * callback is stored under that id. When the client delivers an AdminCommandResponse, Process
 * finds the callback by the id echoed in the response and invokes it. Requests go out reliable and
 * ordered on the client channel.
 */
using System;
using System.Collections.Generic;
using HockeyModules.Networking;
using HockeyModules.Networking.Dtos;
using HockeyModules.Networking.Interfaces;

namespace HockeyModules.ClientApi;

internal class AdminCommandHandler : IncomingDataHandler
{
    
    private const EDeliveryMethod k_DeliveryMethod = EDeliveryMethod.ReliableOrdered;
    private const EMessageChannel k_MessageChannel = EMessageChannel.Client;

    private readonly IClient m_Client;

    /// <summary>
    /// Maps each request id to the callback for its reply; entries are added after each send and
    /// looked up by Process.
    /// </summary>
    private Dictionary<int, Action<ISerializable>> m_RequestCallbacks = new Dictionary<int, Action<ISerializable>>();

    private int m_CurrentRequestId = 0;

    public AdminCommandHandler(IClient client)
    {
        m_Client = client;
        m_Client.RegisterDtoHandler(typeof(AdminCommandResponse), this);
    }
    
    protected override void Process(IncomingData dto)
    {
        var response = (AdminCommandResponse)dto.Data;
        Logger.Trace($"AdminCommandResponse: {response.Response}");
        // Expects the response's RequestId to match an id registered by SendAdminCommandRequest;
        // the dictionary indexer throws for an unknown id.
        m_RequestCallbacks[response.RequestId].Invoke(response);
    }
    
    public void SetAdmin(string password, Action<AdminCommandResponse> onResponse)
    {
        // Null or empty passwords go out as a single space rather than as an empty parameter.
        if (string.IsNullOrEmpty(password))
            password = " ";

        SendAdminCommandRequest(EAdminCommand.SetAdmin, new[]{ password }, onResponse);
    }

    public void Kick(int playerId, Action<AdminCommandResponse> onResponse)
    {
        SendAdminCommandRequest(EAdminCommand.Kick, new[]{ playerId.ToString() }, onResponse);
    }

    public void Ban(int playerId, Action<AdminCommandResponse> onResponse)
    {
        SendAdminCommandRequest(EAdminCommand.Ban, new[]{ playerId.ToString() }, onResponse);
    }

    public void ClearBan(Action<AdminCommandResponse> onResponse)
    {
        SendAdminCommandRequest(EAdminCommand.ClearBan, new string[]{ }, onResponse);
    }

    private void SendAdminCommandRequest(EAdminCommand command, string[] parameters, Action<AdminCommandResponse> onResponse)
    {
        // Pre-increment makes the first id 1, the next 2, and so on.
        var currentRequestId = ++m_CurrentRequestId;
        
        var dto = new AdminCommandRequest
        {
            Parameters = parameters,
            NumParameters = parameters.Length,
            RequestId = currentRequestId,
            RequestType = command
        };

        if (m_RequestCallbacks.ContainsKey(currentRequestId))
        {
            throw new InvalidOperationException($"m_RequestCallbacks already contains key {currentRequestId}");
        }
        
        var packet = new Packet(EPacketType.AdminCommandRequest, dto).Serialize();

        Logger.Trace($"Sending {command} request with requestId {currentRequestId}");
        
        m_Client.SendMessage(packet, k_DeliveryMethod, k_MessageChannel);
        m_RequestCallbacks.Add(currentRequestId, (ISerializable x) => onResponse((AdminCommandResponse)x));
    }
}
