// Stand-in for Unity's ScriptableObject (UnityEngine): a data object made by CreateInstance.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            var instance = (ScriptableObject)Activator.CreateInstance(type, true);
            instance.name = string.Empty;
            EngineHost.InvokeMessage(instance, "Awake", null);
            EngineHost.InvokeMessage(instance, "OnEnable", null);
            return instance;
        }
    }
}
