/*
 * Runs one current State at a time. Init enters the first state, Execute forwards to it, and
 * ChangeState looks up the pair of current state and command in m_Transitions. On a hit it exits
 * the old state and enters the new one. An unknown pair only logs a warning and leaves the state
 * unchanged. m_Transitions is not assigned in this class, so it has to be filled before
 * ChangeState is used.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public class StateMachine
    {
        protected Dictionary<Transition, State> m_Transitions;
        public State CurrentState { get; private set; }

        public void Init(State initialState)
        {
            CurrentState = initialState;
            CurrentState.OnEnter();
        }

        public void Execute()
        {
            CurrentState.Execute();
        }

        public void ChangeState(Enum command)
        {
            var transition = new Transition(CurrentState, command);
            State nextState;
            if (!m_Transitions.TryGetValue(transition, out nextState))
            {
                Debug.LogWarning("Invalid command for " + CurrentState + ": " + command);
                return;
            }
            CurrentState.OnExit();
            CurrentState = nextState;
            CurrentState.OnEnter();
        }

        public class State
        {
            public virtual void OnEnter() { }
            public virtual void Execute() { }
            public virtual void OnExit() { }
        }

        public class Transition
        {
            private readonly State m_CurrentState;
            private readonly Enum m_Command;

            public Transition(State from, Enum command)
            {
                m_CurrentState = from;
                m_Command = command;
            }

            public override int GetHashCode()
            {
                // Both parts go into the hash, so the same state with different commands lands in
                // different entries.
                return 17 + 31 * m_CurrentState.GetHashCode() + 31 * m_Command.GetHashCode();
            }

            public override bool Equals(object obj)
            {
                Transition other = obj as Transition;
                // States are matched by reference and commands by value, so a boxed enum with the
                // same value finds the entry.
                return other != null && m_CurrentState == other.m_CurrentState && m_Command.Equals(other.m_Command);
            }
        }
    }
}
