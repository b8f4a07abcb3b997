/*
 * Keeps a UI list of the cached players in step with the server. Each time the object is enabled
 * or a player leaves, every row is destroyed and one row is spawned per entry in
 * ClientApi.Cache.Players. Rows receive the Kick and Ban methods as callbacks, so pressing a row's
 * button sends that player's id to the server.
 */
using HockeyModules.ClientApi;
using System.Collections.Generic;
using UnityEngine;

public class AdminPlayerListController : MonoBehaviour
{

	[SerializeField]
	private Transform m_ListRoot;
	public AdminPlayerListElement adminPlayerListElement;

	private List<AdminPlayerListElement> m_List = new List<AdminPlayerListElement>();

	// Use this for initialization
	void Awake ()
	{
		// Subscribed in Awake and removed in OnDestroy, so the list also rebuilds while the object
		// is disabled.
		ClientApi.OnPlayerLeft += RefreshEventHandler;
	}
	
	void OnDestroy ()
	{
		ClientApi.OnPlayerLeft -= RefreshEventHandler;
	}

	void OnEnable()
	{
		Refresh();
	}

	void RefreshEventHandler(HockeyModules.ClientApi.CacheObjects.Player p)
	{
		Refresh();
	}

	void Refresh ()
	{
		ClearList();

        SpawnList();
	}
	
	void ClearList()
	{
		foreach (var listElement in m_List)
		{
			DestroyImmediate(listElement.gameObject);
		}
		m_List.Clear();
		m_List = new List<AdminPlayerListElement>();
	}

	void SpawnList()
	{

		foreach (var player in ClientApi.Cache.Players.Values)
		{
			m_List.Add(SpawnElement(player));
		}
	}

	AdminPlayerListElement SpawnElement(HockeyModules.ClientApi.CacheObjects.Player p)
	{
		var element = Instantiate(adminPlayerListElement, m_ListRoot);
		element.SetData(p.Name, p.Id, Kick, Ban);
		return element;
	}

	void Kick(int playerId)
	{
		Debug.Log("kicking"+playerId);
		ClientApi.Kick(playerId, () => { }, () => { });
	}

	void Ban(int playerId)
	{
		Debug.Log("banning"+playerId);
		ClientApi.Ban(playerId, () => { }, () => { });
	}

	public void ClearBans()
	{
		ClientApi.ClearBan(() => { }, () => { });
	}
}
