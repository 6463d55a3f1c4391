// Plain stand-in for the Unity engine (UnityEngine): Animator (keeps its parameters and the state last played) and AnimationClip. Not Unity's code; written from how src/ calls it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public class Animator : Behaviour
    {
        private class Parameters
        {
            public Animator Owner;
            public Dictionary<string, bool> Bools = new Dictionary<string, bool>();
            public Dictionary<string, float> Floats = new Dictionary<string, float>();
            public Dictionary<string, int> Ints = new Dictionary<string, int>();
        }

        private Parameters _parameters;

        public string CurrentState { get; private set; }

        private Parameters Params
        {
            get
            {
                if (_parameters == null || _parameters.Owner != this)
                {
                    _parameters = new Parameters { Owner = this };
                }
                return _parameters;
            }
        }

        public void SetBool(string name, bool value) { Params.Bools[name] = value; }

        public bool GetBool(string name) { bool value; Params.Bools.TryGetValue(name, out value); return value; }

        public void SetFloat(string name, float value) { Params.Floats[name] = value; }

        public float GetFloat(string name) { float value; Params.Floats.TryGetValue(name, out value); return value; }

        public void SetInteger(string name, int value) { Params.Ints[name] = value; }

        /// <summary>
        /// Play only records the state name in this stub; Unity's Animator actually starts playing
        /// that state.
        /// </summary>
        public void Play(string stateName) { CurrentState = stateName; }

        public void Rebind()
        {
            _parameters = null;
            CurrentState = null;
        }
    }
}
