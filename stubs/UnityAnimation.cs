/*
 * Stand-in for the Unity engine's Animator (UnityEngine.Animator, StateMachineBehaviour),
 * table-driven: the host lists each animator's states (name, tag, length, at most one animation
 * event, whether it switches its object off at its end) and its entry state with the behaviours
 * on it. Parameters are only stored.
 */
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimatorState
    {
        public string name, tag, eventName;
        public float length, eventTime;
        /// <summary>The clip switches its object off when it ends.</summary>
        public bool deactivates;
    }

    public struct AnimatorStateInfo
    {
        internal string tag;
        public bool IsTag(string t) { return tag == t; }
    }

    public class StateMachineBehaviour : Object
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        public List<AnimatorState> states = new List<AnimatorState>();
        public string entry;
        public List<StateMachineBehaviour> entryBehaviours = new List<StateMachineBehaviour>();
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        AnimatorState current;
        float stateTime;
        bool eventSent;

        public void SetFloat(string name, float value) { parameters[name] = value; }
        public void SetFloat(string name, float value, float dampTime, float deltaTime) { parameters[name] = value; }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public void SetTrigger(string name) { parameters[name] = true; }
        public int GetInteger(string name) { return parameters.TryGetValue(name, out object v) ? (int)v : 0; }

        public void Play(string state, int layer = 0, float normalizedTime = 0) { Enter(state); }
        public void CrossFade(string state, float duration) { Enter(state); }
        public void CrossFadeInFixedTime(string state, float duration) { Enter(state); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
        {
            return new AnimatorStateInfo { tag = Current.tag };
        }

        AnimatorState Current
        {
            get { return current ?? (current = Find(entry)); }
        }

        AnimatorState Find(string state)
        {
            return states.Find(s => s.name == state) ?? new AnimatorState { name = state };
        }

        void Enter(string state)
        {
            current = Find(state);
            stateTime = 0;
            eventSent = false;
            if (state == entry)
                foreach (StateMachineBehaviour b in entryBehaviours)
                    b.OnStateEnter(this, GetCurrentAnimatorStateInfo(0), 0);
        }

        /// <summary>One frame of the current state: its event when due, and back to the entry state when it ends.</summary>
        internal void Advance()
        {
            AnimatorState s = Current;
            stateTime += Time.deltaTime;
            if (s.eventName != null && !eventSent && stateTime >= s.eventTime)
            {
                eventSent = true;
                Engine.SendMessage(gameObject, s.eventName);
            }
            if (s.length > 0 && stateTime >= s.length && current == s && s.deactivates)
            {
                current = null;
                stateTime = 0;
                gameObject.SetActive(false);
            }
            else if (s.length > 0 && stateTime >= s.length && current == s)
                Enter(entry);
        }
    }
}
