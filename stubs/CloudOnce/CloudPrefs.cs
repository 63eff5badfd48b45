// Stand-in for CloudOnce (Trollpants' cloud-save service): CloudPrefs, named values saved to the cloud.
using System.Collections.Generic;
using System.Text.Json;

namespace Trollpants.CloudOnce {
    public static class CloudPrefs {
        /// <summary>Every value made so far, by key; Cloud.Provider loads into and saves from these.</summary>
        internal static readonly Dictionary<string, CloudPref> All = new Dictionary<string, CloudPref>();

        /// <summary>A value under a key, as Cloud.Provider loads and saves it.</summary>
        public abstract class CloudPref {
            public string Key { get; private set; }

            protected CloudPref(string key) {
                Key = key;
                All[key] = this;
            }

            public abstract void Reset();
            /// <summary>Takes the value from a loaded JSON element; one of another kind is ignored.</summary>
            internal abstract void Load(JsonElement e);
            internal abstract object Boxed { get; }
        }

        /// <summary>A value of type T with a default that Reset restores.</summary>
        public abstract class CloudPref<T> : CloudPref {
            readonly T defaultValue;
            public T Value { get; set; }

            protected CloudPref(string key, T defaultValue) : base(key) {
                this.defaultValue = defaultValue;
                Value = defaultValue;
            }

            public override void Reset() { Value = defaultValue; }

            internal override object Boxed { get { return Value; } }
        }

        public class CloudBool : CloudPref<bool> {
            public CloudBool(string key, bool defaultValue) : base(key, defaultValue) { }

            internal override void Load(JsonElement e) {
                if (e.ValueKind == JsonValueKind.True || e.ValueKind == JsonValueKind.False) Value = e.GetBoolean();
            }
        }

        public class CloudInt : CloudPref<int> {
            public CloudInt(string key, int defaultValue) : base(key, defaultValue) { }

            internal override void Load(JsonElement e) {
                int v;
                if (e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out v)) Value = v;
            }
        }

        public class CloudString : CloudPref<string> {
            public CloudString(string key, string defaultValue) : base(key, defaultValue) { }

            internal override void Load(JsonElement e) {
                if (e.ValueKind == JsonValueKind.String) Value = e.GetString();
            }
        }
    }
}
