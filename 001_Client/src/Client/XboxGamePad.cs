/*
 * Wraps the Rewired player for one controller slot and answers game-pad queries from it. Each
 * button query maps an EGamePadButton through a shared static table to a Rewired action name, then
 * asks the player for that action. A button missing from the table returns false instead of
 * throwing. UpdateInput does not read its argument and only raises OnInputReceived.
 */
using System;
using System.Collections.Generic;
using HockeyModules.DataModel;

namespace Client
{
    public class XboxGamePad : IGamePad
    {
        private Rewired.Player m_Player;
        private int m_Index = -1;
        private float m_DeadZone = 0.3f;

        /// <summary>
        /// Shared by every instance. A button absent here, for example a face button with no entry,
        /// makes IsButtonPressed, IsButtonDown and IsButtonReleased all return false.
        /// </summary>
        private static Dictionary<EGamePadButton, string> m_ActionMap = new Dictionary<EGamePadButton, string>(){
            {EGamePadButton.A, "Pass" },
            {EGamePadButton.B, "Hit" },
            {EGamePadButton.X, "Shoot" },
            {EGamePadButton.LeftTrigger, "Turbo" },
            {EGamePadButton.Start, "Start" },
            {EGamePadButton.Select, "Back" },
            {EGamePadButton.DDown, "DDown" },
            {EGamePadButton.DUp, "DUp" },
            {EGamePadButton.DLeft, "DLeft" },
            {EGamePadButton.DRight, "DRight" },
        };

        public XboxGamePad(int index)
        {
            m_Index = index;
            // The player is fetched once, from the same index that Index later reports, so both
            // refer to one Rewired slot.
            m_Player = Rewired.ReInput.players.GetPlayer(index);
        }

        public int Index
        {
            get { return m_Index; }
        }

        public event OnInputReceivedHandler OnInputReceived;

        public Vector GetLeftStick()
        {
            return m_Player.GetAxis2D("MoveX", "MoveY").FromUnityVector();
        }

        public Vector GetRightStick()
        {
            return m_Player.GetAxis2D("MoveX", "MoveY").FromUnityVector();
        }

        public bool IsButtonPressed(EGamePadButton button)
        {
            if (!m_ActionMap.ContainsKey(button))
                return false;

            // GetButtonDown is true only on the frame the action goes down, GetButton while it is
            // held, and GetButtonUp on the frame it is released.
            return m_Player.GetButtonDown(m_ActionMap[button]);
        }

        public bool IsButtonDown(EGamePadButton button)
        {
            if (!m_ActionMap.ContainsKey(button))
                return false;

            return m_Player.GetButton(m_ActionMap[button]);
        }

        public bool IsButtonReleased(EGamePadButton button)
        {
            if (!m_ActionMap.ContainsKey(button))
                return false;

            return m_Player.GetButtonUp(m_ActionMap[button]);
        }

        public void UpdateInput(object input)
        {
            // The null check lets this run with no subscribers without a NullReferenceException.
            if (OnInputReceived != null) {
                OnInputReceived();
            }
        }
    }
}
