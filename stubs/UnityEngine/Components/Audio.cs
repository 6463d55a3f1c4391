// Plain stand-in for the Unity engine (UnityEngine): AudioSettings (the audio clock, following the game's clock; no sound device). Not Unity's code; written from how src/ calls it.
namespace UnityEngine
{
    public static class AudioSettings
    {
        public static double dspTime { get { return Engine.TimeD; } }
    }
}
