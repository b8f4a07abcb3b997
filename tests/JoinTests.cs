/*
 * Runs one shared dedicated server for the class: the fixture starts a master server in this
 * process and the host as a batch-mode child process. It then polls the master's host list until
 * the host registers, keeping its id, name and external endpoint. Each test joins that game in one
 * of three ways: a second host process started with the id as argument, a raised Steam join
 * callback, or the front end's server list. The last two boot the client in this process and
 * always Leave it afterwards, restoring settings even when an assertion fails.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Client;
using Client.Frontend;
using HockeyModules.ClientApi;
using HockeyModules.ClientApi.CacheObjects;
using HockeyModules.Networking.Lidgren;
using Lidgren.Network;
using MasterServer;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static HostTests;

/// <summary>
/// Joining another's game through the master server's introduction: by server id at start, by a
/// Steam invite, from the front end's server list. The dedicated server is the host in batch mode, a
/// process of its own (the joins load "Client" alone, which would end a Server scene in this one).
/// </summary>
public class JoinTests : IClassFixture<JoinTests.DedicatedServer>
{
    public class DedicatedServer : IDisposable
    {
        public readonly MasterServerCore Master = new MasterServerCore();
        public readonly Process Process;
        public readonly long Id;
        public readonly string Name;
        public readonly IPEndPoint External;

        public DedicatedServer()
        {
            Master.Start();
            Process = StartHost("-batchmode", "-nographics");
            // Draining the redirected output keeps the child from blocking on a full pipe.
            Process.BeginOutputReadLine();
            var client = new NetClient(new NetPeerConfiguration("game"));
            // The master's host-list replies arrive as unconnected data, which must be enabled to
            // be read.
            client.Configuration.EnableMessageType(NetIncomingMessageType.UnconnectedData);
            client.Start();
            // Every 200 ms a fresh request goes out, until an Id is read or 30 seconds pass.
            for (var deadline = DateTime.UtcNow.AddSeconds(30); Id == 0 && DateTime.UtcNow < deadline; Thread.Sleep(200))
            {
                var request = client.CreateMessage();
                request.Write((byte)MasterServerMessageType.RequestHostList);
                client.SendUnconnectedMessage(request, new IPEndPoint(IPAddress.Loopback, Master.Port));
                // All queued messages are read; status and other kinds are skipped. Each reply
                // gives id, name, an endpoint read and dropped, then the external endpoint, in
                // that order; if several replies come, the last one wins.
                for (var reply = client.ReadMessage(); reply != null; reply = client.ReadMessage())
                {
                    if (reply.MessageType != NetIncomingMessageType.UnconnectedData)
                        continue;
                    Id = reply.ReadInt64();
                    Name = reply.ReadString();
                    reply.ReadIPEndPoint();
                    External = reply.ReadIPEndPoint();
                }
            }
            client.Shutdown("bye");
        }

        public void Dispose()
        {
            // The host is killed and awaited before the master stops.
            Process.Kill();
            Process.WaitForExit();
            Master.Stop();
        }
    }

    private readonly DedicatedServer m_Server;

    public JoinTests(DedicatedServer server)
    {
        m_Server = server;
        // An Id of 0 means the host was never listed within the fixture's 30 seconds.
        Assert.NotEqual(0, m_Server.Id);
    }

    private static Process StartHost(params string[] args)
    {
        // Runs Host.dll from the test output folder under dotnet, with output and errors
        // redirected.
        var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
        args.ToList().ForEach(start.ArgumentList.Add);
        // Points the host at the master server on this machine.
        start.Environment["HOCKEY_MASTER_SERVER_IP"] = "127.0.0.1";
        var process = Process.Start(start);
        // Only the error stream is read here; callers begin reading output themselves, after
        // attaching any handler.
        process.BeginErrorReadLine();
        return process;
    }

    [Fact]
    public void TheClientStartedWithAServerIdJoinsThatGameInitialised()
    {
        var client = StartHost(m_Server.Id.ToString());
        var initialised = new ManualResetEventSlim();
        // Attached before BeginOutputReadLine, so the init line can't be missed.
        client.OutputDataReceived += (sender, e) =>
        {
            if (e.Data == "Received init response")
                initialised.Set();
        };
        client.BeginOutputReadLine();
        try
        {
            Assert.True(initialised.Wait(TimeSpan.FromSeconds(30)));
        }
        finally
        {
            client.Kill();
            client.WaitForExit();
        }
    }

    [Fact]
    public void ASteamInviteJoinsTheGameWhereThePlayerJoinsTheRoomAndATeam()
    {
        // Set before Boot so the started client treats Steam as initialised.
        SteamManager.Initialized = true;
        var data = Boot();
        try
        {
            // The join callback's connect string is the dedicated server's id.
            Callback<GameRichPresenceJoinRequested_t>.Raise(new GameRichPresenceJoinRequested_t { m_rgchConnect = m_Server.Id.ToString() });
            AssertJoined();
            // Friends may follow: the game is joinable from this player's presence.
            Assert.Equal(m_Server.Id.ToString(), SteamFriends.RichPresence["connect"]);

            var pad = Rewired.ReInput.players.GetPlayer(0);
            // Held until the player named like ServerSettings.Username is in the cache; then right
            // is held until the player is on Home.
            pad.SetButton("UISubmit", true);
            Player me = null;
            Assert.True(Run(() => (me = ClientApi.Cache.Players.Values.SingleOrDefault(x => x.Name == ServerSettings.Username)) != null, 5));
            pad.SetButton("UISubmit", false);
            pad.SetAxis("UIHorizontal", 1);
            Assert.True(Run(() => me.Team == EPlayerTeam.Home, 5));
        }
        finally
        {
            Leave(data);
            // Steam's callback goes with SteamCallbacks.
            UnityEngine.Object.DestroyImmediate(UnityEngine.Object.FindObjectOfType<SteamCallbacks>());
            SteamManager.Initialized = false;
        }
    }

    [Fact]
    public void TheServerListShowsTheListedGameAndChoosingItJoinsIt()
    {
        var data = Boot();
        try
        {
            UnityEngine.Object.FindObjectsOfType<Button>().Single(x => x.name == "ServerList").onClick.Invoke();
            var list = UnityEngine.Object.FindObjectOfType<ServerListScreen>().ListRoot;

            // Rows appear once the list arrives from the master server; the first one must be the
            // fixture's host.
            Assert.True(Run(() => list.childCount > 0, 5));
            var row = list.GetChild(0).GetComponent<Button>();
            Assert.StartsWith("Dedicated Hockey Server", row.GetComponentInChildren<Text>().text);
            row.onClick.Invoke();
            AssertJoined();
        }
        finally
        {
            Leave(data);
        }
    }

    /// <summary>
    /// The client's start (HostTests.Start) on a temporary data folder, which it returns.
    /// </summary>
    private static string Boot()
    {
        // A fresh folder for each boot, which Leave deletes.
        var data = Path.Combine(Path.GetTempPath(), "hockey-" + Guid.NewGuid());
        HostTests.Start(data);
        return data;
    }

    /// <summary>
    /// Connected to the dedicated server as a guest, initialised, the game's menu open.
    /// </summary>
    private void AssertJoined()
    {
        Assert.True(Run(() => UnityEngine.Object.FindObjectOfType<PlayerListView>() != null, 20));
        Assert.True(ClientApi.Connected);
        // The current server is the fixture's id, joined as a guest rather than as host.
        Assert.Equal(m_Server.Id, ServerSettings.CurrentServer);
        Assert.False(ServerSettings.IsHosting);
        Assert.Equal("The Ice Hogs", ClientApi.Cache.Teams[HockeyModules.DataModel.ETeam.Home].Name);
    }

    /// <summary>
    /// Back to the front end, which leaves the game; the settings a join changed are put back.
    /// </summary>
    private static void Leave(string data)
    {
        LoadingScreen.Instance.LoadScene("Frontend");
        // The result is not asserted, so a slow return to the menu does not stop the cleanup
        // below.
        Run(() => UnityEngine.Object.FindObjectOfType<MainMenuScreen>() != null, 5);
        // Settings a join changed are set back: no current server, private visibility, input
        // sending on and Rewired reset.
        ServerSettings.SetCurrentServer(-1, false);
        ServerSettings.SetGameVisibility(EGameVisibility.Private);
        ClientApi.SendingInputs = true;
        Rewired.ReInput.Reset();
        if (Directory.Exists(data))
            Directory.Delete(data, true);
    }

}
