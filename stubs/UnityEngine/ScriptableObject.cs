// Stand-in for Unity's ScriptableObject: a data asset loaded by Resources.Load.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        internal static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Player.CallScriptableMessage(so, "Awake");
            Player.CallScriptableMessage(so, "OnEnable");
            return so;
        }
    }
}
