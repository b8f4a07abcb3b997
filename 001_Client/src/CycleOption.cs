/*
 * A left/right option selector. It holds a list of labels and shows the current one in a Text. It
 * raises onValueChanged with that label whenever CycleValue or a matching SetOption sets the
 * index. While its GameObject is the selected UI object, Update polls each Rewired player's
 * UIHorizontal axis and steps the index, limited by ScrollDelay milliseconds.
 */
using System;
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CycleOption : MonoBehaviour
{
    public List<string> Options;

    [System.Serializable]
    public class OnValueChangedEvent : UnityEngine.Events.UnityEvent<string> { }

    public OnValueChangedEvent onValueChanged;

    public Text CurrentOption;
    public double ScrollDelay;

    private int m_CurrentIndex;
    private DateTime m_LastCycle = DateTime.MinValue;

    public TimeSpan m_ScrollDelay = TimeSpan.FromMilliseconds(100);

    public void Start()
    {
        CurrentOption.text = Options[m_CurrentIndex];
    }

    void Update()
    {
        if (EventSystem.current.currentSelectedGameObject == gameObject)
        {
            // ScrollDelay is reread every frame, so changes take effect at once; both directions
            // share m_LastCycle.
            m_ScrollDelay = TimeSpan.FromMilliseconds(ScrollDelay);
            foreach (var player in ReInput.players.AllPlayers)
            {
                if (player.GetAxis("UIHorizontal") > 0.9 && m_LastCycle + m_ScrollDelay < DateTime.UtcNow)
                {
                    m_LastCycle = DateTime.UtcNow;
                    CycleValue(-1);
                }

                if (player.GetAxis("UIHorizontal") < -0.9 && m_LastCycle + m_ScrollDelay < DateTime.UtcNow)
                {
                    m_LastCycle = DateTime.UtcNow;
                    CycleValue(1);
                }
            }
        }
    }

    public void CycleValue(int dir)
    {
        // Wraps at both ends: with three options, index 2 plus 1 becomes 0 and index 0 minus 1
        // becomes 2.
        m_CurrentIndex += dir;
        if (m_CurrentIndex >= Options.Count)
            m_CurrentIndex = 0;

        if (m_CurrentIndex < 0)
            m_CurrentIndex = Options.Count - 1;

        
        CurrentOption.text = Options[m_CurrentIndex];
        onValueChanged.Invoke(Options[m_CurrentIndex]);
    }

    public void SetOption(string option)
    {
        var index = Options.IndexOf(option);
        // An unknown label is ignored: index and text stay and no event fires.
        if(index > -1)
        {
            m_CurrentIndex = index;
            CurrentOption.text = Options[m_CurrentIndex];
            onValueChanged.Invoke(Options[m_CurrentIndex]);
        }
    }
}
