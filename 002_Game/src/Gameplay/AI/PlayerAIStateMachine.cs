/*
 * Maps each pair of current state and command to the next state in one table. Init starts the
 * machine in ReturnHome only after the table exists.
 */
using System.Collections.Generic;

namespace Game.Gameplay.AI
{
    internal class PlayerAIStateMachine : StateMachine
    {
        public enum ECommand
        {
            ReturnHome,
            ChasePuck,
            Wait,
            CarryPuck,
            ReceivePass,
            OneTimer,
            Shoot
        }

        public PlayerAIStateMachine ( ReturnHome returnHome, Wait wait, ChasePuck chasePuck, CarryPuck carryPuck, ReceivePass receivePass, OneTimer oneTimer, Shoot shoot )
        {
            // Every state except ReturnHome can be sent home. ChasePuck is reachable from Wait,
            // ReturnHome and ReceivePass. CarryPuck is reachable only from ChasePuck, Shoot only
            // from CarryPuck, OneTimer only from ReceivePass, and Wait only from ReturnHome.
            m_Transitions = new Dictionary<Transition, State>()
            {
                //Wait
                {new Transition(wait, ECommand.ReturnHome), returnHome},
                {new Transition(wait, ECommand.ChasePuck), chasePuck},
                {new Transition(wait, ECommand.ReceivePass), receivePass},
                //ReturnHome
                {new Transition(returnHome, ECommand.Wait), wait},
                {new Transition(returnHome, ECommand.ChasePuck), chasePuck},
                {new Transition(returnHome, ECommand.ReceivePass), receivePass},
                //ChasePuck
                {new Transition(chasePuck, ECommand.ReturnHome), returnHome},
                {new Transition(chasePuck, ECommand.CarryPuck), carryPuck},
                //CarryPuck
                {new Transition(carryPuck, ECommand.ReturnHome), returnHome},
                {new Transition(carryPuck, ECommand.Shoot), shoot},
                //ReceivePass
                {new Transition(receivePass, ECommand.ReturnHome), returnHome},
                {new Transition(receivePass, ECommand.ChasePuck), chasePuck},
                {new Transition(receivePass, ECommand.OneTimer), oneTimer},
                //OneTimer
                {new Transition(oneTimer, ECommand.ReturnHome), returnHome},
                //Shoot
                {new Transition(shoot, ECommand.ReturnHome), returnHome}
            };

            Init(returnHome);
        }
    }
}
