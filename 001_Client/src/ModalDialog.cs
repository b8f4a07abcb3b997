using System;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A title, a text and up to two buttons. Submit presses the first button and cancel the second,
/// also when that one is hidden for having no text.
/// </summary>
public class ModalDialog : MonoBehaviour
{
    public class ButtonConfig
    {
        public string Text;
        public Action OnPress;

        /// <summary>
        /// A "Cancel" button that only hides the dialog.
        /// </summary>
        public static ButtonConfig Cancel
        {
            get { return new ButtonConfig { Text = "Cancel", OnPress = () => PopupManager.Instance.Hide() }; }
        }
    }

    public Text Title;
    public Text Message;
    /// <summary>
    /// The two buttons' labels; a button without text is hidden.
    /// </summary>
    public Text[] ButtonLabels;

    private ButtonConfig[] m_Buttons = new ButtonConfig[2];

    public void Show(string title, string text, ButtonConfig button1, ButtonConfig button2)
    {
        Title.text = title;
        Message.text = text;
        m_Buttons = new[] { button1, button2 };
        for (int i = 0; i < ButtonLabels.Length; i++)
        {
            ButtonLabels[i].text = m_Buttons[i] == null ? string.Empty : m_Buttons[i].Text;
            ButtonLabels[i].gameObject.SetActive(!string.IsNullOrEmpty(ButtonLabels[i].text));
        }
        gameObject.SetActive(true);
    }

    /// <summary>
    /// The button's UI calls this (0 first, 1 second).
    /// </summary>
    public void Press(int button)
    {
        if (m_Buttons[button] != null)
            m_Buttons[button].OnPress();
    }

    void Update()
    {
        foreach (var player in ReInput.players.AllPlayers)
        {
            if (player.GetButtonDown("UISubmit"))
            {
                Press(0);
                return;
            }
            if (player.GetButtonDown("UICancel"))
            {
                Press(1);
                return;
            }
        }
    }
}
