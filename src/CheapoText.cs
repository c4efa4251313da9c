/*
 * Adds a uGUI Text child to a UI object, sized like the target's RectTransform and placed at its
 * local origin. The Arial font is loaded from Resources on first use and cached in a static field
 * that every later call shares.
 */
using UnityEngine;
using UnityEngine.UI;

public class CheapoText
{
    static public Font font;

    static public void AddTo(GameObject target, string msg)
    {
        AddTo(target, msg, Color.black, 11);
    }
    static public void AddTo(GameObject target, string msg, Color col, int fontSize=11)
    {
        var t = target.GetComponent<RectTransform>();

        // Only objects with a RectTransform are accepted; any other target is logged and left
        // unchanged.
        if(t == null) {
            Debug.Log(target + " is not a UnityEngine.UI object - cannot add CheapoText");
            return;
        }
        
        if(font == null)
            font = (Font)Resources.Load("arial");

        var gObj = new GameObject("textObj");
        var gTransform = gObj.transform;
        gTransform.parent = target.transform;
        gTransform.localPosition = new Vector3();

        var textComponent = gObj.AddComponent<Text>();
        var textRect = gObj.GetComponent<RectTransform>();
        textRect.sizeDelta = t.sizeDelta;

        textComponent.fontSize = fontSize;
        textComponent.color = col;
        textComponent.font = font;
        textComponent.text = msg;
    }
}
