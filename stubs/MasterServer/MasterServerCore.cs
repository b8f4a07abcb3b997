// Plain stand-in for the game's master server: keeps the game hosts that register, lists them and
// introduces a client to a host, over unconnected messages of the Lidgren.Network replacement.
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using HockeyModules.Networking.Lidgren;
using Lidgren.Network;

namespace MasterServer
{
    public class MasterServerCore
    {
        class Host
        {
            public string Name;
            public IPEndPoint Internal;
            public IPEndPoint External;
            public int PlayerCount;
            public bool Listed;
        }

        readonly NetPeer m_Peer;
        readonly Dictionary<long, Host> m_Hosts = new Dictionary<long, Host>();
        Thread m_Thread;
        volatile bool m_Running;

        /// <summary>
        /// port 0 takes any free port; Port tells which once started.
        /// </summary>
        public MasterServerCore(int port = 14343)
        {
            var config = new NetPeerConfiguration("game") { Port = port };
            config.EnableMessageType(NetIncomingMessageType.UnconnectedData);
            m_Peer = new NetPeer(config);
        }

        public int Port { get { return m_Peer.Port; } }

        /// <summary>
        /// Binds the port, then serves on a thread of its own until Stop.
        /// </summary>
        public void Start()
        {
            m_Peer.Start();
            m_Running = true;
            m_Thread = new Thread(() =>
            {
                while (m_Running)
                {
                    Update();
                    Thread.Sleep(1);
                }
            }) { IsBackground = true };
            m_Thread.Start();
        }

        public void Stop()
        {
            m_Running = false;
            m_Thread.Join();
            m_Peer.Shutdown("Master server stopping");
        }

        void Update()
        {
            NetIncomingMessage msg;
            while ((msg = m_Peer.ReadMessage()) != null)
            {
                if (msg.MessageType != NetIncomingMessageType.UnconnectedData)
                {
                    continue;
                }
                switch ((MasterServerMessageType)msg.ReadByte())
                {
                    case MasterServerMessageType.RegisterHost:
                        // The host sends its internal endpoint; the external one is where it sends from.
                        var id = msg.ReadInt64();
                        m_Hosts[id] = new Host
                        {
                            Name = msg.ReadString(), Internal = msg.ReadIPEndPoint(), External = msg.SenderEndPoint,
                            PlayerCount = msg.ReadInt32(), Listed = msg.ReadBoolean()
                        };
                        Console.WriteLine("Registered host {0} '{1}' at {2}", id, m_Hosts[id].Name, msg.SenderEndPoint);
                        break;
                    case MasterServerMessageType.DeregisterHost:
                        id = msg.ReadInt64();
                        m_Hosts.Remove(id);
                        Console.WriteLine("Deregistered host {0}", id);
                        break;
                    case MasterServerMessageType.RequestHostList:
                        foreach (var entry in m_Hosts)
                        {
                            if (entry.Value.Listed)
                            {
                                var reply = m_Peer.CreateMessage();
                                reply.Write(entry.Key);
                                reply.Write(entry.Value.Name);
                                reply.Write(entry.Value.Internal);
                                reply.Write(entry.Value.External);
                                reply.Write(entry.Value.PlayerCount);
                                m_Peer.SendUnconnectedMessage(reply, msg.SenderEndPoint);
                            }
                        }
                        break;
                    case MasterServerMessageType.RequestIntroduction:
                        Host host;
                        if (m_Hosts.TryGetValue(msg.ReadInt64(), out host))
                        {
                            m_Peer.Introduce(host.Internal, host.External, msg.ReadIPEndPoint(), msg.SenderEndPoint, "introduction");
                        }
                        break;
                }
            }
        }
    }
}
