/*
 * Adds chat lines as copies of a text prefab under the chat root, and opens or closes the chat
 * window and input field. The field is cleared on both open and close, so GetChatInput must be
 * read before closing.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatView : MonoBehaviour
{
    [SerializeField]
    private Transform m_ChatRoot;

    [SerializeField]
    public InputField m_ChatInput;

    [SerializeField]
    public GameObject m_ChatWindow;

    public Text ChatMessagePrefab;

    public void SpawnChatMessage(string message)
    {
        Text chatMessage = Instantiate(ChatMessagePrefab, m_ChatRoot, false);
        chatMessage.text = message;
    }

    public void ToggleChatInput(bool on)
    {
        m_ChatWindow.SetActive(on);
        m_ChatInput.gameObject.SetActive(on);
        m_ChatInput.text = string.Empty;
    }

    public string GetChatInput()
    {
        return m_ChatInput.text;
    }
}
