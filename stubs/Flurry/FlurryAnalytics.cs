// Stand-in for Prime31's Flurry plugin (analytics service): records each logged event and writes it to the log.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Prime31 {
    public static class FlurryAnalytics {
        public class LoggedEvent {
            public string name;
            public Dictionary<string, string> parameters; // null when logged without parameters
            public bool isTimed;
        }

        /// <summary>Every event logged so far, oldest first.</summary>
        public static readonly List<LoggedEvent> Events = new List<LoggedEvent>();
        public static string UserId;
        public static string SessionKey;

        public static void setUserID(string userId) {
            UserId = userId;
        }

        public static void startSession(string apiKey, bool enableCrashReporting) {
            SessionKey = apiKey;
            Debug.Log("Flurry: session started");
        }

        public static void logEvent(string eventName, bool isTimed) {
            Record(eventName, null, isTimed);
        }

        public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed) {
            Record(eventName, parameters, isTimed);
        }

        static void Record(string eventName, Dictionary<string, string> parameters, bool isTimed) {
            Dictionary<string, string> copy = parameters == null ? null : new Dictionary<string, string>(parameters);
            Events.Add(new LoggedEvent { name = eventName, parameters = copy, isTimed = isTimed });
            string text = "Flurry: " + eventName;
            if (copy != null && copy.Count > 0) {
                text += " {" + string.Join(", ", copy.Select(p => p.Key + "=" + p.Value)) + "}";
            }
            if (isTimed) text += " (timed)";
            Debug.Log(text);
        }
    }
}
