// Stand-in for Firebase Analytics (Firebase.Analytics): each logged event is written to the console log.
using System.Text;
using UnityEngine;

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal readonly string name;
        internal readonly string value;

        /// <summary>
        /// Only a string value is taken here, while the real Firebase Parameter also has
        /// constructors for long and double values.
        /// </summary>
        public Parameter(string parameterName, string parameterValue)
        {
            name = parameterName;
            value = parameterValue;
        }
    }

    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name, params Parameter[] parameters)
        {
            StringBuilder line = new StringBuilder("[Firebase] LogEvent " + name);
            foreach (Parameter parameter in parameters)
                line.Append(" " + parameter.name + "=" + parameter.value);
            Debug.Log(line.ToString());
        }
    }
}
