/*
 * Listens for Steam rich-presence join requests and answers each one by selecting the server named
 * in its connect string with friends visibility, then loading the Client scene.
 */
using UnityEngine;
using Steamworks;

public class SteamCallbacks : MonoBehaviour
{

	protected Callback<GameRichPresenceJoinRequested_t> m_JoinRequested;

	private void OnEnable ()
	{
		if (SteamManager.Initialized) {
			// The callback is registered only when Steam is ready; OnDestroy disposes it only if
			// it was created.
			m_JoinRequested = Callback<GameRichPresenceJoinRequested_t>.Create (OnJoinRequested);
		}
	}

	private void OnJoinRequested (GameRichPresenceJoinRequested_t callback)
	{
		Debug.Log ("SteamCallbacks: GameRichPresenceJoinRequested");

		// long.Parse throws when the connect string is not a whole number, and then the scene load
		// below never runs.
		Client.ServerSettings.SetCurrentServer (long.Parse (callback.m_rgchConnect), false);
		Client.ServerSettings.SetGameVisibility (Client.EGameVisibility.Friends);
		LoadingScreen.Instance.LoadScene ("Client", false);
	}

	void OnDestroy ()
	{
		if (m_JoinRequested != null)
			m_JoinRequested.Dispose ();
	}
}
