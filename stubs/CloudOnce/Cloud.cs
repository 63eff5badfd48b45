// Stand-in for CloudOnce (Trollpants' cloud-save service): Cloud.Provider, loading and saving the values as <persistentDataPath>/cloud.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace Trollpants.CloudOnce {
    public static class Cloud {
        public static readonly CloudProvider Provider = new CloudProvider();
    }

    public class CloudProvider {
        /// <summary>Raised once Initialize has loaded the saved values (true: the load succeeded).</summary>
        public event Action<bool> OnCloudLoadComplete;

        public readonly CloudStorage Storage = new CloudStorage();

        /// <summary>The entries of the last loaded file, by key.</summary>
        internal Dictionary<string, JsonElement> Loaded = new Dictionary<string, JsonElement>();

        internal static string FilePath {
            get { return Path.Combine(Application.persistentDataPath, "cloud.json"); }
        }

        /// <summary>
        /// Starts the service: every value goes back to its default, then takes what
        /// persistentDataPath/cloud.json holds for it (if the file exists), as at an app launch;
        /// then OnCloudLoadComplete(true) is raised.
        /// </summary>
        public void Initialize(bool cloudSave) {
            Loaded = new Dictionary<string, JsonElement>();
            if (File.Exists(FilePath)) {
                try {
                    using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(FilePath))) {
                        foreach (JsonProperty p in doc.RootElement.EnumerateObject()) {
                            Loaded[p.Name] = p.Value.Clone();
                        }
                    }
                }
                catch (Exception e) when (e is JsonException || e is InvalidOperationException) {
                    Debug.Log("CloudOnce: unreadable " + FilePath + ": " + e.Message);
                }
            }
            foreach (CloudPrefs.CloudPref pref in CloudPrefs.All.Values) {
                pref.Reset();
                JsonElement e;
                if (Loaded.TryGetValue(pref.Key, out e)) pref.Load(e);
            }
            if (OnCloudLoadComplete != null) OnCloudLoadComplete(true);
        }
    }

    public class CloudStorage {
        /// <summary>Writes every value (and any loaded entry no value claims) to the file.</summary>
        public void Save() {
            var data = new Dictionary<string, object>();
            foreach (KeyValuePair<string, JsonElement> entry in Cloud.Provider.Loaded) data[entry.Key] = entry.Value;
            foreach (CloudPrefs.CloudPref pref in CloudPrefs.All.Values) data[pref.Key] = pref.Boxed;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(CloudProvider.FilePath,
                JsonSerializer.Serialize(data, new JsonSerializerOptions { WriteIndented = true }));
        }
    }
}
