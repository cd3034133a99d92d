// Stand-in for UnityEngine.Animator: stored parameters plus a small state table (name -> seconds, behaviours) filled by the scene.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        class State
        {
            public string name;
            public float seconds;
            public StateMachineBehaviour[] behaviours;
        }

        Dictionary<string, State> states = new Dictionary<string, State>();
        [NonSerialized] Dictionary<string, object> parameters = new Dictionary<string, object>();
        [NonSerialized] State current;
        [NonSerialized] float elapsed;

        public float speed { get; set; } = 1f;

        // Stand-in only: the state that SetTrigger(name) enters; it is left after `seconds`.
        public void AddState(string name, float seconds, params StateMachineBehaviour[] behaviours)
        {
            states = new Dictionary<string, State>(states);
            states[name] = new State { name = name, seconds = seconds, behaviours = behaviours };
        }

        // Stand-in only: the name of the state being played, or null.
        public string CurrentState
        {
            get { return current?.name; }
        }

        public void SetTrigger(string name)
        {
            // The trigger stays set, since nothing consumes it, and the state of that name is
            // entered at once; the real Animator uses a trigger through a transition on its next
            // update and then resets it.
            parameters[name] = true;
            if (states.TryGetValue(name, out State s)) Enter(s);
        }

        public void SetBool(string name, bool value)
        {
            parameters[name] = value;
        }

        public bool GetBool(string name)
        {
            return parameters.TryGetValue(name, out object v) && v is bool b && b;
        }

        public void SetInteger(string name, int value)
        {
            parameters[name] = value;
        }

        public void SetFloat(string name, float value)
        {
            parameters[name] = value;
        }

        public float GetFloat(string name)
        {
            return parameters.TryGetValue(name, out object v) && v is float f ? f : 0f;
        }

        // Restarts the current state at that normalised time (no enter message again).
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            // The hash and layer are ignored in this stub; the real Play jumps to the state with
            // that hash on that layer.
            if (current != null) elapsed = normalizedTime * current.seconds;
        }

        void Enter(State s)
        {
            if (current != null) Exit();
            current = s;
            elapsed = 0f;
            foreach (StateMachineBehaviour b in s.behaviours) Safe(() => b.OnStateEnter(this, Info(s), 0));
        }

        void Exit()
        {
            State s = current;
            current = null;
            foreach (StateMachineBehaviour b in s.behaviours) Safe(() => b.OnStateExit(this, Info(s), 0));
        }

        // As in the engine, an exception in a state behaviour is logged and the rest goes on.
        static void Safe(Action call)
        {
            try
            {
                call();
            }
            catch (Exception e)
            {
                Host.Log("Exception in a state behaviour: " + e);
            }
        }

        static AnimatorStateInfo Info(State s)
        {
            // tagHash here is the state name's string.GetHashCode, not Animator.StringToHash of a
            // tag as in Unity.
            return new AnimatorStateInfo(s.name.GetHashCode());
        }

        internal void Tick(float dt)
        {
            State s = current;
            if (s == null) return;
            foreach (StateMachineBehaviour b in s.behaviours) Safe(() => b.OnStateUpdate(this, Info(s), 0));
            elapsed += dt * speed;
            if (current == s && elapsed >= s.seconds) Exit();
        }
    }

    public struct AnimatorStateInfo
    {
        public AnimatorStateInfo(int tagHash)
        {
            this.tagHash = tagHash;
        }

        public int tagHash { get; }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }
}
