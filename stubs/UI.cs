// Stand-in for the engine's UI components, headless: Canvas, Graphic (Image, Text), Button with
// its click event and GraphicRaycaster keep their state (a SpriteState is taken and dropped);
// nothing is drawn.
// Adding a Canvas, Graphic or Button gives the object a RectTransform.
using UnityEngine.Events;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        internal override bool NeedsRectTransform { get { return true; } }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : Behaviour
    {
        internal Color col = Color.white;

        public Color color { get { CheckAlive(); return col; } set { CheckAlive(); col = value; } }

        public RectTransform rectTransform { get { CheckAlive(); return (RectTransform)go.tr; } }

        internal override bool NeedsRectTransform { get { return true; } }

        internal override void CopyState(Component src, Cloner cloner)
        {
            base.CopyState(src, cloner);
            col = ((Graphic)src).col;
        }
    }

    public class Image : Graphic
    {
        internal Sprite spr;

        public Sprite sprite { get { CheckAlive(); return spr; } set { CheckAlive(); spr = value; } }

        internal override void CopyState(Component src, Cloner cloner)
        {
            base.CopyState(src, cloner);
            spr = ((Image)src).spr;
        }
    }

    public class Text : Graphic
    {
        internal string content = "";
        internal Font fnt;
        internal int size = 14;

        public string text { get { CheckAlive(); return content; } set { CheckAlive(); content = value; } }
        public Font font { get { CheckAlive(); return fnt; } set { CheckAlive(); fnt = value; } }
        public int fontSize { get { CheckAlive(); return size; } set { CheckAlive(); size = value; } }
    }

    public struct SpriteState
    {
        public Sprite highlightedSprite { set { } }
        public Sprite pressedSprite { set { } }
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : UnityEvent { }

        internal Image img;
        internal ButtonClickedEvent click = new ButtonClickedEvent();
        internal bool canInteract = true;

        // The Image on the same object unless set.
        public Image image
        {
            get
            {
                CheckAlive();
                if (ReferenceEquals(img, null)) img = go.GetComponent<Image>();
                return img;
            }
            set { CheckAlive(); img = value; }
        }

        public ButtonClickedEvent onClick { get { CheckAlive(); return click; } }

        public bool interactable { get { CheckAlive(); return canInteract; } set { CheckAlive(); canInteract = value; } }

        public SpriteState spriteState { set { CheckAlive(); } }

        internal override bool NeedsRectTransform { get { return true; } }

        // Persistent listeners are copied (targets inside the copied hierarchy remapped);
        // runtime listeners are not.
        internal override void CopyState(Component src, Cloner cloner)
        {
            base.CopyState(src, cloner);
            Button s = (Button)src;
            img = (Image)cloner.Remap(s.img);
            canInteract = s.canInteract;
            click = new ButtonClickedEvent();
            click.CopyPersistentFrom(s.click, cloner);
        }
    }

    public class GraphicRaycaster : Behaviour
    {
    }
}
