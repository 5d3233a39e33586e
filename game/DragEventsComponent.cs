/*
 * Reports the start, movement and end of a drag as UnityEvents that carry the screen position. The
 * input comes from EventSystem pointer callbacks when the object has a RectTransform, and from the
 * OnMouseDown/Drag/Up messages otherwise. The IsCanvas guards make these two paths exclusive, so
 * one drag is never reported twice. With DefaultMove set, the object also follows the pointer in
 * world space.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class DragEventsComponent
    : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{

    /// <summary>
    /// A concrete, non-generic subclass lets Unity serialize the event and show it in the
    /// inspector.
    /// </summary>
    public class DragUnityEvent : UnityEvent<DragEventsComponent, Vector2>
    {
    }

    public DragUnityEvent BeginDragEvent = new DragUnityEvent();
    public DragUnityEvent DragEvent = new DragUnityEvent();
    public DragUnityEvent EndDragEvent = new DragUnityEvent();

    public bool AllowDrag = true;
    public bool DefaultMove;
    public RectTransform rectTransform;
    public bool IsCanvas { get; private set; }

    protected void Awake()
    {
        this.rectTransform = transform as RectTransform;
        // This flag is fixed in Awake, so swapping the transform type later does not change which
        // input path is live.
        this.IsCanvas = this.transform is RectTransform;
    }
 
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!this.IsCanvas)
        {
            return;
        }

        this.BeginDragHandler(eventData.position);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!this.IsCanvas)
        {
            return;
        }

        this.DoDragHandler(eventData.position);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!this.IsCanvas)
        {
            return;
        }

        this.EndDragHandler(eventData.position);
    }

    public void OnMouseDown()
    {
        if (this.IsCanvas)
        {
            return;
        }

        this.BeginDragHandler(Input.mousePosition);
    }
    
    public void OnMouseDrag()
    {
        if (this.IsCanvas)
        {
            return;
        }

        this.DoDragHandler(Input.mousePosition);
    }

    public void OnMouseUp()
    {
        if (this.IsCanvas)
        {
            return;
        }

        this.EndDragHandler(Input.mousePosition);
    }

    protected virtual void BeginDragHandler(Vector3 mpos)
    {
        // The Vector3 converts implicitly to the event's Vector2 parameter, which drops z.
        this.BeginDragEvent.Invoke(this, mpos);
    }

    protected virtual void DoDragHandler(Vector3 mpos)
    {
        this.DragEvent.Invoke(this, mpos);

        if (this.DefaultMove)
        {
            // The input z is 0, so the point is taken at the camera's own depth. This follows the
            // pointer with an orthographic camera. z is then replaced so the object keeps its
            // depth.
            var pos = Camera.main.ScreenToWorldPoint(mpos);
            pos.z = this.transform.position.z;
            this.transform.position = pos;
        }
    }

    protected virtual void EndDragHandler(Vector3 mpos)
    {
        this.EndDragEvent.Invoke(this, mpos);
    }
}
