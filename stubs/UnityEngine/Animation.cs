// Stand-in for the Unity engine: the Animator with the data its controller asset would hold.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        private string name;

        internal AnimatorStateInfo(string name) { this.name = name; }

        public bool IsName(string name) { return this.name == name; }
    }

    public abstract class StateMachineBehaviour : Object
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    /// <summary>
    /// Stand-in only: a state's clip length, the message its end event sends and the state that
    /// follows; a length of zero loops.
    /// </summary>
    public class AnimatorState
    {
        public float length;
        public string endMessage;
        public string next;
    }

    public class Animator : Behaviour
    {
        // The controller asset, filled by the host.
        public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        public string defaultState;
        /// <summary>
        /// Bool parameter to the state taken from any state while it is true.
        /// </summary>
        public Dictionary<string, string> anyStateTransitions = new Dictionary<string, string>();
        public Dictionary<string, AnimatorState> states = new Dictionary<string, AnimatorState>();

        private Dictionary<string, bool> bools = new Dictionary<string, bool>();
        private float stateTime;
        private bool ended;

        /// <summary>
        /// Stand-in only: the state playing now.
        /// </summary>
        public string currentState { get; private set; }

        public void Play(string state)
        {
            currentState = state;
            stateTime = 0;
            ended = false;
            foreach (StateMachineBehaviour behaviour in behaviours.ToArray())
            {
                behaviour.OnStateEnter(this, new AnimatorStateInfo(state), 0);
            }
        }

        public void SetBool(string name, bool value) { bools[name] = value; }

        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            return (T)behaviours.Find(b => b is T);
        }

        internal void Tick()
        {
            if (currentState == null)
            {
                Play(defaultState);
            }
            foreach (KeyValuePair<string, string> transition in anyStateTransitions)
            {
                bool value;
                if (bools.TryGetValue(transition.Key, out value) && value && currentState != transition.Value)
                {
                    Play(transition.Value);
                    return;
                }
            }

            AnimatorState state;
            stateTime += Time.deltaTime;
            if (!ended && states.TryGetValue(currentState, out state) && state.length > 0 && stateTime >= state.length)
            {
                ended = true;
                if (state.endMessage != null) Engine.SendToObject(gameObject, state.endMessage);
                if (state.next != null) Play(state.next);
            }
        }
    }
}
