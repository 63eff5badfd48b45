// Stand-in for Prime31's Flurry plugin (analytics service): writes each logged event to the log.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Prime31 {
    public static class FlurryAnalytics {
        public static void setUserID(string userId) {
        }

        /// <summary>
        /// apiKey and enableCrashReporting are ignored; the real plugin starts a Flurry session
        /// under that key.
        /// </summary>
        public static void startSession(string apiKey, bool enableCrashReporting) {
            Debug.Log("Flurry: session started");
        }

        public static void logEvent(string eventName, bool isTimed) {
            Record(eventName, null, isTimed);
        }

        public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed) {
            Record(eventName, parameters, isTimed);
        }

        static void Record(string eventName, Dictionary<string, string> parameters, bool isTimed) {
            string text = "Flurry: " + eventName;
            if (parameters != null && parameters.Count > 0) {
                text += " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}";
            }
            if (isTimed) text += " (timed)";
            Debug.Log(text);
        }
    }
}
