/*
 * Each test gets a fresh engine state in a new temporary data folder, which is removed again
 * afterwards. Helpers build components and set, read or call their members by name. The engine
 * host is static and shared, so tests run one at a time, and Seed(1) makes random choices repeat
 * from run to run.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The host's part for the tests: a fresh engine and data folder per test, objects built as a scene would build them.
public abstract class GameTest : IDisposable
{
    protected readonly string DataPath;

    protected GameTest()
    {
        // A new GUID folder per test keeps the data folders of different tests apart.
        DataPath = Path.Combine(Path.GetTempPath(), "metro-tests", Guid.NewGuid().ToString("N"), "data");
        Directory.CreateDirectory(DataPath);
        EngineHost.Reset(DataPath);
        EngineHost.Seed(1);
    }

    public virtual void Dispose()
    {
        EngineHost.Reset(DataPath);
        // Deletes the GUID folder, the parent of DataPath, together with everything in it.
        Directory.Delete(Path.GetDirectoryName(DataPath), true);
    }

    // Adds T to a new object with its serialized fields set before Awake, as a scene file would.
    protected static T Build<T>(string name, params object[] fields) where T : Component
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        T c = go.AddComponent<T>();
        Set(c, fields);
        go.SetActive(true);
        return c;
    }

    protected static GameMgr BuildGameMgr(params object[] fields)
    {
        // The mission file fields come first, so a caller passing the same field name sets it
        // again afterwards and wins.
        object[] files = { "_expMissionFileName", "Missions/exploration_missions", "_mobMissionFileName", "Missions/mobility_missions", "_logMissionFileName", "Missions/logic_missions" };
        return Build<GameMgr>("GameMgr", files.Concat(fields).ToArray());
    }

    protected static void Set(object target, params object[] fields)
    {
        // Arguments come in name and value pairs. An odd count makes the last name read past the
        // end of the array and throw.
        for (int i = 0; i < fields.Length; i += 2) EngineHost.SetField(target, (string)fields[i], fields[i + 1]);
    }

    protected static T Get<T>(object target, string field)
    {
        // The search walks up the base types with DeclaredOnly, so private fields declared on a
        // base class are found too. GetField on the derived type alone would miss them.
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
            if (f != null) return (T)f.GetValue(target);
        }
        throw new MissingFieldException(field);
    }

    protected static object Call(object target, string method, params object[] args)
    {
        return target.GetType().GetMethod(method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).Invoke(target, args);
    }

    protected static GameObject Child(GameObject parent, string name, string tag = null)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        if (tag != null) go.tag = tag;
        return go;
    }

    protected static void NoErrors() { Assert.Empty(EngineHost.Errors); }
}
