// Stand-in for Unity's engine (UnityEngine): Resources (assets read from the Resources folder beside the program) and the assets TextAsset, Texture, AudioClip.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        // Each file is read once; later loads give the same asset.
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        // path: relative to Resources, without extension; null when missing.
        public static Object Load(string path) => Load<Object>(path);

        public static T Load<T>(string path) where T : Object
        {
            string dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
            string name = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            T found = null;
            foreach (string file in Sorted(Directory.GetFiles(dir)))
            {
                string stem = Path.GetFileNameWithoutExtension(file);
                if (!string.Equals(stem, name, StringComparison.OrdinalIgnoreCase)) continue;
                if (Asset(file) is T t)
                {
                    if (stem == name) return t;
                    found ??= t;
                }
            }
            return found;
        }

        // Every asset under the folder, subfolders too; empty when missing.
        public static Object[] LoadAll(string path)
        {
            string dir = Path.Combine(Root, path);
            var list = new List<Object>();
            if (!Directory.Exists(dir)) return list.ToArray();
            foreach (string file in Sorted(Directory.GetFiles(dir, "*", SearchOption.AllDirectories)))
            {
                Object a = Asset(file);
                if (a != null) list.Add(a);
            }
            return list.ToArray();
        }

        public static void UnloadUnusedAssets() { }

        static string[] Sorted(string[] files)
        {
            Array.Sort(files, StringComparer.Ordinal);
            return files;
        }

        // .txt/.json: TextAsset; .wav: AudioClip; .png: Texture; anything else is not an asset.
        static Object Asset(string file)
        {
            if (cache.TryGetValue(file, out Object cached)) return cached;
            Object asset;
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".txt": case ".json":
                    asset = new TextAsset(File.ReadAllText(file));
                    break;
                case ".wav":
                    asset = new AudioClip { length = AudioClip.WavLength(File.ReadAllBytes(file)) };
                    break;
                case ".png":
                    asset = new Texture();
                    break;
                default:
                    return null;
            }
            asset.name = Path.GetFileNameWithoutExtension(file);
            cache[file] = asset;
            return asset;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text ?? ""; }
        public string text { get; }
    }

    public class Texture : Object { }

    public class AudioClip : Object
    {
        // Seconds of sound (from the WAV header).
        public float length { get; internal set; }

        // Data chunk size over the byte rate of the fmt chunk; 0 when the header cannot be read.
        internal static float WavLength(byte[] b)
        {
            if (b.Length < 12 || Encoding.ASCII.GetString(b, 0, 4) != "RIFF" || Encoding.ASCII.GetString(b, 8, 4) != "WAVE") return 0f;
            int byteRate = 0;
            long dataSize = -1;
            int pos = 12;
            while (pos + 8 <= b.Length)
            {
                string id = Encoding.ASCII.GetString(b, pos, 4);
                long size = BitConverter.ToUInt32(b, pos + 4);
                if (id == "fmt " && pos + 20 <= b.Length) byteRate = BitConverter.ToInt32(b, pos + 16);
                else if (id == "data") { dataSize = Math.Min(size, b.Length - pos - 8); break; }
                pos += 8 + (int)size + (int)(size & 1);
            }
            return byteRate > 0 && dataSize >= 0 ? (float)((double)dataSize / byteRate) : 0f;
        }
    }
}
