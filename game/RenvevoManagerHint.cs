/*
 * Shows floating hint labels and a blocking spinner overlay, using DOTween for animation. Any code
 * can queue a message through the static EnqueueTask; Update on the scene instance dequeues one
 * per frame and animates it on a label taken from a pool, returning the label when its sequence
 * completes. The static spinner methods act on the single instance and do nothing before one has
 * woken.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class RenvevoManagerHint : MonoBehaviour
{
    /// <summary>
    /// Static so messages can be queued before any instance exists; they are shown once an
    /// instance's Update runs.
    /// </summary>
    static Queue<string> hintTasks = null;
    static RenvevoManagerHint instance = null;
    float fullHeight;
    public Text labelTemplate;
    public Image block;
    public Image symbol;
    bool isBusy;

    Queue<Text> poolLabel;

    public static void EnqueueTask(string _msg)
    {
        if (hintTasks == null)
        {
            hintTasks = new Queue<string>();
        }
        hintTasks.Enqueue(_msg);
    }

    public static void ShowConnectionWaiting()
	{
		if (instance == null) {
			return;
		}
		instance.block.gameObject.SetActive (true);
		instance.symbol.gameObject.SetActive (true);
		// Spins 360 degrees per second, repeating indefinitely until HideConnectionWaiting kills
		// the tween.
		instance.symbol.transform.DOLocalRotate(Vector3.forward * 360, 1f, RotateMode.FastBeyond360).SetLoops(-1);
    }

    public static void HideConnectionWaiting()
	{
		if (instance == null) {
			return;
		}
		instance.block.gameObject.SetActive (false);
		instance.symbol.transform.localEulerAngles = Vector3.zero;
        // Rotation is reset and the endless tween killed without completing it, so the next show
        // starts from zero.
        instance.symbol.transform.DOKill(false);
        instance.symbol.gameObject.SetActive(false);
    }

    void Awake()
    {
        instance = this;
        poolLabel = new Queue<Text>();
        // Pre-creates five labels; GetLabel adds more on demand, so the pool only grows.
        for (int i = 0; i < 5; i++)
        {
            GenLabel();
        }
		instance.block.gameObject.SetActive (false);
        isBusy = false;
    }

    void Start()
    {
        // Read in Start so the layout size is known; it sets how far hints rise.
        fullHeight = GetComponent<RectTransform>().rect.height;
    }

    void Update()
    {
        // Updates show one queued hint per frame without checking isBusy, so several hints can
        // animate at once, each on its own label.
        if (hintTasks != null && hintTasks.Count > 0)
        {
            ShowHint();
        }
    }

    void ShowHint(bool _moving = true)
    {
        isBusy = true;
        string _msg = hintTasks.Dequeue();
        Text _label = GetLabel();
        _label.text = _msg;
        _label.gameObject.SetActive(true);

        if (_moving)
        {
            Sequence _sq = DOTween.Sequence();
            // Moves the label to a quarter of the panel height over 1.5 s, e.g. 200 units for an
            // 800-unit panel.
            _sq.Append(_label.transform.DOLocalMoveY(fullHeight * 0.25f, 1.5f, false));
            // The fade starts at 1 s and lasts 0.4 s, so the label is invisible before the move
            // ends at 1.5 s.
            _sq.InsertCallback(1f, () => {
                _label.CrossFadeAlpha(0, 0.4f, true);
            });
            // Returns the label to the pool only after the whole sequence ends.
            _sq.onComplete = () => {
                RecycleLabel(_label);
                isBusy = false;
            };
            _sq.Play();
        }
    }

    Text GetLabel()
    {
        if (poolLabel.Count <= 0)
        {
            GenLabel();
        }
        return poolLabel.Dequeue();
    }

    void GenLabel()
    {
        Text _label = Instantiate(labelTemplate);
        _label.transform.parent = transform;
        _label.transform.localScale = Vector3.one;
        _label.name = "label_hint";
        poolLabel.Enqueue(_label);
    }

    void RecycleLabel(Text _label)
    {
        _label.text = string.Empty;
        Color _color = _label.color;
        _color.a = 1f;
        _label.color = _color;
        // CrossFadeAlpha works on the canvas renderer, so its alpha must be restored as well as
        // the text color's before reuse.
        _label.canvasRenderer.SetAlpha(1f);
        _label.transform.localPosition = Vector3.zero;
        _label.gameObject.SetActive(false);
        poolLabel.Enqueue(_label);
    }

}
