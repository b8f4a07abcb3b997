/*
 * Builds the transition table that maps a current state and a command to the next state, then
 * starts in warmup.
 */
namespace Game
{
	class GameStateMachine : StateMachine
	{
		public enum ECommand
		{
			Warmup,
			Faceoff,
			Play,
			Goal,
			EndPeriod,
			EndGame
		}

		public GameStateMachine(WarmupState warmup, FaceoffState faceoff, PlayState play, GoalState goal, EndPeriodState endPeriod, EndGameState endGame)
		{
			// Warmup leaves only on EndPeriod, so the first faceoff is reached through endPeriod's
			// Faceoff entry; faceoff leads only to play.
			m_Transitions = new System.Collections.Generic.Dictionary<Transition, State>
			{
				{ new Transition(warmup, ECommand.EndPeriod), endPeriod },
				{ new Transition(faceoff, ECommand.Play), play },
				{ new Transition(play, ECommand.Faceoff), faceoff },
				{ new Transition(play, ECommand.Goal), goal },
				{ new Transition(play, ECommand.EndPeriod), endPeriod },
				{ new Transition(endPeriod, ECommand.EndGame), endGame },
				{ new Transition(endPeriod, ECommand.Faceoff), faceoff },
				{ new Transition(goal, ECommand.Faceoff), faceoff },
				{ new Transition(goal, ECommand.EndGame), endGame },
				{ new Transition(endGame, ECommand.Warmup), warmup}
			};

			Init(warmup);
		}
	}
}
