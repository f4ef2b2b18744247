// Stand-in for the Unity engine (UnityEngine): Animator parameters (stored, not animated) and controllers.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        public AnimatorOverrideController()
        {
        }

        public AnimatorOverrideController(RuntimeAnimatorController controller)
        {
            runtimeAnimatorController = controller;
        }

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
    }

    public class Animator : Behaviour
    {
        private HashSet<string> m_Triggers = new HashSet<string>();
        private Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
        private Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        private Dictionary<string, int> m_Ints = new Dictionary<string, int>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public float speed { get; set; } = 1f;

        // Stand-in only: the name given to the last SetTrigger call.
        public string LastTrigger { get; private set; }

        public void SetTrigger(string name)
        {
            m_Triggers.Add(name);
            LastTrigger = name;
        }

        public void ResetTrigger(string name)
        {
            m_Triggers.Remove(name);
        }

        public void SetBool(string name, bool value)
        {
            m_Bools[name] = value;
        }

        public bool GetBool(string name)
        {
            return m_Bools.TryGetValue(name, out bool v) && v;
        }

        public void SetFloat(string name, float value)
        {
            m_Floats[name] = value;
        }

        public float GetFloat(string name)
        {
            return m_Floats.TryGetValue(name, out float v) ? v : 0f;
        }

        public void SetInteger(string name, int value)
        {
            m_Ints[name] = value;
        }

        public int GetInteger(string name)
        {
            return m_Ints.TryGetValue(name, out int v) ? v : 0;
        }

        internal override void OnCloned()
        {
            m_Triggers = new HashSet<string>(m_Triggers);
            m_Bools = new Dictionary<string, bool>(m_Bools);
            m_Floats = new Dictionary<string, float>(m_Floats);
            m_Ints = new Dictionary<string, int>(m_Ints);
        }
    }
}
