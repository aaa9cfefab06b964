// Stand-in for Unity's Android bridge (AndroidJavaObject/AndroidJavaClass): the phone's side is not
// here, so each call is logged; values asked for come back as defaults, objects as stand-in objects.
using System;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        internal readonly string m_Name;   // the Java class, or how this object was obtained

        internal AndroidJavaObject(string name) { m_Name = name; }

        static string Args(object[] args) =>
            string.Join(", ", args.Select(a => a is Array arr ? "[" + string.Join(", ", arr.Cast<object>()) + "]" : a?.ToString() ?? "null"));

        static T Answer<T>(string name) =>
            typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(name) : default;

        public void Call(string methodName, params object[] args)
        {
            Debug.Log("[Android] " + m_Name + "." + methodName + "(" + Args(args) + ")");
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            Call(methodName, args);
            return Answer<ReturnType>(m_Name + "." + methodName + "(" + Args(args) + ")");
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            Debug.Log("[Android] " + m_Name + "." + fieldName);
            return Answer<FieldType>(m_Name + "." + fieldName);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
