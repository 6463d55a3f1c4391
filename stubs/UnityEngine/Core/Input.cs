// Plain stand-in for the Unity engine (UnityEngine): Input (what the host set for the frame) and KeyCode. Not Unity's code; written from how src/ calls it.
namespace UnityEngine
{
    public static class Input
    {
        public static Vector3 mousePosition { get { return Engine.MousePosition; } }
        public static bool anyKey { get { return Engine.Held.Count > 0; } }

        public static bool GetKey(KeyCode key) { return Engine.Held.Contains("key:" + key); }
        public static bool GetKeyDown(KeyCode key) { return Engine.Down.Contains("key:" + key); }
        public static bool GetKeyUp(KeyCode key) { return Engine.Up.Contains("key:" + key); }

        public static bool GetMouseButton(int button) { return Engine.Held.Contains("mouse:" + button); }
        public static bool GetMouseButtonDown(int button) { return Engine.Down.Contains("mouse:" + button); }
        public static bool GetMouseButtonUp(int button) { return Engine.Up.Contains("mouse:" + button); }

        public static bool GetButton(string buttonName) { return Engine.Held.Contains("button:" + buttonName); }
        public static bool GetButtonDown(string buttonName) { return Engine.Down.Contains("button:" + buttonName); }
        public static bool GetButtonUp(string buttonName) { return Engine.Up.Contains("button:" + buttonName); }

        public static float GetAxis(string axisName)
        {
            float value;
            return Engine.Axes.TryGetValue(axisName, out value) ? value : 0f;
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim, DoubleQuote, Hash, Dollar, Percent, Ampersand, Quote, LeftParen, RightParen, Asterisk, Plus, Comma, Minus, Period, Slash,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Colon, Semicolon, Less, Equals, Greater, Question, At,
        LeftBracket = 91, Backslash, RightBracket, Caret, Underscore, BackQuote,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        Numlock = 300, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        RightCommand, LeftCommand, LeftWindows, RightWindows, AltGr, Help, Print, SysReq, Break, Menu,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }
}
