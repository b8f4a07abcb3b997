namespace Game.Gameplay.AI
{
    using Game.Physics;
    /// <summary>
    ///    Player returns to a home position.
    /// </summary>
    internal class ReturnHome : StateMachine.State
    {
        private readonly PlayerAI m_AI;
        private readonly HockeyPlayerPhysics m_Player;

        /// <summary>
        ///    Initialize this ReturnHome state object.
        /// </summary>
        /// <param name="ai">Reference to the PlayerAI that owns this ReturnHome state.</param>
        public ReturnHome(PlayerAI ai)
        {
            this.m_AI = ai;
            this.m_Player = ai.Player;
        }
        /// <summary>
        /// Chasing the puck wins over reaching home; otherwise the player switches to Wait within
        /// tolerance of home and keeps steering there until then.
        /// </summary>
        public override void Execute()
        {
            if (this.m_AI.Team.IsClosestToPuck(this.m_Player))
            {
                this.m_AI.ChangeState(PlayerAIStateMachine.ECommand.ChasePuck);
            }
            else if ((this.m_AI.HomePosition - this.m_Player.Position).Magnitude < AIConfig.Instance.WANDER_POINT_TOLERANCE)
            {
                this.m_AI.ChangeState(PlayerAIStateMachine.ECommand.Wait);
            }
            else
            {
                AIHelpers.SetArrivePoint(this.m_Player, this.m_AI.HomePosition);
            }
        }

        public override void OnEnter()
        {
        }

        public override void OnExit()
        {
        }
    }
}
