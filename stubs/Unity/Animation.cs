// Stand-in for Unity's Animator and Animation Rigging: parameters and layer weights are stored by name hash; nothing animates.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<int, float> parameters = new(), layers = new();
        public static int StringToHash(string name)
        {
            unchecked { int h = (int)2166136261; foreach (char c in name) h = (h ^ c) * 16777619; return h; }
        }
        /// <summary>
        /// Stores any name it is given. Unity only accepts parameters defined in the controller and
        /// warns about other names, as GetFloat does too.
        /// </summary>
        public void SetFloat(string name, float value) => parameters[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => parameters[id] = value;
        public float GetFloat(int id) => parameters.GetValueOrDefault(id);
        public void SetBool(int id, bool value) => parameters[id] = value ? 1 : 0;
        public void SetTrigger(int id) => parameters[id] = 1;
        public void ResetTrigger(string name) => parameters.Remove(StringToHash(name));
        public void SetLayerWeight(int layerIndex, float weight) => layers[layerIndex] = weight;
        public float GetLayerWeight(int layerIndex) => layers.TryGetValue(layerIndex, out var w) ? w : layerIndex == 0 ? 1 : 0;
    }
}

namespace UnityEngine.Animations.Rigging
{
    public class Rig : MonoBehaviour
    {
        public float weight { get; set; } = 1;
    }
}
