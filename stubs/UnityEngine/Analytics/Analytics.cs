// Stand-in for Unity Analytics' Analytics: prints each custom event and its data to standard output.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string data = eventData == null ? "" : string.Join(", ", eventData.Select(kv => kv.Key + "=" + kv.Value));
            System.Console.WriteLine("[UnityAnalytics] " + customEventName + " {" + data + "}");
        }
    }
}
