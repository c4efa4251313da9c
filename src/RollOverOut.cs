using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Keeps over true while the pointer is on this object and calls change each time it enters or
/// leaves.
/// </summary>
public class RollOverOut : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
	
	public bool over;
	public UnityAction change;
	
	public void OnPointerEnter(PointerEventData eventData) {
		over = true;
		if (change != null) {
			change();
		}
	}
	
	public void OnPointerExit(PointerEventData eventData) {
		over = false;
		if (change != null) {
			change();
		}
	}
}
