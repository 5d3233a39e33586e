// Stand-in for NGUI's UICamera: the event camera's input switches and the static state of the touch being processed (set by whoever feeds input).
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public class MouseOrTouch
    {
        public Vector2 pos;
        public Vector2 delta;
        public Vector2 totalDelta;
        public GameObject current;
        public GameObject pressed;
    }

    // Every UICamera alive, in creation order.
    public static List<UICamera> list = new List<UICamera>();
    public static Camera currentCamera;
    public static MouseOrTouch currentTouch;
    public static int currentTouchID = -1;

    public bool useMouse = true;
    public bool useTouch = true;
    public bool ignoreDrag;
    public bool ignoreMapClick;

    void Awake() { if (!list.Contains(this)) list.Add(this); }
    void OnDestroy() { list.Remove(this); }
}
