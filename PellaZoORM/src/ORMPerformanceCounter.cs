/*
 * Keeps named running counts in one static dictionary shared across the process. Increment starts
 * an unknown name at 1 or adds one, and returns the new count; GetValue returns 0 for a name never
 * incremented.
 */
using System.Collections.Generic;
using System.Security.Principal;
using System.Security.Permissions;

namespace PellaZo.ORM
{
    public class ORMPerformanceCounter
    {
        public const string Name_Instance = "Instance";
        public const string Name_ExecuteCommand = "ExecuteCommand";
        static Dictionary<string, long> myCounter = new Dictionary<string, long>();

        public static long Increment(string name)
        {
            long value = 1;
            if (myCounter.ContainsKey(name))
            {
                value = myCounter[name];
                value++;
                myCounter[name] = value;
            }
            else
            {
                myCounter[name] = value;
            }
            return value;
        }

        public static long GetValue(string name)
        {
            if (myCounter.ContainsKey(name))
                return myCounter[name];
            return 0;
        }

    }
}
