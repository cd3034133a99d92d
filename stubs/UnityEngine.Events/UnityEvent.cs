// Stand-in for UnityEngine.Events: UnityAction and UnityEvent (listeners, Invoke).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public abstract class UnityEventBase
    {
        // A copy for Instantiate: listeners on objects inside the copied tree call the copies.
        internal abstract UnityEventBase CopyFor(Dictionary<Object, Object> map);
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            calls.Add(call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in calls.ToArray()) call();
        }

        internal override UnityEventBase CopyFor(Dictionary<Object, Object> map)
        {
            var copy = (UnityEvent)Activator.CreateInstance(GetType());
            // Runtime listeners carry over to the copy here; Unity does not serialize AddListener
            // calls, so an instantiated copy lacks them.
            foreach (UnityAction call in calls)
                copy.calls.Add(call.Target is Object o && map.TryGetValue(o, out Object target)
                    ? (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), target, call.Method)
                    : call);
            return copy;
        }
    }
}
