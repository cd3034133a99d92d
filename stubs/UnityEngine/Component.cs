// Stand-in for UnityEngine.Component, Behaviour, MonoBehaviour and coroutines (run by Host.Frame).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        [NonSerialized] internal bool awoken, enableCalled, started;

        public GameObject gameObject
        {
            get { return go; }
        }

        public Transform transform
        {
            get { return go.transform; }
        }

        public override string name
        {
            get { return go.name; }
            set { go.name = value; }
        }

        public T GetComponent<T>()
        {
            return go.GetComponent<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return go.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return go.GetComponentsInChildren<T>(includeInactive);
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            var list = new List<Component>();
            go.Collect(type, includeInactive, list);
            return list.ToArray();
        }
    }

    public class Behaviour : Component
    {
        bool enabledField = true;

        public bool enabled
        {
            get { return enabledField; }
            set
            {
                if (value == enabledField) return;
                enabledField = value;
                Host.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return enabledField && go.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        // Runs to the first yield now, then on from Host.Frame; ends when the object is destroyed or deactivated.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = this, routine = routine };
            Host.coroutines.Add(co);
            co.Advance();
            return co;
        }

        public void StopCoroutine(Coroutine routine)
        {
            routine.done = true;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal double until;
        internal int waitFrame;
        internal bool done;

        // Called twice a frame: after Update (endOfFrame false) and at the end of the frame (true).
        internal void Step(bool endOfFrame)
        {
            if (done) return;
            if (owner.destroyed || !owner.gameObject.activeInHierarchy)
            {
                done = true;
                return;
            }
            // Only WaitForEndOfFrame and WaitForSeconds are told apart here; any other yielded
            // value, a nested Coroutine included, resumes on the next frame, where Unity waits for
            // a yielded coroutine to finish.
            if (wait is WaitForEndOfFrame)
            {
                if (!endOfFrame) return;
            }
            else if (endOfFrame || Host.frame <= waitFrame)
                return;
            else if (wait is WaitForSeconds && Host.now + 1e-4 < until)
                return;
            Advance();
        }

        internal void Advance()
        {
            try
            {
                done = !routine.MoveNext();
            }
            catch (Exception e)
            {
                Host.Log("Exception: " + e);
                done = true;
            }
            if (done) return;
            wait = routine.Current;
            waitFrame = Host.frame;
            if (wait is WaitForSeconds w) until = Host.now + w.seconds;
        }
    }
}
