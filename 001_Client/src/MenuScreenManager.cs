using System.Collections.Generic;
using Client.Frontend;
using UnityEngine;

/// <summary>
/// A menu's screens, one shown at a time; the screens shown before it are the way back.
/// </summary>
public class MenuScreenManager : MonoBehaviour
{
    public static MenuScreenManager Instance { get; private set; }

    /// <summary>
    /// The screen the next menu opens on; used once, then the main menu again.
    /// </summary>
    public static int StartingScreenIndex = (int)EMenu.MainMenu;

    /// <summary>
    /// Children of this object, by index: EMenu.MainMenu is 0; in the front end the league screen
    /// is 7. They start hidden.
    /// </summary>
    public MenuScreen[] Screens;

    private readonly Stack<int> m_Back = new Stack<int>();
    private int m_Current = (int)EMenu.None;

    void Awake()
    {
        Instance = this;
        foreach (var screen in Screens)
            screen.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shown with no screen open (when loaded, or reopened after Transition(EMenu.None)).
    /// </summary>
    void OnEnable()
    {
        if (m_Current != (int)EMenu.None)
            return;
        int screen = StartingScreenIndex;
        StartingScreenIndex = (int)EMenu.MainMenu;
        Transition(screen);
    }

    public void Transition(EMenu menu)
    {
        Transition((int)menu);
    }

    /// <summary>
    /// Hides the open screen and shows the given one; the one hidden becomes the way back.
    /// EMenu.None hides the open screen and forgets the way back.
    /// </summary>
    public void Transition(int screen)
    {
        if (screen == m_Current)
            return;
        if (m_Current != (int)EMenu.None)
        {
            Screens[m_Current].OnTransitionOut();
            m_Back.Push(m_Current);
        }
        if (screen == (int)EMenu.None)
            m_Back.Clear();
        else
            Screens[screen].OnTransitionIn();
        m_Current = screen;
    }

    /// <summary>
    /// Back to the screen shown before the open one; with none (the menu opened on another screen,
    /// StartingScreenIndex), to the main menu.
    /// </summary>
    public void Back()
    {
        if (m_Back.Count == 0)
            m_Back.Push((int)EMenu.MainMenu);
        Screens[m_Current].OnTransitionOut();
        m_Current = m_Back.Pop();
        Screens[m_Current].OnTransitionIn();
    }
}
