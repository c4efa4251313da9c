// Stand-in for the engine's asset types: Sprite, Texture2D, TextAsset, Font (AudioClip is in
// Audio.cs). Sizes are in pixels; sprite bounds are in world units (pixels / pixelsPerUnit).
namespace UnityEngine
{
    public enum FilterMode { Point = 0 }

    public class Texture2D : Object
    {
        internal int w, h;

        public Texture2D(int width, int height) { w = width; h = height; }

        public int width { get { CheckAlive(); return w; } }
        public int height { get { CheckAlive(); return h; } }
        public FilterMode filterMode { set { } }

        // Size from a PNG's IHDR header, or null if the bytes are not a PNG.
        internal static Texture2D FromPng(byte[] data)
        {
            if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != (byte)'P' || data[2] != (byte)'N' || data[3] != (byte)'G')
                return null;
            int width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            int height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return new Texture2D(width, height);
        }
    }

    public class Sprite : Object
    {
        internal Rect r;
        internal Vector2 pivotPx;
        internal float ppu;

        Sprite() { }

        // pivot is normalized (0.5, 0.5 = centre).
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            Sprite s = new Sprite();
            s.r = rect;
            s.pivotPx = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            s.ppu = pixelsPerUnit;
            return s;
        }

        public Rect rect { get { CheckAlive(); return r; } }

        // Local bounds: size = rect size / ppu, min = -pivot / ppu.
        public Bounds bounds
        {
            get
            {
                CheckAlive();
                Vector3 size = new Vector3(r.width / ppu, r.height / ppu, 0);
                Vector3 min = new Vector3(-pivotPx.x / ppu, -pivotPx.y / ppu, 0);
                return new Bounds(min + size * 0.5f, size);
            }
        }
    }

    public class TextAsset : Object
    {
        internal string content;

        public TextAsset(string text) { content = text ?? ""; }

        public string text { get { CheckAlive(); return content; } }
    }

    public class Font : Object
    {
    }
}
