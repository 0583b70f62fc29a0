// Stand-in for Unity Analytics (UnityEngine.Analytics): a service, so each custom event is logged.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData = null)
            => Debug.Log("Analytics event " + customEventName + " {" + (eventData == null ? "" : string.Join(", ", eventData.Select(p => p.Key + ": " + System.Convert.ToString(p.Value, CultureInfo.InvariantCulture)))) + "}");
    }
}
