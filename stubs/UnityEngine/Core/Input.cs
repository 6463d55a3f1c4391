// Plain stand-in for the Unity engine (UnityEngine): Input (what the host set for the frame) and KeyCode. Not Unity's code; written from how src/ calls it.
namespace UnityEngine
{
    public static class Input
    {
        public static Vector3 mousePosition { get { return Engine.MousePosition; } }
        public static bool anyKey { get { return Engine.Held.Count > 0; } }

        public static bool GetKeyDown(KeyCode key) { return Engine.Down.Contains("key:" + key); }
        public static bool GetKeyUp(KeyCode key) { return Engine.Up.Contains("key:" + key); }

        public static bool GetMouseButton(int button) { return Engine.Held.Contains("mouse:" + button); }
        public static bool GetMouseButtonDown(int button) { return Engine.Down.Contains("mouse:" + button); }
        public static bool GetMouseButtonUp(int button) { return Engine.Up.Contains("mouse:" + button); }

        public static bool GetButton(string buttonName) { return Engine.Held.Contains("button:" + buttonName); }
        public static bool GetButtonDown(string buttonName) { return Engine.Down.Contains("button:" + buttonName); }
        public static bool GetButtonUp(string buttonName) { return Engine.Up.Contains("button:" + buttonName); }

        /// <summary>
        /// An axis the host never set gives 0 here, while Unity throws an ArgumentException for an
        /// axis not set up in the Input Manager.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            float value;
            return Engine.Axes.TryGetValue(axisName, out value) ? value : 0f;
        }
    }

    public enum KeyCode
    {
        Tab = 9, Space = 32
    }
}
