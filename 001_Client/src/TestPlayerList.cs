using UnityEngine;
using HockeyModules.ClientApi;
using UnityEngine.UI;

/// <summary>
/// Lists names and teams while Tab is held.
/// </summary>
public class TestPlayerList : MonoBehaviour
{
	public Text List;

	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{
		List.enabled = Input.GetKey(KeyCode.Tab);
	    if (ClientApi.Cache != null && List.enabled)
	    {
	        // The text is rebuilt every frame while shown, so it follows joins and leaves.
	        List.text = string.Empty;
	        foreach (var p in ClientApi.Cache.Players)
	        {
	            List.text += p.Value.Name + " - " + p.Value.Team + "\n";
	        }
	    }
	}
}
