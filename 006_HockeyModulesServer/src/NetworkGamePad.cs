/*
 * Keeps the two most recent input snapshots received over the network for one remote player and
 * answers controller queries from them. UpdateInput moves the latest snapshot into the previous
 * slot, stores the new one and then raises OnInputReceived. Sticks, triggers and held buttons read
 * only the latest snapshot, while the press and release checks compare the two. Edge state
 * therefore changes once per received snapshot, not per query or per frame.
 */
using HockeyModules.DataModel;
using HockeyModules.Networking.Dtos;
using System;

namespace HockeyModules.Server
{
    public class NetworkGamePad : IGamePad
    {
        public event OnInputReceivedHandler OnInputReceived;

        public int Index => -1;

        /// <summary>
        /// The previous snapshot, which only the press and release checks read.
        /// </summary>
        private InputDto m_BeforeLastInput = default(InputDto);
        private InputDto m_LastInput = default(InputDto);

        public void UpdateInput(InputDto dto)
        {
            // The old latest must be shifted before it is overwritten; swapping these two lines
            // would make both fields equal, and no press or release would ever be reported.
            m_BeforeLastInput = m_LastInput;
            m_LastInput = dto;

            // Raised after both fields are set, so handlers already see the new snapshot.
            OnInputReceived?.Invoke();
        }

        public Vector GetDPad() => new Vector(0, 0, 0);
        public Vector GetLeftStick() => new Vector(m_LastInput.LeftStickX, m_LastInput.LeftStickY, 0);
        /// <summary>
        /// The trigger arrives as a bool, so this axis is only ever 0 or 1.
        /// </summary>
        public float GetLTrigger() => m_LastInput.LTrigger ? 1 : 0;
        public Vector GetRightStick() => new Vector(m_LastInput.RightStickX, m_LastInput.RightStickY, 0);
        public float GetRTrigger() => m_LastInput.RTrigger ? 1 : 0;
        /// <summary>
        /// Any button without a case returns false; LeftTrigger reads the same bool as GetLTrigger.
        /// </summary>
        public bool IsButtonDown(EGamePadButton button)
        {
            bool down = false;
            switch (button)
            {
                case EGamePadButton.A:
                    down = m_LastInput.A;
                    break;
                case EGamePadButton.B:
                    down = m_LastInput.B;
                    break;
                case EGamePadButton.X:
                    down = m_LastInput.X;
                    break;
                case EGamePadButton.Y:
                    down = m_LastInput.Y;
                    break;
                case EGamePadButton.Start:
                    down = m_LastInput.Start;
                    break;
                case EGamePadButton.Select:
                    down = m_LastInput.Select;
                    break;
                case EGamePadButton.LeftTrigger:
                    down = m_LastInput.LTrigger;
                    break;
            }

            return down;
        }

        /// <summary>
        /// True only when the button is down in the latest snapshot and up in the one before.
        /// Example: A false then true gives true; if the next snapshot also has A true, the
        /// previous slot now holds true and the result drops to false. Until another snapshot
        /// arrives, repeated queries keep returning true.
        /// </summary>
        public bool IsButtonPressed(EGamePadButton button)
        {
            bool pressed = false;

            switch (button)
            {
                case EGamePadButton.A:
                    pressed = m_LastInput.A && !m_BeforeLastInput.A;
                    break;
                case EGamePadButton.B:
                    pressed = m_LastInput.B && !m_BeforeLastInput.B;
                    break;
                case EGamePadButton.X:
                    pressed = m_LastInput.X && !m_BeforeLastInput.X;
                    break;
                case EGamePadButton.Y:
                    pressed = m_LastInput.Y && !m_BeforeLastInput.Y;
                    break;
                case EGamePadButton.Start:
                    pressed = m_LastInput.Start && !m_BeforeLastInput.Start;
                    break;
                case EGamePadButton.Select:
                    pressed = m_LastInput.Select && !m_BeforeLastInput.Select;
                    break;
            }

            return pressed;
        }

        /// <summary>
        /// Mirror of IsButtonPressed: true when the button was down in the previous snapshot and is
        /// up in the latest one.
        /// </summary>
        public bool IsButtonReleased(EGamePadButton button)
        {
            bool released = false;

            switch (button)
            {
                case EGamePadButton.A:
                    released = !m_LastInput.A && m_BeforeLastInput.A;
                    break;
                case EGamePadButton.B:
                    released = !m_LastInput.B && m_BeforeLastInput.B;
                    break;
                case EGamePadButton.X:
                    released = !m_LastInput.X && m_BeforeLastInput.X;
                    break;
                case EGamePadButton.Y:
                    released = !m_LastInput.Y && m_BeforeLastInput.Y;
                    break;
                case EGamePadButton.Start:
                    released = !m_LastInput.Start && m_BeforeLastInput.Start;
                    break;
                case EGamePadButton.Select:
                    released = !m_LastInput.Select && m_BeforeLastInput.Select;
                    break;
            }

            return released;
        }
    }
}
