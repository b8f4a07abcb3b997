/*
 * Holds a stamina pool as a float. Recharge raises it by a fixed step per call up to the maximum,
 * and LoseStamina lowers it to no less than 0.
 */
namespace Game.Physics
{
    public class Stamina
    {
        private readonly int m_MaxStamina;
        private readonly float m_RechargeRate;

        private float m_Stamina;
        /// <summary>
        /// Truncates toward zero: 9.7 reads as 9, so a pool just under 1 already reads 0.
        /// </summary>
        public int Value { get { return (int)m_Stamina; } }

        public Stamina(int max, float rechargeRate)
        {
            m_Stamina = max;
            m_MaxStamina = max;
            m_RechargeRate = rechargeRate;
        }

        public void Reset()
        {
            m_Stamina = m_MaxStamina;
        }

        public void Recharge()
        {
            m_Stamina += m_RechargeRate;
            if (m_Stamina >= m_MaxStamina)
            {
                m_Stamina = m_MaxStamina;
            }
        }

        public void LoseStamina(float value)
        {
            m_Stamina -= value;
            if (m_Stamina < 0)
                m_Stamina = 0;
        }
    }
}
