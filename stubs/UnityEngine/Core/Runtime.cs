// Plain stand-in for the Unity engine (UnityEngine): Application, Resources, TextAsset, Time, Screen, Debug, coroutine yields, enums and attributes. Not Unity's code; written from how src/ calls it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Application
    {
        public static int loadedLevel { get; internal set; }
        public static string loadedLevelName { get; internal set; } = "";
        public static string persistentDataPath { get; internal set; } = "";

        public static void LoadLevel(int index) { Engine.PendingLevel = index; }
        public static void LoadLevel(string name) { Engine.PendingLevel = name; }
        public static void Quit() { Engine.QuitRequested = true; }
    }

    public class TextAsset : Object
    {
        public TextAsset() { bytes = new byte[0]; }

        public byte[] bytes { get; internal set; }
        public string text { get { return Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); } }
    }

    public static class Resources
    {
        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object[] all = Find(path, systemTypeInstance, false);
            return all.Length > 0 ? all[0] : null;
        }

        public static Object[] LoadAll(string path) { return Find(path, typeof(Object), true); }

        static Object[] Find(string path, Type type, bool all)
        {
            List<Object> found = new List<Object>();
            foreach (KeyValuePair<string, Object> kv in Engine.Assets)
            {
                bool match = string.Equals(kv.Key, path, StringComparison.OrdinalIgnoreCase)
                    || all && (path.Length == 0 || kv.Key.StartsWith(path.TrimEnd('/') + "/", StringComparison.OrdinalIgnoreCase));
                Object asset = kv.Value;
                if (match && !type.IsInstanceOfType(asset) && asset is GameObject g && typeof(Component).IsAssignableFrom(type))
                    asset = g.GetComponent(type);
                if (match && type.IsInstanceOfType(asset)) found.Add(asset);
            }
            // With no registered asset found and a type that a TextAsset fits, files under a
            // Resources folder beside the program are read as TextAssets, matched by path without
            // extension and ignoring case; Unity loads only assets built into the player.
            if (found.Count > 0 || !type.IsAssignableFrom(typeof(TextAsset))) return found.ToArray();
            string root = Path.Combine(AppContext.BaseDirectory, "Resources");
            if (!Directory.Exists(root)) return found.ToArray();
            string wanted = path.Trim('/');
            foreach (string file in Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories))
            {
                string rel = Path.GetRelativePath(root, file).Replace('\\', '/');
                string noExt = Path.ChangeExtension(rel, null);
                if (string.Equals(noExt, wanted, StringComparison.OrdinalIgnoreCase)
                    || all && (wanted.Length == 0 || rel.StartsWith(wanted + "/", StringComparison.OrdinalIgnoreCase)))
                {
                    TextAsset asset = new TextAsset { bytes = File.ReadAllBytes(file) };
                    asset.name = Path.GetFileNameWithoutExtension(file);
                    found.Add(asset);
                    if (!all) break;
                }
            }
            return found.ToArray();
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get { return (float)Engine.TimeD; } }
        public static float timeScale { get; set; } = 1f;
    }

    public static class Screen
    {
        /// <summary>
        /// These are settable here and start at 1280 by 720, while in Unity they are read-only and
        /// follow the real window or display.
        /// </summary>
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
    }

    public static class Debug
    {
        static void Write(string prefix, object message, bool error)
        {
            string text = prefix + (message == null ? "Null" : message.ToString());
            Console.WriteLine(text);
            Engine.Log.Add(text);
            if (error) Engine.Errors.Add(text);
        }

        public static void Log(object message) { Write("", message, false); }
        public static void LogWarning(object message) { Write("WARNING: ", message, false); }
        public static void LogError(object message) { Write("ERROR: ", message, true); }

        public static void LogException(Exception exception)
        {
            Write("ERROR: ", exception.GetType().Name + ": " + exception.Message, true);
            Console.WriteLine(exception.StackTrace);
        }

        /// <summary>
        /// Draws nothing here, while Unity draws the ray as a line in the editor's Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour _owner;
        internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal bool _done;
        internal double _resumeAt;
        internal Coroutine _waitFor;
        internal int _frame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _stack.Push(routine);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;
        public WaitForSeconds(float seconds) { _seconds = seconds; }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    /// <summary>
    /// Only Self exists here; Unity's Space also has World.
    /// </summary>
    public enum Space { Self }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type[] _types;
        public RequireComponent(params Type[] types) { _types = types; }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        public readonly string oldName;
        public FormerlySerializedAsAttribute(string oldName) { this.oldName = oldName; }
    }
}
