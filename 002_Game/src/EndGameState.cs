/*
 * Game-over state: entering it queues the match-stop sound. GameController's tick moves the game
 * back to warmup after its timer runs out.
 */
using HockeyModules;

namespace Game
{
    public class EndGameState : StateMachine.State
    {
        public EndGameState()
        {

        }


        public override void Execute()
        {
            
        }

        public override void OnEnter()
        {
            SoundEvents.Instance.AddEvent(HockeyModules.DataModel.ESoundEvent.matchStop);
            Logger.Trace("EndGame enter");
        }

        public override void OnExit()
        {
            Logger.Trace("EndGame exit");
        }
    }
}
