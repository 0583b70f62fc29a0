// Stand-in for the Facebook SDK's app events (Facebook.Unity.FB): a service, so each event is logged.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        internal static string Format(IDictionary<string, object> parameters)
            => parameters == null ? "{}" : "{" + string.Join(", ", parameters.Select(p => p.Key + ": " + System.Convert.ToString(p.Value, CultureInfo.InvariantCulture))) + "}";

        /// <summary>
        /// Only writes a line to the Unity console, whereas the SDK's LogAppEvent sends the event
        /// to Facebook.
        /// </summary>
        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
            => Debug.Log("Facebook event " + logEvent + (valueToSum.HasValue ? " value " + valueToSum.Value.ToString(CultureInfo.InvariantCulture) : "") + " " + Format(parameters));

        /// <summary>
        /// Likewise only logs; the SDK's LogPurchase reports the purchase to Facebook.
        /// </summary>
        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
            => Debug.Log("Facebook purchase " + logPurchase.ToString(CultureInfo.InvariantCulture) + " " + currency + " " + Format(parameters));
    }
}
