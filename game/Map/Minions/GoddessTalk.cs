/*
 * Shows goddess speech bubbles with phrases from stories supplied by CharacterPhrasesManager. A
 * click shows the next phrase of the current story, fetching a new one when it runs out. The first
 * click also plays the appear animation and spawns a stop-talk touch catcher. Each click schedules
 * Hide so the bubble is gone 5 s later, and repeated clicks restart that timer. Hide fades the
 * bubble, destroys the catcher and drops the story, so the next click starts a new one.
 * m_IsAppearing and m_IsHiding block clicks while animations run.
 */
using Game.Windows.UnityGui;
using I2.Loc;
using Map.MapObjectHUD;
using Quests;
using UnityEngine;

namespace Map.Minions
{
	public class GoddessTalk : MonoBehaviour
	{
		private const CitizenName m_GoddessName = CitizenName.Goddess;
		private const float m_PhraseAppearAnimationDuration = 0.13f;
		private const float m_PhraseDemonstrationDuration = 5.0f;
		private const float m_PhraseHideAnimationDuration = 0.33f;
		private const float m_Height = 1.0f;

		[SerializeField]
		private PopupTalkTouch m_PopupTalkPrefab;
		private PopupTalkTouch m_PopupTalkInstance;
		private GoddessStopTalkTouch m_StopTalkTouchInstance;

		private bool m_IsAppearing = false;
		private bool m_IsHiding = false;
		private bool m_IsTalking = false;

		private CharacterPhrasesPuzzleQuestCharacterStory m_Story;
		private int m_CurrentMessage = -1;

		private MapObject m_Building;

		public bool IsTalking { get { return this.m_IsTalking; } }

		/// <summary>
		/// On first access this creates the building's HUD, repositions HUDs, instantiates the
		/// popup under hudsTransform and lifts it to m_Height.
		/// </summary>
		public PopupTalkTouch PopupTalkInstance {
			get {
				if (this.m_PopupTalkInstance == null)
				{
					this.m_Building.CreateHUD(string.Empty);
					MapObjectHUD.Base.RepositionHUDs(this.m_Building);

					this.m_PopupTalkInstance = Instantiate(this.m_PopupTalkPrefab, this.m_Building.hudsTransform);

					Vector3 localPos = this.m_PopupTalkInstance.transform.localPosition;
					localPos.y = m_Height;
					this.m_PopupTalkInstance.transform.localPosition = localPos;
				}
				return this.m_PopupTalkInstance;
			}
		}

		/// <summary>
		/// Created as the building's first child. Hide destroys it, so the next access builds a new
		/// one.
		/// </summary>
		public GoddessStopTalkTouch StopTalkTouchInstance {
			get {
				if (this.m_StopTalkTouchInstance == null)
				{
					this.m_StopTalkTouchInstance = Instantiate(Singleton<SpecialCitizensController>.Instance.m_GoddessStopTalkTouchPrefab, this.m_Building.transform);
					this.m_StopTalkTouchInstance.transform.SetSiblingIndex(0);
				}
				return this.m_StopTalkTouchInstance;
			}
		}

		private void Start()
		{
			// m_Building must be set before PopupTalkInstance is touched, since its getter builds
			// the popup under this building.
			m_Building = GetComponent<MapObject>();
            this.PopupTalkInstance.SetCallback(this.OnClick);
		}

		private void LateUpdate()
		{
			if (this.PopupTalkInstance.gameObject.activeInHierarchy)
			{
				// While the popup is shown, the HUD scale follows the map zoom each frame.
				this.m_Building.hudsTransform.localScale = this.m_Building.map.mapPanZoom.GetObjectsScale();
			}
		}

		public void OnClick()
		{
			// Ignored in the alien state, when talks are switched off, and while the bubble is
			// animating in or out.
			if (Game.State.current.isAlien || Singleton<CharacterPhrasesManager>.Instance.DontShowTalks || this.m_IsAppearing ||
				this.m_IsHiding)
			{
				return;
			}

			this.SetPhrase();
            Singleton<CharacterPhrasesManager>.Instance.SetTalkingGoddess(this);

			// With no story available nothing is shown, though this goddess is already registered
			// as the talking one.
			if (this.m_Story == null)
			{
				return;
			}

			this.m_IsTalking = true;

			// Cancels the pending hide so the timer below starts over.
			Tween.Stop(this, "hideDelay");

			if (!this.PopupTalkInstance.gameObject.activeInHierarchy)
			{
				this.m_IsAppearing = true;
				this.PrepareLayersAndAlpha();

				this.PopupTalkInstance.Animator.SetTrigger("Dialog_popup");

				Tween.Delay(m_PhraseAppearAnimationDuration, () => { this.m_IsAppearing = false; }).Tags("appear").Target(this).Start();

				this.StopTalkTouchInstance.gameObject.SetActive(true);
				this.StopTalkTouchInstance.SetTalkingGoddess(this);
			}

			// 5.0 - 0.33 = 4.67 s, so the fade animation ends 5 s after the click.
			Tween.Delay(m_PhraseDemonstrationDuration - m_PhraseHideAnimationDuration, this.Hide).Tags("hideDelay").Target(this).Start();
		}

		/// <summary>
		/// Example: a 3-phrase story shows indices 0, 1 and 2, and the next call fetches a new
		/// story and restarts at 0.
		/// </summary>
		private void SetPhrase()
		{
			if (this.m_Story != null)
			{
				this.m_CurrentMessage++;
				if (this.m_CurrentMessage >= this.m_Story.m_Phrases.Count)
				{
					this.GetNewStory();
					this.m_CurrentMessage = 0;
				}
			}
			else
			{
				this.GetNewStory();
				this.m_CurrentMessage = 0;
			}

			if (this.m_Story != null)
			{
				string phraseText;
                if (LocalizationManager.TryGetTranslation(this.m_Story.m_Phrases[this.m_CurrentMessage].m_LocalizationId, out phraseText))
				{
                    this.PopupTalkInstance.m_Phrase.text = phraseText;
				}
				else
				{
                    // A missing translation shows the alert_no_phrase term instead.
                    this.PopupTalkInstance.m_Phrase.text = LocalizationManager.GetTermTranslation("alert_no_phrase");
				}
			}
		}

		private void GetNewStory()
		{
			this.m_Story = Singleton<CharacterPhrasesManager>.Instance.GetNewStory(m_GoddessName);
		}

		public void ShutUp()
		{
			if (this.m_IsTalking)
			{
				this.Hide();
			}
		}

		/// <summary>
		/// Drops a moving object unless it was just created and unselects any selected object. The
		/// text goes one layer above the cloud sprites so the phrase draws over the bubble.
		/// </summary>
		private void PrepareLayersAndAlpha()
		{
			Map map = Map.Instance;
			if (map.MapObjectsController.movingObject != null && !map.MapObjectsController.movingObject.newCreated)
			{
				map.MapObjectsController.movingObject.move.Drop(false);
			}
			if (map.MapObjectsController.selectedObject != null)
			{
				map.MapObjectsController.selectedObject.select.UnSelect();
			}

            this.PopupTalkInstance.m_Phrase.alpha = 0.0f;
			int layer = Singleton<SpecialCitizensController>.Instance.LayersController.GetLayerForCitizenTalk();
            this.PopupTalkInstance.m_Phrase.sortingOrder = layer + 1;
            TMPro.TMP_SubMesh subMesh = this.PopupTalkInstance.m_Phrase.GetComponentInChildren<TMPro.TMP_SubMesh>(true);
            if (subMesh != null)
                subMesh.renderer.sortingOrder = (layer + 1);

            foreach (tk2dSprite cloudSprite in this.PopupTalkInstance.m_CloudAnimationGO.transform.GetComponentsInChildren<tk2dSprite>()) {
                cloudSprite.SortingOrder = layer;
            }

            this.PopupTalkInstance.gameObject.SetActive(true);
        }

		private void Hide()
		{
			this.m_IsTalking = false;
            this.m_IsHiding = true;

            this.PopupTalkInstance.Animator.SetTrigger("Dialog_fade");
			// The catcher is destroyed right away, while the popup is only deactivated after the
			// fade.
			GameObject.Destroy(this.StopTalkTouchInstance.gameObject);

            Tween.Delay(m_PhraseHideAnimationDuration, () => {
                this.m_IsHiding = false;
                this.PopupTalkInstance.gameObject.SetActive(false);
            }).Tags("hide").Target(this).Start();

			// Dropping the story makes the next OnClick fetch a new story instead of continuing.
			this.m_Story = null;
			this.m_CurrentMessage = -1;
		}

		/// <summary>
		/// Unlike OnClick this skips the appear trigger and the animation guards, and waits the
		/// full 5 s before Hide.
		/// </summary>
		public void ShowConditionPhrase(string phrase)
		{
            this.PopupTalkInstance.m_Phrase.text = phrase;
            Singleton<CharacterPhrasesManager>.Instance.SetTalkingGoddess(this);

			this.m_IsTalking = true;

			Tween.Stop(this, "hideDelay");

			this.PrepareLayersAndAlpha();

			Tween.Delay(m_PhraseDemonstrationDuration, this.Hide).Tags("hideDelay").Target(this).Start();

			this.StopTalkTouchInstance.gameObject.SetActive(true);
			this.StopTalkTouchInstance.SetTalkingGoddess(this);
		}
	}
}
