// Part of the Unity engine stand-in (stubs/UnityEngine): MonoBehaviour, the base of the scripts. The
// engine calls the script's own methods by name (Awake, OnEnable, Start, Update, LateUpdate, OnDisable,
// OnDestroy, any visibility), as Unity does; see Lifecycle and PlayerLoop.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_Started;
        // OnEnable has been delivered and OnDisable not yet: the script is enabled and its object active.
        internal bool m_Live;
        internal Lifecycle.Hooks m_Hooks;

        // Starts the routine now (it runs to its first yield) and then steps it once a frame.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Coroutines.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return Coroutines.StartByName(this, methodName, null, false);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            return Coroutines.StartByName(this, methodName, value, true);
        }

        public void StopCoroutine(Coroutine routine) { Coroutines.Stop(this, routine); }
        // Stops the coroutines of this script started by that method name.
        public void StopCoroutine(string methodName) { Coroutines.Stop(this, methodName); }
        public void StopAllCoroutines() { Coroutines.StopAll(this); }
    }
}
