/*
 * Adapts a Rewired player to the IGamePad interface. The constructor looks up the Rewired player
 * for the given id. Both sticks read the "MoveX"/"MoveY" axis pair. Button queries translate
 * EGamePadButton values into Rewired action names through a static map. The D-pad and both
 * triggers always report zero. UpdateInput ignores its argument and only raises OnInputReceived
 * when something is subscribed.
 */
using System;
using HockeyModules.DataModel;
using UnityEngine;
using System.Collections.Generic;

namespace Client
{
    public class KeyboardGamePad : IGamePad
    {
        /// <summary>
        /// Shared by every instance. Buttons missing from this map make all three button queries
        /// return false instead of throwing on the dictionary lookup.
        /// </summary>
        static Dictionary<EGamePadButton, string> m_ActionMap = new Dictionary<EGamePadButton, string>
    {
        {EGamePadButton.A, "Pass"},
        {EGamePadButton.B, "Hit"},
        {EGamePadButton.X, "Shoot"},
        {EGamePadButton.LeftTrigger, "Turbo"},
        {EGamePadButton.Start, "Start"},
        {EGamePadButton.Select, "Back"},
        {EGamePadButton.DDown, "DDown"},
        {EGamePadButton.DUp, "DUp"},
        {EGamePadButton.DLeft, "DLeft"},
        {EGamePadButton.DRight, "DRight"},
    };

        int m_Index;

        Rewired.Player m_Player;

        UnityEngine.Vector3 m_MouseAnchor = UnityEngine.Vector3.zero;
        UnityEngine.Vector3 m_MouseDir = UnityEngine.Vector3.zero;

        UnityEngine.Vector3 m_LastVector = UnityEngine.Vector3.zero;
        
        public KeyboardGamePad(int id)
        {
            m_Index = id;
            m_Player = Rewired.ReInput.players.GetPlayer(id);
        }

        public int Index
        {
            get
            {
                return m_Index;
            }
        }

        public Vector GetLeftStick()
        {
            return m_Player.GetAxis2D("MoveX", "MoveY").FromUnityVector();
        }

        public Vector GetRightStick()
        {
            // Returns the same movement axes as the left stick, so anything reading the right
            // stick follows movement input.
            return GetLeftStick();
        }

        public Vector GetDPad()
        {            
            return Vector.Zero;
        }

        public float GetRTrigger()
        {
            return 0f;
        }

        public float GetLTrigger()
        {
            return 0f;
        }

        public bool IsButtonPressed(EGamePadButton button)
        {
            if(!m_ActionMap.ContainsKey(button))
            {
                return false;
            }

            // Rewired's GetButtonDown is true only on the frame the action goes down. IsButtonDown
            // uses GetButton, which stays true while the action is held. IsButtonReleased uses
            // GetButtonUp, which is true on the frame the action is let go.
            return m_Player.GetButtonDown(m_ActionMap[button]);
        }

        public bool IsButtonDown(EGamePadButton button)
        {
            if (!m_ActionMap.ContainsKey(button))
            {
                return false;
            }

            return m_Player.GetButton(m_ActionMap[button]);
        }

        public bool IsButtonReleased(EGamePadButton button)
        {
            if (!m_ActionMap.ContainsKey(button))
            {
                return false;
            }

            return m_Player.GetButtonUp(m_ActionMap[button]);
        }

        public event OnInputReceivedHandler OnInputReceived;

        public void UpdateInput(object input)
        {
            if(OnInputReceived != null)
            {
                OnInputReceived();
            }
        }
    }
}
