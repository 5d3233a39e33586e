/*
 * Shows a character speech bubble for a tutorial step, made of a portrait, a localized name, the
 * message text and an optional item image. Show places the bubble at a fraction of the parent's
 * height. If the bubble is already active, it fades every part out over half of
 * m_MessageAppearTime while scaling to 1.25, then swaps the text, moves and fades back in. If it
 * is inactive, it is positioned at once, its alphas are zeroed, and it is activated and faded in.
 * After the text is set, CustomFormatter draws a background behind a bracketed word when the text
 * holds the sprite tag. Hide fades everything out and deactivates the object.
 */
using System;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TutorialMessage : MonoBehaviour {
	public Quests.CitizenName m_Character;
	public Image m_CharacterIcon;
	public TextMeshProUGUI m_Message;
	public Text m_CharacterName;
	public Image m_CharacterNameBackground;
	public Image widget;
	public Image tailWidget;
	[SerializeField] Image m_thingRoot;
	public Image m_thingImage;
	/// <summary>
	/// Set to true at the end of Show and to false at the start of Hide's fade, not when the tweens
	/// finish.
	/// </summary>
	[NonSerialized] public bool m_IsDisplaying;
	public float m_MessageAppearTime = 0.6f;
	
	
	[SerializeField, Tooltip("Image formater Background")] Image _backGround;
	/// <summary>
	/// Only text containing this tag gets the bracket formatting in CustomFormatter.
	/// </summary>
	string _iconTag = "<sprite=0>";
	/// <summary>
	/// The opening and closing tags that CustomFormatter substitutes for '[' and ']'.
	/// </summary>
	string _richText = "<color=white><size=30><material=A_FuturaRoundDemiOutLine><b>";
	string _richText2 = "</color></size></material></b>";
	/// <summary>
	/// Text applied by the context-menu Test method.
	/// </summary>
	string _test = string.Empty;

	public void Show(string messageTerm, float verticalPositionPercent, float deltaXPx = 0f, bool isTerm = true, string m_thingName = "") {
		// For example, a parent 800 high with verticalPositionPercent 0.25 gives -(200 - 400) =
		// 200, and 0.5 gives 0, the vertical centre.
		float uiHeight = ((RectTransform)transform.parent).rect.size.y;
		float yPosition = -(verticalPositionPercent * uiHeight - uiHeight / 2);

		m_CharacterName.text = LocalizationManager.GetTermTranslation(m_Character.ToString());
		// Loads the portrait from the Resources folder path Characters/ followed by the enum name.
		m_CharacterIcon.sprite = Resources.Load<Sprite>(string.Format("Characters/{0}", m_Character.ToString()));

		// Resets the bubble's right offset; it is set to (82, 0) again only when a thing name is
		// given.
		widget.rectTransform.offsetMax = Vector2.zero;
		// Hidden by default; CustomFormatter turns it back on only for text containing the icon
		// tag.
		_backGround.gameObject.SetActive(false);
		if(gameObject.activeSelf) {
			Tween.Scale(gameObject, this.m_MessageAppearTime / 2, 0).To(1.25f, 1.25f).RealTime.Start();
			TweenUUI.TextOpacity(m_CharacterName, this.m_MessageAppearTime / 2, 0).To(0).RealTime.Start();
			TweenUUI.ImageOpacity(m_CharacterNameBackground, this.m_MessageAppearTime / 2, 0).To(0).RealTime.Start();
			TweenUUI.ImageOpacity(m_CharacterIcon, this.m_MessageAppearTime / 2, 0).To(0).RealTime.Start();
			TweenUUI.ImageOpacity(m_thingImage, this.m_MessageAppearTime / 2, 0).To(0).RealTime.Start();
			TweenUUI.ImageOpacity(m_thingRoot, this.m_MessageAppearTime / 2, 0).To(0).RealTime.Start();
			TweenUUI.TextOpacity(m_Message, this.m_MessageAppearTime / 2, 0).To(0).RealTime.Start();
			TweenUUI.ImageOpacity(tailWidget, this.m_MessageAppearTime / 2, 0).To(0).RealTime.Start();
			TweenUUI.ImageOpacity(_backGround, this.m_MessageAppearTime / 2, 0).To(0).RealTime.Start();
			
			// The text swap waits for this fade to complete, so the new message never shows before
			// the old one has faded.
			TweenUUI.ImageOpacity(widget, this.m_MessageAppearTime / 2, 0).To(0).
			OnComplete(() => {
				if (isTerm) {
					m_Message.text = LocalizationManager.GetTermTranslation(messageTerm);
				}
				else {
					m_Message.text = messageTerm;
				}
				// CustomFormatter measures the text as it stands, then writes the rich-text
				// version into m_Message itself.
				CustomFormatter(m_Message.text);
				Tween.Scale(gameObject, this.m_MessageAppearTime / 2, 0).To(1, 1).RealTime.Start();
				Tween.Move(this, this.m_MessageAppearTime / 2, 0).To(deltaXPx, yPosition).RealTime.Start();
				TweenUUI.TextOpacity(m_CharacterName, this.m_MessageAppearTime / 2, 0).To(1).RealTime.Start();
				TweenUUI.ImageOpacity(m_CharacterNameBackground, this.m_MessageAppearTime / 2, 0).To(1).RealTime.Start();
				TweenUUI.ImageOpacity(m_CharacterIcon, this.m_MessageAppearTime / 2, 0).To(1).RealTime.Start();
				TweenUUI.TextOpacity(m_Message, this.m_MessageAppearTime / 2, 0).To(1).RealTime.Start();
				TweenUUI.ImageOpacity(tailWidget, this.m_MessageAppearTime / 2, 0).To(1).RealTime.Start();
				TweenUUI.ImageOpacity(_backGround, this.m_MessageAppearTime / 2, 0).To(0.3f).RealTime.Start();
				TweenUUI.ImageOpacity(widget, this.m_MessageAppearTime / 2, 0).To(1).RealTime.Start();
				// Only the emptiness of m_thingName is used; it widens the bubble and reveals the
				// item image.
				if (!string.IsNullOrEmpty(m_thingName)) {
					widget.rectTransform.offsetMax = new Vector2(82f, 0f);
					TweenUUI.ImageOpacity(m_thingImage, this.m_MessageAppearTime / 2, 0).To(1).RealTime.Start();
					TweenUUI.ImageOpacity(m_thingRoot, this.m_MessageAppearTime / 2, 0).To(1).RealTime.Start();
				}
				
			}).RealTime.Start();
		}
		else {
			// When the bubble is inactive there is nothing to fade out, so scale and position are
			// set immediately.
			transform.localScale = Vector3.one;
			transform.localPosition = new Vector3(deltaXPx, yPosition);

			// Each alpha is zeroed and each RGB kept, so the fades below start from fully
			// transparent.
			m_Message.color = new Color(m_Message.color.r, m_Message.color.g, m_Message.color.b, 0);
			m_CharacterName.color = new Color(m_CharacterName.color.r, m_CharacterName.color.g, m_CharacterName.color.b, 0);
			m_CharacterNameBackground.color = new Color(m_CharacterNameBackground.color.r, m_CharacterNameBackground.color.g, m_CharacterNameBackground.color.b, 0);
			m_CharacterIcon.color = new Color(m_CharacterIcon.color.r, m_CharacterIcon.color.g, m_CharacterIcon.color.b, 0);
			tailWidget.color = new Color(tailWidget.color.r, tailWidget.color.g, tailWidget.color.b, 0);
			widget.color = new Color(widget.color.r, widget.color.g, widget.color.b, 0);
			m_thingImage.color = new Color(m_thingImage.color.r, m_thingImage.color.g, m_thingImage.color.b, 0);
			m_thingRoot.color = new Color(m_thingRoot.color.r, m_thingRoot.color.g, m_thingRoot.color.b, 0);

		
			gameObject.SetActive(true);
			if (isTerm) {
				m_Message.text = LocalizationManager.GetTermTranslation(messageTerm);
			}
			else {
				m_Message.text = messageTerm;
			}
			CustomFormatter(m_Message.text);
			
			TweenUUI.TextOpacity(m_CharacterName, this.m_MessageAppearTime, 0).From(0).To(1).RealTime.Start();
			TweenUUI.ImageOpacity(m_CharacterNameBackground, this.m_MessageAppearTime, 0).To(1).RealTime.Start();
			TweenUUI.ImageOpacity(m_CharacterIcon, this.m_MessageAppearTime, 0).To(1).RealTime.Start();
			TweenUUI.TextOpacity(m_Message, this.m_MessageAppearTime, 0).From(0).To(1).RealTime.Start();
			TweenUUI.ImageOpacity(tailWidget, this.m_MessageAppearTime, 0).To(1).RealTime.Start();
			TweenUUI.ImageOpacity(_backGround, this.m_MessageAppearTime, 0).To(0.3f).RealTime.Start();
			TweenUUI.ImageOpacity(widget, this.m_MessageAppearTime, 0).From(0).To(1).RealTime.Start();
			
			if (!string.IsNullOrEmpty(m_thingName)) {
				widget.rectTransform.offsetMax = new Vector2(82f, 0f);
				// The item parts fade in over half the time the rest of the bubble takes.
				TweenUUI.ImageOpacity(m_thingImage, this.m_MessageAppearTime / 2, 0).To(1).RealTime.Start();
				TweenUUI.ImageOpacity(m_thingRoot, this.m_MessageAppearTime / 2, 0).To(1).RealTime.Start();
			}
		}

		this.m_IsDisplaying = true;
	}

	/// <summary>
	/// Sets the speaker first, so the name and portrait lookups in the other overload use it.
	/// </summary>
	public void Show(Quests.CitizenName character, string messageTerm, float verticalPositionPercent, float deltaXPx = 0f, bool isTerm = true, string m_thingName = "") {
		this.m_Character = character;
		Show(messageTerm, verticalPositionPercent, deltaXPx, isTerm, m_thingName);
	}

	/// <summary>
	/// Only the first '[' and first ']' decide where the background goes, while Replace turns every
	/// bracket into tags. The background and text get their own canvases on the same sorting layer,
	/// with the text ordered above the background.
	/// </summary>
	void CustomFormatter(string text) {
		if (text.IndexOf(_iconTag, StringComparison.Ordinal) != -1) {
			_backGround.gameObject.SetActive(true);

			Canvas canvas = _backGround.gameObject.GetComponent<Canvas>();
			if (canvas == null) canvas = _backGround.gameObject.AddComponent<Canvas>();
			canvas.overrideSorting = true;
			canvas.sortingLayerID = 4;
			canvas.sortingOrder = 1;

			Canvas textCanvas = m_Message.gameObject.GetComponent<Canvas>();
			if (textCanvas == null) textCanvas = m_Message.gameObject.AddComponent<Canvas>();
			textCanvas.overrideSorting = true;
			textCanvas.sortingLayerID = 4;
			textCanvas.sortingOrder = 2;

			// Both indexes come from the bracketed text, before any replacement.
			int endIndex = text.IndexOf("]");
			int startIndex = text.IndexOf("[");
			
			// Replacement changes only the local copy; m_Message still shows brackets while it is
			// measured below.
			text = text.Replace("]", _richText2);
			text = text.Replace("[", _richText);

			// Rebuilds the text geometry so the letter positions read next match the current text.
			m_Message.ForceMeshUpdate();
			
			RectTransform rt = _backGround.GetComponent<RectTransform>();
			// With '[' at 5, ']' at 20 and a 10-character tag, the second argument is 20 - 10 + 1
			// = 11.
			float wordSize = Misc.GetWordSize(m_Message, startIndex, endIndex - _iconTag.Length + 1);
			rt.sizeDelta = new Vector2(wordSize, rt.rect.height);

			Vector3 a = Misc.GetLetterPosition(m_Message, startIndex);
			int i = Misc.FindNextCharIndex(m_Message, startIndex);
			Vector3 b = Misc.GetLetterPosition(m_Message, i);
			// x is the first bracket's letter x plus half the new width; y comes from the next
			// character found after it.
			rt.anchoredPosition = new Vector2(a.x + rt.rect.width / 2, b.y);
			// Assigned last, so every measurement above used the bracketed text.
			m_Message.text = text;
		}
	}

	/// <summary>
	/// Runs from the editor context menu to try the formatter on _test.
	/// </summary>
	[ContextMenu("text")]
	public void Test() {
		m_Message.text = _test; 
		CustomFormatter(_test);
	}

	public void Hide() {
		TweenUUI.TextOpacity(m_CharacterName, this.m_MessageAppearTime, 0).To(0).RealTime.Start();
		TweenUUI.ImageOpacity(m_CharacterNameBackground, this.m_MessageAppearTime, 0).To(0).RealTime.Start();
		TweenUUI.ImageOpacity(m_CharacterIcon, this.m_MessageAppearTime, 0).To(0).RealTime.Start();
		TweenUUI.ImageOpacity(m_thingImage, this.m_MessageAppearTime, 0).To(0).RealTime.Start();
		TweenUUI.ImageOpacity(m_thingRoot, this.m_MessageAppearTime, 0).To(0).RealTime.Start();
		TweenUUI.TextOpacity(m_Message, this.m_MessageAppearTime, 0).To(0).RealTime.Start();
		TweenUUI.ImageOpacity(tailWidget, this.m_MessageAppearTime, 0).To(0).RealTime.Start();
		TweenUUI.ImageOpacity(_backGround, this.m_MessageAppearTime, 0).To(0).RealTime.Start();
		
		TweenUUI.ImageOpacity(widget, this.m_MessageAppearTime, 0).To(0).
		OnComplete(() => gameObject.SetActive(false)).RealTime.Start();
		
		m_IsDisplaying = false;
		
	}
}
