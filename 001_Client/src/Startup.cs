/*
 * Runs once at launch: it keeps this object alive across scene loads, hides the cursor, and sets
 * the player and server names. It then loads the Client scene for a server ID given on the command
 * line, or the Frontend scene otherwise.
 */
using UnityEngine;

public class Startup : MonoBehaviour {

	private void Start () {
		DontDestroyOnLoad (this);

		string[] args = System.Environment.GetCommandLineArgs();

		Cursor.visible = false;

		string playerName = System.Environment.UserName;

		// When Steam did not initialize, the operating system user name stays as the player name.
		if (SteamManager.Initialized) {
			playerName = Steamworks.SteamFriends.GetPersonaName ();
		}

		Client.ServerSettings.Username = playerName;
		Client.ServerSettings.ServerName = playerName + "'s Hockey Server";

		// Args[1] is a server ID when it is a number; another argument (a flag) is none.
		long serverID;
		if (args.Length > 1 && long.TryParse (args [1], out serverID)) {
			Client.ServerSettings.SetCurrentServer (serverID, false);
			Client.ServerSettings.SetGameVisibility (Client.EGameVisibility.Friends);
			LoadingScreen.Instance.LoadScene ("Client", true);
		} else {
			LoadingScreen.Instance.LoadScene ("Frontend", true);
		}
	}

	private void Update () {
		
	}

}
