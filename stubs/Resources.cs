// Stand-in for the engine's Resources: assets are files under "Resources" beside the program
// (AppContext.BaseDirectory). The type comes from the extension: .xml -> TextAsset, .wav ->
// AudioClip, .png -> Sprite (pixel size from the PNG header, pivot at the centre, 1 pixel per
// unit), .ttf -> Font; other files are ignored. An asset's name is its file name without
// extension; paths match without regard to case. Loaded assets are cached, so a path always gives
// the same object.
// LoadAll takes the whole folder with its subfolders, sorted by file name (without extension) in
// natural order: runs of digits compare by value, everything else by ordinal character code
// (so "x_2" < "x_10" and "x_00" ... "x_52" keep sheet order); ties go by relative path.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        // Null when no file of that name gives an asset of the type.
        public static Object Load(string path, Type systemTypeInstance)
        {
            string rel = path.Replace('\\', '/').Trim('/');
            int slash = rel.LastIndexOf('/');
            string dir = FindDir(slash < 0 ? "" : rel.Substring(0, slash));
            string baseName = slash < 0 ? rel : rel.Substring(slash + 1);
            if (dir == null) return null;
            List<string> files = new List<string>(Directory.GetFiles(dir));
            files.Sort(StringComparer.Ordinal);
            foreach (string f in files)
            {
                if (!string.Equals(Path.GetFileNameWithoutExtension(f), baseName, StringComparison.OrdinalIgnoreCase)) continue;
                Object asset = LoadFile(f, systemTypeInstance);
                if (asset != null) return asset;
            }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> found = new List<T>();
            string dir = FindDir(path.Replace('\\', '/').Trim('/'));
            if (dir == null) return found.ToArray();
            List<string> files = new List<string>(Directory.GetFiles(dir, "*", SearchOption.AllDirectories));
            files.Sort((a, b) =>
            {
                int c = NaturalCompare(Path.GetFileNameWithoutExtension(a), Path.GetFileNameWithoutExtension(b));
                return c != 0 ? c : string.CompareOrdinal(a, b);
            });
            foreach (string f in files)
            {
                T asset = LoadFile(f, typeof(T)) as T;
                if (asset != null) found.Add(asset);
            }
            return found.ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.done = true;
            return op;
        }

        // The folder under Root, matching each part without regard to case; null if missing.
        static string FindDir(string rel)
        {
            string dir = Root;
            if (!Directory.Exists(dir)) return null;
            if (rel.Length == 0) return dir;
            foreach (string part in rel.Split('/'))
            {
                string next = null;
                foreach (string d in Directory.GetDirectories(dir))
                    if (string.Equals(Path.GetFileName(d), part, StringComparison.OrdinalIgnoreCase))
                    {
                        next = d;
                        if (Path.GetFileName(d) == part) break;
                    }
                if (next == null) return null;
                dir = next;
            }
            return dir;
        }

        static Object LoadFile(string file, Type wanted)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            Object asset;
            if (cache.TryGetValue(file, out asset))
                return wanted.IsInstanceOfType(asset) ? asset : null;
            string name = Path.GetFileNameWithoutExtension(file);
            switch (ext)
            {
                case ".xml":
                    asset = new TextAsset(File.ReadAllText(file));
                    break;
                case ".wav":
                    asset = new AudioClip(name);
                    break;
                case ".png":
                    Texture2D tex = Texture2D.FromPng(File.ReadAllBytes(file)) ?? new Texture2D(0, 0);
                    asset = Sprite.Create(tex, new Rect(0, 0, tex.w, tex.h), new Vector2(0.5f, 0.5f), 1f);
                    break;
                case ".ttf":
                    asset = new Font();
                    break;
                default:
                    return null;
            }
            asset.objName = name;
            cache[file] = asset;
            return wanted.IsInstanceOfType(asset) ? asset : null;
        }

        static bool IsDigit(char c) { return c >= '0' && c <= '9'; }

        // Digit runs compare by numeric value (then by length, so "01" follows "1"); other
        // characters by ordinal code.
        static int NaturalCompare(string a, string b)
        {
            int i = 0, j = 0;
            while (i < a.Length && j < b.Length)
            {
                if (IsDigit(a[i]) && IsDigit(b[j]))
                {
                    int si = i, sj = j;
                    while (i < a.Length && IsDigit(a[i])) i++;
                    while (j < b.Length && IsDigit(b[j])) j++;
                    string da = a.Substring(si, i - si).TrimStart('0'), db = b.Substring(sj, j - sj).TrimStart('0');
                    if (da.Length != db.Length) return da.Length - db.Length;
                    int c = string.CompareOrdinal(da, db);
                    if (c != 0) return c;
                    if (i - si != j - sj) return (i - si) - (j - sj);
                }
                else
                {
                    if (a[i] != b[j]) return a[i] - b[j];
                    i++; j++;
                }
            }
            return (a.Length - i) - (b.Length - j);
        }
    }
}
