// Stand-in for the engine's rendering types, headless: Camera, Renderer, SpriteRenderer,
// MeshRenderer, Material, Shader, GL and Gizmos keep their state and draw nothing.
// Camera.main rule: the first-created enabled Camera whose object is active in the scene and is
// named "Main Camera" (null if there is none).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        internal bool ortho;
        internal float orthoSize = 5f;
        internal float aspectValue = -1f;

        public static Camera main
        {
            get
            {
                foreach (Camera c in EngineHost.cameras)
                    if (!c.destroyed && c.isEnabled && c.go.objName == "Main Camera" && c.go.ActiveInHierarchy)
                        return c;
                return null;
            }
        }

        public bool orthographic { get { CheckAlive(); return ortho; } set { CheckAlive(); ortho = value; } }

        public float orthographicSize { get { CheckAlive(); return orthoSize; } set { CheckAlive(); orthoSize = value; } }

        // Screen width / height unless set.
        public float aspect
        {
            get { CheckAlive(); return aspectValue > 0 ? aspectValue : (float)Screen.width / Screen.height; }
            set { CheckAlive(); aspectValue = value; }
        }

        public Matrix4x4 projectionMatrix { get { CheckAlive(); return new Matrix4x4(); } }

        internal override void CopyState(Component src, Cloner cloner)
        {
            base.CopyState(src, cloner);
            Camera s = (Camera)src;
            ortho = s.ortho; orthoSize = s.orthoSize; aspectValue = s.aspectValue;
        }
    }

    public class Renderer : Component
    {
        internal bool isEnabled = true;
        internal string layerName = "Default";
        internal int order;
        internal Material mat;

        public bool enabled { get { CheckAlive(); return isEnabled; } set { CheckAlive(); isEnabled = value; } }
        public string sortingLayerName { get { CheckAlive(); return layerName; } set { CheckAlive(); layerName = value; } }
        public int sortingOrder { get { CheckAlive(); return order; } set { CheckAlive(); order = value; } }
        public Material material { get { CheckAlive(); return mat; } set { CheckAlive(); mat = value; } }

        internal override void CopyState(Component src, Cloner cloner)
        {
            Renderer s = (Renderer)src;
            isEnabled = s.isEnabled; layerName = s.layerName; order = s.order; mat = s.mat;
        }
    }

    public class SpriteRenderer : Renderer
    {
        internal Sprite spr;
        internal Color col = Color.white;
        internal bool flip;

        public Sprite sprite { get { CheckAlive(); return spr; } set { CheckAlive(); spr = value; } }
        public Color color { get { CheckAlive(); return col; } set { CheckAlive(); col = value; } }
        public bool flipX { get { CheckAlive(); return flip; } set { CheckAlive(); flip = value; } }

        internal override void CopyState(Component src, Cloner cloner)
        {
            base.CopyState(src, cloner);
            SpriteRenderer s = (SpriteRenderer)src;
            spr = s.spr; col = s.col; flip = s.flip;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

        Shader() { }

        // Never fails: any name gives a (shared) Shader of that name.
        public static Shader Find(string name)
        {
            Shader s;
            if (name == null) name = "";
            if (!found.TryGetValue(name, out s) || s.destroyed)
            {
                s = new Shader();
                s.objName = name;
                found[name] = s;
            }
            return s;
        }
    }

    public class Material : Object
    {
        public Shader shader;

        public Material(Shader shader)
        {
            this.shader = shader;
            if (!ReferenceEquals(shader, null)) objName = shader.objName;
        }

        public bool SetPass(int pass) { return true; }
    }

    // Immediate-mode drawing; nothing is drawn.
    public static class GL
    {
        public const int LINES = 1;
        public const int QUADS = 7;

        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadProjectionMatrix(Matrix4x4 mat) { }
        public static void Color(UnityEngine.Color c) { }
        public static void Begin(int mode) { }
        public static void Vertex(Vector3 v) { }
        public static void End() { }
    }

    // Editor-only drawing; nothing is drawn.
    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
