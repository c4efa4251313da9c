// Stand-in for the engine's rendering types, headless: Camera, Renderer, SpriteRenderer,
// MeshRenderer, Material, Shader, GL and Gizmos draw nothing and keep only what the game reads
// back (enabled, sprite).
// Camera.main rule: the first-created enabled Camera whose object is active in the scene and is
// named "Main Camera" (null if there is none).
namespace UnityEngine
{
    public class Camera : Behaviour
    {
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

        public bool orthographic { set { CheckAlive(); } }

        public float orthographicSize { set { CheckAlive(); } }

        public Matrix4x4 projectionMatrix { get { CheckAlive(); return new Matrix4x4(); } }
    }

    public class Renderer : Component
    {
        internal bool isEnabled = true;

        public bool enabled { get { CheckAlive(); return isEnabled; } set { CheckAlive(); isEnabled = value; } }
        public string sortingLayerName { set { CheckAlive(); } }
        public Material material { set { CheckAlive(); } }

        internal override void CopyState(Component src, Cloner cloner)
        {
            isEnabled = ((Renderer)src).isEnabled;
        }
    }

    public class SpriteRenderer : Renderer
    {
        internal Sprite spr;

        public Sprite sprite { get { CheckAlive(); return spr; } set { CheckAlive(); spr = value; } }
        public Color color { set { CheckAlive(); } }

        internal override void CopyState(Component src, Cloner cloner)
        {
            base.CopyState(src, cloner);
            spr = ((SpriteRenderer)src).spr;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Shader : Object
    {
        Shader() { }

        // Never fails.
        public static Shader Find(string name) { return new Shader(); }
    }

    public class Material : Object
    {
        public Material(Shader shader) { }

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
        public static Color color { set { } }

        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
