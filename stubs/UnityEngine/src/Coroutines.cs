// Stand-in for the Unity engine: what a coroutine may wait on. null waits one frame,
// WaitForSeconds game time, WaitUntil a condition, a Coroutine its end; a nested IEnumerator runs
// to its end first (PlayerLoop.Advance).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class YieldInstruction
    {
        internal virtual bool KeepWaiting(float since) { return false; }
    }

    public sealed partial class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        private object m_Waiting;
        private float m_Since;
        private int m_Frame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Stack.Push(routine);
        }

        internal override bool KeepWaiting(float since) { return !m_Done; }

        internal void Wait(object instruction)
        {
            m_Waiting = instruction;
            m_Since = Time.time;
            m_Frame = Time.frameCount;
        }

        internal bool KeepWaiting()
        {
            var instruction = m_Waiting as YieldInstruction;
            return instruction == null ? Time.frameCount == m_Frame : instruction.KeepWaiting(m_Since);
        }
    }

    public sealed partial class WaitForSeconds : YieldInstruction
    {
        private readonly float m_Seconds;

        public WaitForSeconds(float seconds) { m_Seconds = seconds; }

        internal override bool KeepWaiting(float since) { return Time.time - since < m_Seconds; }
    }

    /// <summary>
    /// Yielded as an IEnumerator: it waits a frame for each MoveNext that is still waiting.
    /// </summary>
    public abstract partial class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current { get { return null; } }

        public bool MoveNext() { return keepWaiting; }

        public void Reset() { }
    }

    public sealed partial class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;

        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }

        public override bool keepWaiting { get { return !m_Predicate(); } }
    }
}
