/*
 * Shows the puck only while it is loose, and fires "shoot" when it turns loose at a speed above
 * 30.
 */
using UnityEngine;
using HockeyModules.DataModel;
using HockeyModules.ClientApi.CacheObjects;

public class PuckView : MonoBehaviour {
    public Animator m_Animator;

    /// <summary>
    /// Starts true, so the first update never triggers a shot.
    /// </summary>
    bool m_LastLoose = true;

    void Awake() {
    }

    public void SetViewData(PuckViewModel puck) {        
        gameObject.SetActive(puck.Loose);

        if (puck.Loose && !m_LastLoose && puck.Velocity.Magnitude > 30.0)
        {
            m_Animator.SetTrigger("shoot");
        }

        m_LastLoose = puck.Loose;      
    }
}
