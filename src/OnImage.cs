/*
 * Tracks a timed press on a UI element. Pointer down sets IsStart and records Time.time, and
 * IsStart clears on pointer up or once more than Ping seconds have passed.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class OnImage : MonoBehaviour,IPointerDownHandler,IPointerUpHandler,IPointerExitHandler,IPointerEnterHandler {
    public float Ping;
    private bool IsStart = false;
    private float LastTime = 0f;
	void Update () {
	    if(IsStart)
        {
            // With Ping at 0.5, a press still held at 0.6 seconds is cleared.
            if (Time.time - LastTime > Ping)
            {
                IsStart = false;
            }
        }
	}

    public void OnPointerDown(PointerEventData eventData)
    {
        LongPress(true);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if(IsStart)
        {
            IsStart = false;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
    }

    public void LongPress(bool bStart)
    {
        IsStart = bStart;
        LastTime = Time.time;
    }
}
