// Stand-in for the Unity engine (UnityEngine): coroutines and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        private readonly IEnumerator m_Routine;
        internal bool m_Done;
        private int m_YieldFrame;
        private float m_ResumeTime = float.NegativeInfinity;
        private Coroutine m_WaitingFor;
        private readonly List<Coroutine> m_Waiters = new List<Coroutine>();

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Routine = routine;
        }

        // True when the current wait is over (checked once per frame in the coroutine phase).
        internal bool IsReady()
        {
            if (m_Done || m_WaitingFor != null || Time.frameCount <= m_YieldFrame)
            {
                return false;
            }
            return Time.time + 1e-4f >= m_ResumeTime;
        }

        internal void Advance()
        {
            if (m_Done)
            {
                return;
            }
            if (m_Owner.m_Destroyed || m_Owner.m_GameObject.m_Destroyed)
            {
                Stop();
                return;
            }
            bool more;
            try
            {
                more = m_Routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (m_Done)
            {
                return;
            }
            if (!more)
            {
                Finish();
                return;
            }
            Wait(m_Routine.Current);
        }

        private void Wait(object instruction)
        {
            m_YieldFrame = Time.frameCount;
            m_ResumeTime = float.NegativeInfinity;
            m_WaitingFor = null;
            // Any other yielded value, null included, just waits for a later frame here; in Unity,
            // yield instructions such as WaitForFixedUpdate or an AsyncOperation wait for their
            // own event instead.
            switch (instruction)
            {
                case WaitForSeconds w:
                    m_ResumeTime = Time.time + w.m_Seconds;
                    break;
                case Coroutine other:
                    WaitFor(other);
                    break;
                case IEnumerator nested:
                    WaitFor(m_Owner.StartCoroutine(nested));
                    break;
            }
        }

        private void WaitFor(Coroutine other)
        {
            if (other != null && !other.m_Done)
            {
                m_WaitingFor = other;
                other.m_Waiters.Add(this);
            }
        }

        private void Finish()
        {
            m_Done = true;
            foreach (Coroutine waiter in m_Waiters.ToArray())
            {
                if (ReferenceEquals(waiter.m_WaitingFor, this))
                {
                    waiter.m_WaitingFor = null;
                    waiter.Advance();
                }
            }
            m_Waiters.Clear();
        }

        internal void Stop()
        {
            m_Done = true;
            m_Waiters.Clear();
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }
}
