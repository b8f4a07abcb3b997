/*
 * Connects to the game server when the scene starts and tears the connection down when the object
 * is destroyed. Start shows a cancelable Connecting popup, connects, and waits until the cache
 * holds a game state. It then requests admin rights with the stored password, sets Steam rich
 * presence when joinable, loads the UI and hides the popup. Update calls ClientApi.Listen every
 * frame, and a disconnect shows a popup whose button returns to the Frontend scene.
 */
using System.Collections;
using System.Net;
using Client;
using HockeyModules.ClientApi;
using HockeyModules.Networking.Interfaces;
using Steamworks;
using UnityEngine;
using UnityEngine.Analytics;

public class ClientApiTest : MonoBehaviour
{
	private IEnumerator Start()
	{
		PopupManager.Instance.Show("Connecting...", "", new ModalDialog.ButtonConfig() { Text = "Cancel", OnPress = CancelConnect }, new ModalDialog.ButtonConfig(){Text = string.Empty, OnPress = CancelConnect});
		ClientApi.OnDisconnected += this.OnDisconnected;
		var currentServer = ServerSettings.CurrentServer;

		// Started as its own coroutine, so the loading screen turns off one frame later while
		// Connect is still being awaited.
		StartCoroutine(TurnOffLoadingScreen());

		var masterServerEndpoint =
			new IPEndPoint(IPAddress.Parse(MasterServerClient.MasterServerIP), MasterServerClient.MasterServerPort);
		yield return ClientApi.Connect(ServerSettings.Username, currentServer, new IPEndPoint(IPAddress.Parse(Network.player.ipAddress), Network.player.port), masterServerEndpoint, ServerSettings.IsHosting);
		yield return new WaitUntil(() => ClientApi.Cache != null && ClientApi.Cache.GameState != null);
		// The admin request runs in the background; Start does not wait for either callback before
		// loading the UI.
		ClientApi.SetAdmin(ServerSettings.Password, () =>
		{
			Debug.Log("Set Admin Success");
			ServerSettings.IsAdmin = true;
		}, () =>
		{
			Debug.Log("Set Admin failed");
		});
		if (SteamManager.Initialized && ServerSettings.Joinable)
		{
			SteamFriends.SetRichPresence("connect", currentServer.ToString());
		}

		AnalyticsEvent.GameStart();
		var ui = FindObjectOfType<UIController>();
		ui.LoadUI();
		PopupManager.Instance.Hide();
	}

	private IEnumerator TurnOffLoadingScreen()
	{
		yield return null;
		LoadingScreen.Instance.Toggle(false);
	}

	private IEnumerator JoinGameAsAdmin()
	{
		var failed = false;
		HockeyModules.ClientApi.CacheObjects.Player player = null;
		ClientApi.JoinRoom(ServerSettings.Username, x => player = x, () => failed = true);
		// Waits until the join callback sets either the player or the failure flag.
		yield return new WaitUntil(() => player != null || failed);
		if (!failed && ServerSettings.IsHosting)
		{
			failed = false;
			var success = false;
			ClientApi.SetAdmin(ServerSettings.Password, () =>
			{
				success = true;
				ServerSettings.IsAdmin = true;
			}, () => failed = true);
			yield return new WaitUntil(() => (success || failed));
		}
	}

	void Update()
	{
		ClientApi.Listen();
	}

	void OnDestroy()
	{
		if (SteamManager.Initialized)
		{
			SteamFriends.ClearRichPresence();
		}
		ClientApi.OnDisconnected -= OnDisconnected;
		ClientApi.Disconnect();
		AnalyticsEvent.GameOver();
	}

	void CancelConnect()
	{
		PopupManager.Instance.Hide();
		LoadingScreen.Instance.LoadScene("Frontend");
	}

	void OnDisconnected(IMessage msg)
	{
		Debug.Log("Disconnected");
		PopupManager.Instance.Show("Disconnected", "The host has left.", new ModalDialog.ButtonConfig() {Text = "OK", OnPress = CancelConnect});
	}
}
