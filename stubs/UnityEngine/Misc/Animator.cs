// Stand-in for the Unity engine (UnityEngine): Animator parameters (stored, not animated) and controllers.
namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        public AnimatorOverrideController(RuntimeAnimatorController controller)
        {
            runtimeAnimatorController = controller;
        }

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        // Stand-in only: the name given to the last SetTrigger call.
        public string LastTrigger { get; private set; }

        public void SetTrigger(string name)
        {
            LastTrigger = name;
        }
    }
}
