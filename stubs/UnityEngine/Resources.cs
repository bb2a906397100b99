// Stand-in for UnityEngine.Resources and TextAsset (Unity can't be had here): Resources.Load reads a TextAsset from a
// file under StandInHost.ResourcesRoot (.txt .json .csv .tsv .bytes tried in turn); other types are null.
using System;
using System.IO;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public static class Resources
    {
        static readonly string[] extensions = { ".txt", ".json", ".csv", ".tsv", ".bytes" };

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        internal static Object Load(string path, Type type)
        {
            if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
            foreach (var ext in extensions)
            {
                var file = Path.Combine(StandInHost.ResourcesRoot, path + ext);
                if (File.Exists(file)) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            }
            return null;
        }
    }
}
