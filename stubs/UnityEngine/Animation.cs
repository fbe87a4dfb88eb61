// Stand-in for the engine's Animator: it keeps parameter values and the current state of each
// layer, and calls the state machine behaviours of the state it plays. No clips are evaluated.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<int, float> m_floats = new();
        private readonly Dictionary<int, bool> m_bools = new();
        /// <summary>The controller's state behaviours; an animator in the scene plays its own copies of them.</summary>
        private Dictionary<string, List<StateMachineBehaviour>> m_stateBehaviours = new();
        private readonly Dictionary<int, (string name, float time)> m_layers = new();
        private readonly HashSet<string> m_enteredStates = new();

        public float speed { get; set; } = 1f;

        /// <summary>The parameters set so far, as the controller would list them.</summary>
        public AnimatorControllerParameter[] parameters =>
            m_names.Select(n => new AnimatorControllerParameter { name = n }).ToArray();
        private readonly HashSet<string> m_names = new();

        public static int StringToHash(string name)
        {
            unchecked
            {
                var hash = (int)2166136261;
                foreach (var ch in name) hash = (hash ^ ch) * 16777619;
                return hash;
            }
        }

        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => m_floats.TryGetValue(id, out var v) ? v : 0f;
        public void SetFloat(string name, float value) { m_names.Add(name); SetFloat(StringToHash(name), value); }
        public void SetFloat(int id, float value) => m_floats[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => m_bools.TryGetValue(id, out var v) && v;
        public void SetBool(string name, bool value) { m_names.Add(name); SetBool(StringToHash(name), value); }
        public void SetBool(int id, bool value) => m_bools[id] = value;

        /// <summary>A trigger stays set until something resets it; GetBool reads it, as in the engine.</summary>
        public void SetTrigger(string name) => SetBool(name, true);
        public void ResetTrigger(string name) => SetBool(name, false);

        public void Play(string stateName) => Play(stateName, 0);

        public void Play(string stateName, int layer)
        {
            m_layers[layer] = (stateName, 0f);
            m_enteredStates.Remove(stateName);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            m_layers.TryGetValue(layerIndex, out var s) ? new AnimatorStateInfo(s.name, s.time) : new AnimatorStateInfo("", 0f);

        /// <summary>Host side: what the controller asset would attach to a state.</summary>
        public void AddStateBehaviour(string stateName, StateMachineBehaviour behaviour)
        {
            if (!m_stateBehaviours.TryGetValue(stateName, out var list)) m_stateBehaviours[stateName] = list = new List<StateMachineBehaviour>();
            list.Add(behaviour);
        }

        /// <summary>As the controller's entry, the first state with behaviours plays from the start.</summary>
        private void Awake()
        {
            m_stateBehaviours = m_stateBehaviours.ToDictionary(p => p.Key, p => p.Value.Select(b => Instantiate(b)).ToList());
            if (m_stateBehaviours.Count > 0) Play(m_stateBehaviours.Keys.First());
        }

        private void Update()
        {
            foreach (var layer in m_layers.Keys.ToList())
            {
                var (name, time) = m_layers[layer];
                time += Time.deltaTime * speed;
                m_layers[layer] = (name, time);
                if (!m_stateBehaviours.TryGetValue(name, out var behaviours)) continue;
                var info = new AnimatorStateInfo(name, time);
                var entered = m_enteredStates.Add(name);
                foreach (var b in behaviours)
                {
                    if (entered) b.OnStateEnter(this, info, layer);
                    b.OnStateUpdate(this, info, layer);
                }
            }
        }
    }

    public struct AnimatorStateInfo
    {
        private readonly string m_name;
        public AnimatorStateInfo(string name, float normalizedTime)
        {
            m_name = name;
            this.normalizedTime = normalizedTime;
        }

        public float normalizedTime { get; }
        public bool IsName(string name) => m_name == name;
    }


    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
