// Stand-in for the Unity engine's Animator. No animation assets exist: parameters are kept by name
// hash, and a layer changes state only through Play; a state's normalizedTime counts one per second
// from Play. The names given to StringToHash are kept, so that the host can show the parameters.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public bool applyRootMotion;
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        readonly Dictionary<int, int> integers = new Dictionary<int, int>();
        readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        readonly Dictionary<int, float> weights = new Dictionary<int, float> { [0] = 1f };
        readonly Dictionary<int, (string name, float start)> states = new Dictionary<int, (string, float)>();
        static readonly Dictionary<int, string> names = new Dictionary<int, string>();

        /// <summary>FNV-1a over the name, so an id is the same on every run.</summary>
        public static int StringToHash(string name)
        {
            uint hash = 2166136261;
            foreach (char c in name) hash = (hash ^ c) * 16777619;
            names[(int)hash] = name;
            return (int)hash;
        }

        public void SetFloat(string name, float value) => floats[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => floats[id] = value;

        /// <summary>Moves toward value by deltaTime/dampTime of the way.</summary>
        public void SetFloat(int id, float value, float dampTime, float deltaTime) =>
            floats[id] = dampTime <= 0f ? value : Mathf.Lerp(GetFloat(id), value, deltaTime / dampTime);

        public float GetFloat(int id) => floats.TryGetValue(id, out var v) ? v : 0f;
        public void SetBool(string name, bool value) => bools[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => bools[id] = value;
        public bool GetBool(int id) => bools.TryGetValue(id, out var v) && v;
        public void SetInteger(string name, int value) => integers[StringToHash(name)] = value;
        public int GetInteger(string name) => integers.TryGetValue(StringToHash(name), out var v) ? v : 0;

        public float GetLayerWeight(int layer) => weights.TryGetValue(layer, out var w) ? w : 0f;
        public void SetLayerWeight(int layer, float weight) => weights[layer] = weight;

        /// <summary>Without a layer, the base layer 0.</summary>
        public void Play(string stateName, int layer = -1) => states[layer < 0 ? 0 : layer] = (stateName.Replace('/', '.'), Time.time);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) =>
            states.TryGetValue(layer, out var s) ? new AnimatorStateInfo(s.name, Time.time - s.start) : new AnimatorStateInfo("", 0f);

        /// <summary>For the host: each parameter set so far by its name, then root motion, enabled,
        /// and each layer's weight and the state played on it.</summary>
        public IEnumerable<string> Describe() =>
            floats.Select(p => names[p.Key] + " " + p.Value.ToString("F2"))
                .Concat(integers.Select(p => names[p.Key] + " " + p.Value))
                .Concat(bools.Select(p => names[p.Key] + " " + p.Value))
                .Append("applyRootMotion " + applyRootMotion + ", enabled " + enabled)
                .Concat(weights.Keys.Union(states.Keys).OrderBy(l => l).Select(l =>
                    "layer " + l + ": weight " + GetLayerWeight(l).ToString("F2") + ", state " + (states.TryGetValue(l, out var s) ? s.name : "none")));
    }

    public struct AnimatorStateInfo
    {
        readonly string fullName;
        public float normalizedTime { get; }

        public AnimatorStateInfo(string fullName, float normalizedTime)
        {
            this.fullName = fullName;
            this.normalizedTime = normalizedTime;
        }

        /// <summary>True for the full path ("Layer.Group.State") or the state's own name.</summary>
        public bool IsName(string name) => !string.IsNullOrEmpty(fullName) && (fullName == name || fullName.Substring(fullName.LastIndexOf('.') + 1) == name);
    }
}
