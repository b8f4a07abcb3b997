/*
 * Shows one line of text for each player join, team join and departure raised by ClientApi, and
 * blanks it once the duration has passed since the latest event. The handlers are subscribed in
 * Start and removed in OnDestroy.
 */
using HockeyModules.ClientApi;
using HockeyModules.ClientApi.CacheObjects;
using HockeyModules.DataModel;
using System;
using UnityEngine;
using UnityEngine.UI;

public class NotificationView : MonoBehaviour
{
    public Text Notification;

    /// <summary>
    /// Starting at MinValue makes Update clear the text on the first frame. Each Notify replaces
    /// the text and restarts the timer.
    /// </summary>
    private DateTime m_Start = DateTime.MinValue;
    public TimeSpan m_NotificationDuration = TimeSpan.FromSeconds(3);

    void Start()
    {
        ClientApi.OnPlayerJoined += NotifyPlayerJoined;
        ClientApi.OnPlayerJoinedGame += NotifyPlayerJoinedGame;
        ClientApi.OnPlayerLeft += NotifyPlayerLeft;
    }

    private void NotifyPlayerJoined(Player p)
    {
        Notify(p.Name + " has joined the game");
    }

    private void NotifyPlayerJoinedGame(Player p)
    {
        Notify(p.Name + " has joined " + ClientApi.Cache.Teams[(ETeam)p.Team].Name);
    }

    private void NotifyPlayerLeft(Player p)
    {
        Notify(p.Name + " has left the game");
    }

    private void Notify(string notification)
    {
        m_Start = DateTime.UtcNow;
        Notification.text = notification;
    }

    void Update()
    {
        if (m_Start + m_NotificationDuration < DateTime.UtcNow)
        {
            Notification.text = string.Empty;
        }
    }

    void OnDestroy()
    {
        ClientApi.OnPlayerJoined -= NotifyPlayerJoined;
        ClientApi.OnPlayerJoinedGame -= NotifyPlayerJoinedGame;
        ClientApi.OnPlayerLeft -= NotifyPlayerLeft;
    }
}
