/*
 * Shows one player's name in an admin list; Kick and Ban pass the player id stored by SetData to
 * the matching callback, so SetData must run before either is pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdminPlayerListElement : MonoBehaviour
{
    public Text PlayerName;
    private int PlayerId;
    private System.Action<int> m_OnPressedKick;
    private System.Action<int> m_OnPressedBan;

    public void SetData(string playerName, int playerId, System.Action<int> onPressedKick, System.Action<int> onPressedBan)
    {
        PlayerName.text = playerName;
        PlayerId = playerId;
        m_OnPressedKick = onPressedKick;
        m_OnPressedBan = onPressedBan;
    }

    public void Kick()
    {
        m_OnPressedKick(PlayerId);
    }

    public void Ban()
    {
        m_OnPressedBan(PlayerId);
    }
}
