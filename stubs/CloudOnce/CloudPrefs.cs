// Stand-in for CloudOnce (Trollpants' cloud-save service): CloudPrefs, named values saved to the cloud.
using System.Collections.Generic;
using System.Text.Json;

namespace Trollpants.CloudOnce {
    public static class CloudPrefs {
        /// <summary>Every value made so far, by key; Cloud.Provider loads into and saves from these.</summary>
        internal static readonly Dictionary<string, CloudPref> All = new Dictionary<string, CloudPref>();

        /// <summary>A value under a key, with a default that Reset restores.</summary>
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

            protected void LoadSaved() {
                JsonElement e;
                if (Cloud.Provider.Loaded.TryGetValue(Key, out e)) Load(e);
            }
        }

        public class CloudBool : CloudPref {
            readonly bool defaultValue;
            public bool Value { get; set; }

            public CloudBool(string key, bool defaultValue) : base(key) {
                this.defaultValue = defaultValue;
                Value = defaultValue;
                LoadSaved();
            }

            public override void Reset() { Value = defaultValue; }

            internal override void Load(JsonElement e) {
                if (e.ValueKind == JsonValueKind.True || e.ValueKind == JsonValueKind.False) Value = e.GetBoolean();
            }

            internal override object Boxed { get { return Value; } }
        }

        public class CloudInt : CloudPref {
            readonly int defaultValue;
            public int Value { get; set; }

            public CloudInt(string key, int defaultValue) : base(key) {
                this.defaultValue = defaultValue;
                Value = defaultValue;
                LoadSaved();
            }

            public override void Reset() { Value = defaultValue; }

            internal override void Load(JsonElement e) {
                int v;
                if (e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out v)) Value = v;
            }

            internal override object Boxed { get { return Value; } }
        }

        public class CloudString : CloudPref {
            readonly string defaultValue;
            public string Value { get; set; }

            public CloudString(string key, string defaultValue) : base(key) {
                this.defaultValue = defaultValue;
                Value = defaultValue;
                LoadSaved();
            }

            public override void Reset() { Value = defaultValue; }

            internal override void Load(JsonElement e) {
                if (e.ValueKind == JsonValueKind.String) Value = e.GetString();
            }

            internal override object Boxed { get { return Value; } }
        }
    }
}
