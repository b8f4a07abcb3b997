/*
 * Each frame it remembers the selected UI object and, when the selection turns null, selects the
 * remembered one again.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class GrabFocus : MonoBehaviour
{
    GameObject m_LastSelected;
    void Update()
    {
        if (EventSystem.current != null)
        {
            if (EventSystem.current.currentSelectedGameObject == null && m_LastSelected != null)
            {
                EventSystem.current.SetSelectedGameObject(m_LastSelected);
            }
            else
                m_LastSelected = EventSystem.current.currentSelectedGameObject;
        }
    }
}
