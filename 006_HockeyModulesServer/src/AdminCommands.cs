/*
 * Receives admin command requests from clients and runs them against the game server. The
 * constructor registers this handler for AdminCommandRequest, and queued requests reach Process.
 * Any sender may attempt SetAdmin with the password, but other commands run only for connection
 * ids already in the static admin list. Commands are looked up in a map of handlers. Admin senders
 * get an AdminCommandResponse back, carrying either success and the command name or failure and
 * the exception message.
 */
using System.Collections.Generic;
using System.Linq;
using HockeyModules.Networking;
using HockeyModules.Networking.Dtos;
using HockeyModules.Networking.Interfaces;

namespace HockeyModules.Server 
{
    public class AdminCommands : IncomingDataHandler
    {
        /// <summary>
        /// Static, so admin status is shared by every AdminCommands instance; it holds the
        /// connection ids added by AddAdmin, and nothing in this class removes entries.
        /// </summary>
        static List<long> adminIds = new List<long>();
        string m_AdminPassword;
        IServer m_Server;
        GameRoom m_GameRoom;
        GameServer m_GameServer;

        readonly Dictionary<EAdminCommand, System.Action<AdminCommandRequest, IConnection>> m_CommandMap;

        public AdminCommands(string adminPassword, IServer server, GameRoom gameRoom, GameServer gameServer)
        {
            m_Server = server;
            m_GameRoom = gameRoom;
            m_AdminPassword = adminPassword;
            m_GameServer = gameServer;
            Logger.Trace("Admin password loaded.");
            
            //Set up command map
            m_CommandMap = new Dictionary<EAdminCommand, System.Action<AdminCommandRequest, IConnection>>
            {
                { EAdminCommand.SetAdmin, AddAdmin },        	
                { EAdminCommand.Kick, KickPlayer },        	
                { EAdminCommand.Ban, BanPlayer },        	
                { EAdminCommand.ClearBan, ClearBan },        	
            };

            server.RegisterDtoHandler(typeof(AdminCommandRequest), this);
        }

        protected override void Process(IncomingData dto)
        {
            // The cast relies on this handler receiving only AdminCommandRequest data, which is
            // the type registered in the constructor.
            var cmd = (AdminCommandRequest)dto.Data;
            try
            {
                // SetAdmin is handled before the admin check so that a non-admin can log in; a
                // wrong password throws and yields a failure response.
                if (cmd.RequestType == EAdminCommand.SetAdmin)
                {
                    AddAdmin(cmd, dto.Sender);

                    SendResponse(cmd.RequestId, true, cmd.RequestType.ToString(), dto.Sender);
                }
                else if (adminIds.Contains(dto.Sender.Id))
                {
                    Logger.Trace("{0} [{1}] request from {2}", cmd.RequestType, cmd.Parameters, dto.Sender.Ip);

                    System.Action<AdminCommandRequest, IConnection> command;
                    // With the four commands mapped, this throws only for an EAdminCommand value
                    // that has no entry in the map.
                    if (!m_CommandMap.TryGetValue(cmd.RequestType, out command))
                        throw new AdminCommandException("unknown command.");

                    command.Invoke(cmd, dto.Sender);

                    SendResponse(cmd.RequestId, true, cmd.RequestType.ToString(), dto.Sender);
                }
                else
                {
                    // Non-admin requests other than SetAdmin are only logged and get no response.
                    Logger.Trace("NON ADMIN - {0} [{1}] request from {2}", cmd.RequestType, cmd.Parameters, dto.Sender.Ip);
                }
            }
            catch (AdminCommandException e)
            {
                // Only AdminCommandException becomes a failure response; any other exception
                // propagates out of Process.
                Logger.Trace("Admin command exception from {0}: {1}", dto.Sender.Ip, e.Message);

                SendResponse(cmd.RequestId, false, e.Message, dto.Sender);
            }
        }

        void SendResponse(int requestId, bool success, string msg, IConnection to)
        {
            var dto = new AdminCommandResponse()
            {
                RequestId = requestId,
                Success = success,
                Response = msg
            };

            var packet = new Packet(EPacketType.AdminCommandResponse, dto);
            m_Server.Send(to, packet.Serialize(), EDeliveryMethod.ReliableOrdered, (int)EMessageChannel.ServerEvents);
        }

        void AddAdmin(AdminCommandRequest request, IConnection from)
        {
            var adminPassword = GetParameter(request, 0);

            if (adminPassword == m_AdminPassword)
            {
                // The id is appended without a duplicate check, so repeated logins add it again;
                // Contains still finds it either way.
                adminIds.Add(from.Id);
            }
            else throw new AdminCommandException("wrong password.");
        }

        void KickPlayer(AdminCommandRequest request, IConnection from)
        {
            m_GameServer.Kick(GetIntParameter(request, 0), "");
        }

        void BanPlayer(AdminCommandRequest request, IConnection from)
        {
            // The player id is parsed from parameter 0, so "7" targets player 7, and the reason
            // passed is empty.
            m_GameServer.Ban(GetIntParameter(request, 0), "");
        }

        void ClearBan(AdminCommandRequest request, IConnection from)
        {
            m_GameServer.ClearBans();
        }

        string GetParameter(AdminCommandRequest request, int index)
        {
            // ElementAtOrDefault returns null past the end, so a null list and a list that is too
            // short both end up as "missing parameter.".
            var value = request.Parameters == null ? null : request.Parameters.ElementAtOrDefault(index);
            if (value == null)
                throw new AdminCommandException("missing parameter.");
            return value;
        }

        int GetIntParameter(AdminCommandRequest request, int index)
        {
            int value;
            // Non-numeric text such as "abc" fails TryParse and becomes "invalid parameter."; a
            // missing value has already thrown inside GetParameter.
            if (!int.TryParse(GetParameter(request, index), out value))
                throw new AdminCommandException("invalid parameter.");
            return value;
        }
    }
}
