namespace UnityEngine { } namespace UnityEngine.UI { } namespace UnityEngine.Events { } namespace UnityEngine.EventSystems { } namespace UnityEngine.Serialization { }
