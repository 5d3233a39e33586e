/*
 * Animates a pointer arrow next to a UI Image. Highlight stores the target, side and offsets, then
 * Continue fades the arrow in, places and rotates it beside the target, and starts a ping-pong bob
 * plus a scale pulse. Pause fades the arrow out and deactivates its object, and Hide also drops
 * the target.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialArrow : MonoBehaviour
{
    public Transform start;
    public Transform end;
    public Image arrow;

    public enum Side
    {
        Bottom,
        Top,
        Left,
        Right,
        RigthRoot,
        TopRoot
    }

    private Vector3 fromPosition;
    private Vector3 toPosition;
    /// <summary>
    /// Base scale applied before the pulse tween, which then swings between 1.6 and 2.4.
    /// </summary>
    const float kScale = 2.0f;
    public bool IsRunning { get { return m_IsRunning; } }

    private bool m_IsRunning;

    private Image m_HighlightedWidget;
    private Side m_Side;
    private int m_ArrowDeltaX;
    private int m_ArrowDeltaY;

    public void Highlight(Image highlightedWidget, Side side = Side.Top, int arrowDeltaX = 0, int arrowDeltaY = 0, float scale = 1f)
    {
        m_HighlightedWidget = highlightedWidget;
        m_Side = side;
        m_ArrowDeltaX = arrowDeltaX;
        m_ArrowDeltaY = arrowDeltaY;
        transform.localScale = Vector3.one * scale;
        Continue();
    }

    public void Pause()
    {

        // The fade-out runs only when the arrow is visible. Otherwise only the running flag is
        // cleared and the object is left as it is.
        if (arrow.gameObject.activeInHierarchy)
        {
            Tween.Stop(arrow);
            iTween.Stop(arrow.gameObject);
            TweenUUI.ImageOpacity(arrow, 0.3f, 0f).From(1f).To(0f).OnComplete(() => gameObject.SetActive(false)).RealTime.Start();
        }

        m_IsRunning = false;
    }

    private void Continue()
    {
        m_IsRunning = true;

        Tween.Stop(arrow);
        iTween.Stop(arrow.gameObject);

        gameObject.SetActive(true);
        // Alpha is set to zero first, so the 0.3 s fade from 0 to 1 starts from an invisible
        // arrow.
        Color c = arrow.color;
        c.a = 0;
        arrow.color = c;

        TweenUUI.ImageOpacity(arrow, 0.3f, 0f).From(0f).To(1f).RealTime.Start();

        float angle = 0;
        Vector3 delta = Vector3.zero;
        // The arrow sits 35 units past the widget's edge on the chosen side. For example, Top with
        // a 100-high widget gives delta.y = 85 and angle -90. RigthRoot and TopRoot have no case,
        // so they keep angle 0 and no edge offset.
        switch (m_Side)
        {
            case Side.Top:
                angle = -90.0f;
                delta.y = m_HighlightedWidget.rectTransform.rect.height / 2 + 35;
                break;
            case Side.Bottom:
                angle = 90.0f;
                delta.y = -m_HighlightedWidget.rectTransform.rect.height / 2 - 35;
                break;
            case Side.Right:
                angle = 180.0f;
                delta.x = m_HighlightedWidget.rectTransform.rect.width / 2 + 35;
                break;
            case Side.Left:
                angle = 0.0f;
                delta.x = -m_HighlightedWidget.rectTransform.rect.width / 2 - 35;
                break;
        }

        delta += new Vector3(m_ArrowDeltaX, m_ArrowDeltaY);

        Vector3 pos = m_HighlightedWidget.transform.position;
        Transform arrowTransform = arrow.transform;
        arrowTransform.position = pos;
        // The world position is copied first and the offset is then added in local space, so all
        // deltas are in the parent's local units.
        Vector3 currentPos = arrowTransform.localPosition + delta;
        arrowTransform.localPosition = currentPos;

        arrowTransform.localScale = Vector3.one * kScale;

        arrowTransform.localEulerAngles = new Vector3(0, 0, angle);

        Vector3 movingDelta = Vector3.zero;

        // The bob moves 32 units toward the widget. Every side other than Top, Bottom and Right,
        // including both Root sides, moves +32 on x.
        if (m_Side == Side.Top)
        {
            movingDelta = new Vector3(0, -32, 0);
        }
        else if (m_Side == Side.Bottom)
        {
            movingDelta = new Vector3(0, 32, 0);
        }
        else if (m_Side == Side.Right)
        {
            movingDelta = new Vector3(-32, 0, 0);
        }
        else
        {
            movingDelta = new Vector3(32, 0, 0);
        }

        int direction = 0;

        var tween = Tween.Move(arrow, 1f, 0).To(currentPos + movingDelta);
        // Each ping-pong leg recomputes its endpoints from the widget's current position, so the
        // arrow follows a moving widget. The direction value alternates between 0 and 1 to choose
        // which end is the start.
        tween.PingPong.OnComplete(() =>
           {
               // Hide clears the target, so after Hide the callback exits without retargeting.
               if (m_HighlightedWidget == null)
                   return;

               arrowTransform.position = m_HighlightedWidget.transform.position;
               arrowTransform.localPosition += delta;

               if (direction == 0)
               {
                   arrowTransform.localPosition += movingDelta;
                   tween.From(arrowTransform.localPosition - movingDelta).To(arrowTransform.localPosition);
               }
               else if (direction == 1)
               {
                   tween.From(arrowTransform.localPosition).To(arrowTransform.localPosition + movingDelta);
               }

               direction = (direction + 1) % 2;
           }).Start();


        Tween.Scale(arrow, 1f, 0)
            .To(1.6f, 2.4f)
            .PingPong.Start();
    }

    public void Hide()
    {
        Pause();
        m_HighlightedWidget = null;
    }

    /// <summary>
    /// Stops both tween systems so that no animation keeps driving a disabled arrow.
    /// </summary>
    private void OnDisable()
    {
        Tween.Stop(arrow);
        iTween.Stop(arrow.gameObject);
    }
}
