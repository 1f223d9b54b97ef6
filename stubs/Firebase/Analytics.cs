// Stand-in for Firebase Analytics (Firebase.Analytics): prints each event with its parameters.
using System;
using System.Linq;

namespace Firebase.Analytics
{
    /// <summary>
    /// Prints each event to the console instead of sending it to Firebase.
    /// </summary>
    public class Parameter
    {
        internal readonly string name;
        internal readonly object value;
        public Parameter(string name, string value) { this.name = name; this.value = value; }
        public Parameter(string name, long value) { this.name = name; this.value = value; }
    }

    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name, params Parameter[] parameters)
        {
            Console.WriteLine("analytics: " + name + string.Concat(parameters.Select(p => " " + p.name + "=" + p.value)));
        }
    }
}
