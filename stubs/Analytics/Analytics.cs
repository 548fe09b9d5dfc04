// Stand-in for Unity Analytics: CustomEvent prints the event name and its values.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData = null)
        {
            string values = eventData == null ? "" : " " + string.Join(", ", eventData.Select(e => e.Key + "=" + e.Value));
            Debug.Log("Analytics: " + customEventName + values);
        }
    }
}
