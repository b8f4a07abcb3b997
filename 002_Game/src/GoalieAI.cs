/*
 * Caches the sibling GoaliePhysics component and the scene's PuckPhysics when the object starts,
 * and logs an error when the scene has no puck.
 */
using Game.Physics;
using UnityEngine;

namespace Game
{
    public class GoalieAI : MonoBehaviour
    {
        private PuckPhysics m_Puck;
        private GoaliePhysics m_Physics;
        private void Start()
        {
            m_Physics = GetComponent<GoaliePhysics>();
            m_Puck = FindObjectOfType<PuckPhysics>();
            if(m_Puck == null)
            {
                UnityEngine.Debug.LogError("Could not find Puck");
            }
        }

        void FixedUpdate()
        {

        }
    }
}
