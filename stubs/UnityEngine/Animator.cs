// Stand-in for UnityEngine's Animator and StateMachineBehaviour (Unity can't be had here): keeps bool/float/int/trigger
// parameters, layer weights and the state set by Play (per layer); there are no animation assets, so the host moves
// states and delivers state callbacks (StandInHost.AnimatorStateEnter/Exit) and animation events (SendMessage).
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object { }

    public struct AnimatorClipInfo
    {
        internal AnimationClip clipField;
        public AnimationClip clip => clipField;
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        public bool IsName(string name) => stateName != null && (stateName == name || name.EndsWith("." + stateName));
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        internal readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        internal readonly Dictionary<int, string> states = new Dictionary<int, string>();
        internal readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();
        /// <summary>StateMachineBehaviours of this animator's controller (the host adds them), with the state each sits on
        /// (null: the state machine, so every state).</summary>
        internal readonly List<(string state, StateMachineBehaviour behaviour)> stateBehaviours = new List<(string, StateMachineBehaviour)>();

        void Set(string name, object value) { parameters[name] = value; StandInHost.AnimatorParameterSet?.Invoke(this, name); }
        public void SetBool(string name, bool value) => Set(name, value);
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is bool b && b;
        public int GetInteger(string name) => parameters.TryGetValue(name, out var v) && v is int i ? i : 0;
        public void SetFloat(string name, float value, float dampTime, float deltaTime) => Set(name, value);
        public void SetInteger(string name, int value) => Set(name, value);
        /// <summary>Kept as a set flag; the host sees it through StandInHost.AnimatorParameterSet.</summary>
        public void SetTrigger(string name) => Set(name, true);
        public void SetLayerWeight(int layerIndex, float weight) => layerWeights[layerIndex] = weight;

        public void Play(string stateName) => Play(stateName, -1, 0);
        public void Play(string stateName, int layer) => Play(stateName, layer, 0);
        public void Play(string stateName, int layer, float normalizedTime) => states[layer < 0 ? 0 : layer] = stateName;

        internal string State(int layer) => states.TryGetValue(layer, out var s) ? s : "";
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { stateName = State(layerIndex) };
        /// <summary>One clip, named as the current state (no animation assets here).</summary>
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) =>
            new[] { new AnimatorClipInfo { clipField = new AnimationClip { name = State(layerIndex) } } };

        internal void StateEvent(string state, int layer, bool enter)
        {
            if (enter) states[layer] = state;
            var info = new AnimatorStateInfo { stateName = state };
            foreach (var (on, b) in stateBehaviours.ToArray())
            {
                if (on != null && on != state) continue;
                try { if (enter) b.OnStateEnter(this, info, layer); else b.OnStateExit(this, info, layer); }
                catch (System.Exception e) { Engine.LogException(e); }
            }
        }
    }
}
