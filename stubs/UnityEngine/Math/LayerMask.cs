// Plain stand-in for the Unity engine (UnityEngine): the LayerMask value type and layer names. Not Unity's code; written from how src/ calls it.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        private int _mask;

        public int value { get { return _mask; } set { _mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask._mask; }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask = new LayerMask();
            mask._mask = intVal;
            return mask;
        }
    }
}
