using UnityEngine;
using System;
using I2.Loc;
using Game;

namespace Map.Minions
{
	/// <summary>
	/// Used to represent phrase talk behaviour of the ScenarioCitizen.
	/// </summary>
	public class ScenarioCitizenTalk : MonoBehaviour
	{
		/// <summary>
		/// Talk bubble appear animation duration.
		/// </summary>
		private const float m_PhraseAppearAnimationDuration = 0.13f;
		/// <summary>
		/// Talk bubble demonstration duration.
		/// </summary>
		private const float m_PhraseDemonstrationDuration = 5.0f;
		/// <summary>
		/// Talk bubble hide animation duration.
		/// </summary>
		private const float m_PhraseHideAnimationDuration = 0.33f;

		/// <summary>
		/// Character that is speaking.
		/// </summary>
		[SerializeField]
		private ScenarioCitizen m_Character;
		/// <summary>
		/// Map instance reference. Used to drop moving objects and unselect selected objects.
		/// </summary>
		private Map m_Map;

		/// <summary>
		/// Talk puff appear animation playing flag.
		/// </summary>
		private bool m_IsAppearing;
		/// <summary>
		/// Talk puff hide animation playing flag.
		/// </summary>
		private bool m_IsHiding;
		/// <summary>
		/// Is talking flag. Represents if character is talking. It's possible to hide character talking bubble by someone else.
		/// </summary>
		private bool m_IsTalking;

		/// <summary>
		/// Instantiated talk bubble prefab version.
		/// </summary>
		private PopupTalkTouch m_PopupTalkInstance;
		/// <summary>
		/// Instantiated stop talk object prefab version.
		/// </summary>
		private StopTalkTouch m_StopTalkTouchInstance;

		/// <summary>
		/// Current message number used for current citizen chattering.
		/// </summary>
		private int m_CurrentMessage = -1;
		/// <summary>
		/// Current dialog that is being chattered by character.
		/// </summary>
		private CharacterPhrasesPuzzleQuestCharacterStory m_Story;

		/// <summary>
		/// Gets a value indicating whether this <see cref="Map.Minions.ScenarioCitizenTalk"/> is talking.
		/// </summary>
		public bool IsTalking { get { return m_IsTalking; } }

		/// <summary>
		/// Gets the map instance reference.
		/// </summary>
		/// <value>The map instance.</value>
		private Map MapInstance
		{
			get
			{
				if (m_Map == null)
				{
					m_Map = Singleton<Map>.Instance;
				}

				return m_Map;
			}
		}

		/// <summary>
		/// Talk bubble prefab version.
		/// </summary>
		/// <value>The popup talk instance.</value>
		public PopupTalkTouch PopupTalkInstance
		{
			get
			{
				if (m_PopupTalkInstance == null)
				{
					// Mirrors ScenarioCitizen.CreatePopupsContainer, so talk and quest bubbles
					// share one container whichever side creates it first.
					if (m_Character.m_PopupsTransform == null)
					{
						m_Character.m_PopupsTransform = new GameObject("popups").transform;
						m_Character.m_PopupsTransform.SetParent(this.transform);
						m_Character.m_PopupsTransform.localPosition = new Vector3(0f, m_Character.m_PopupsHeight, 0f);
						m_Character.m_PopupsTransform.localScale = Vector3.one;
					}

					m_PopupTalkInstance = Instantiate<PopupTalkTouch>(Singleton<SpecialCitizensController>.Instance.m_PopupTalkPrefab, m_Character.m_PopupsTransform);
				}

				return m_PopupTalkInstance;
			}
		}
		
		/// <summary>
		/// Stop talk button prefab version.
		/// </summary>
		/// <value>The stop talk touch instance.</value>
		public StopTalkTouch StopTalkTouchInstance
		{
			get
			{
				if (m_StopTalkTouchInstance == null)
				{
					// Parented to the character. Hide destroys it, and because a destroyed Unity
					// object compares equal to null, the next access instantiates a fresh one.
					m_StopTalkTouchInstance = Instantiate<StopTalkTouch>(Singleton<SpecialCitizensController>.Instance.m_StopTalkTouchPrefab, m_Character.transform);
				}

				return m_StopTalkTouchInstance;
			}
		}

		private void Awake()
		{
			// Tapping the talk bubble behaves like tapping the character and advances to the next
			// phrase.
			PopupTalkInstance.SetCallback(this.OnClick);
		}

		/// <summary>
		/// Fired when talking bubble by itself, actually callback for others.
		/// </summary>
		public void OnClick()
		{
			if (m_Character.Model.TouchLock == true)
			{
				return;
			}

			// No talk in alien state, when talks are disabled, or while a quest or desire bubble
			// is showing. Help desire bubbles do not block talk.
			if (Game.State.current.isAlien == false && Singleton<CharacterPhrasesManager>.Instance.DontShowTalks == false && m_Character.PopupQuestTouchInstance.gameObject.activeInHierarchy == false && m_Character.PopupDesireTouchInstance.gameObject.activeInHierarchy == false)
			{
				if (m_Character.Model.State == MinionMoveModel.MoveState.Travel || m_Character.Model.State == MinionMoveModel.MoveState.Talk)
				{
					// Taps during the appear or fade animation pick no new phrase. The character
					// still bounces below.
					if (m_IsAppearing == false && m_IsHiding == false)
					{
						//get new phrase to show
						SetPhrase();
						Singleton<CharacterPhrasesManager>.Instance.SetTalkingCharacter(this);
						// m_Story is null when the manager has no story for this character. In
						// that case nothing is shown, but this citizen is still registered as the
						// talking character.
						if (m_Story != null)
						{
							m_IsTalking = true;
							Tween.Stop(this, "hideDelay");
							//show phrase popup if it isn't shown yet
							if (PopupTalkInstance.gameObject.activeInHierarchy == false)
							{
								//playing talk cloud appear part
								m_IsAppearing = true;

								//show token
								PrepareLayersAndAlpha();

								//play talk cloud animation, show text after it's appear animtion
								PopupTalkInstance.Animator.SetTrigger("Dialog_popup");
								Tween.Delay(m_PhraseAppearAnimationDuration, () => {
									m_IsAppearing = false;
								}).Tags("appear").Target(this).Start();

								//show deactivation button
								StopTalkTouchInstance.gameObject.SetActive(true);
								StopTalkTouchInstance.SetTalkingCharacter(this);
							}

							// Each tap restarts the hide timer. It fires at 5 - 0.33 = 4.67 s, so
							// the fade ends at 5 s, when the Talk state set below ends.
							Tween.Delay(m_PhraseDemonstrationDuration - m_PhraseHideAnimationDuration, this.Hide).Tags("hideDelay").Target(this).Start();
							m_Character.MoveLogic.Talk(m_PhraseDemonstrationDuration);
						}
					}
					

					//shaky for visual reaction :-)
					Bounce();
				}
			}
		}

		/// <summary>
		/// Shows the phrase. Used when a custom phrase should be shown.
		/// </summary>
		/// <param name="phrase">Phrase.</param>
		public void ShowPhrase(string phrase)
		{
			if (m_Character.Model.TouchLock == true)
			{
				return;
			}

			PopupTalkInstance.m_Phrase.text = phrase;
			Singleton<CharacterPhrasesManager>.Instance.SetTalkingCharacter(this);
			//show token
			m_IsTalking = true;
			Tween.Stop(this, "hideDelay");
			PrepareLayersAndAlpha();
			// A custom phrase waits the full 5 s before fading, with no appear trigger. The bubble
			// therefore lasts 5.33 s.
			Tween.Delay(m_PhraseDemonstrationDuration, this.Hide).Tags("hideDelay").Target(this).Start();
			m_Character.MoveLogic.Talk(m_PhraseDemonstrationDuration);

			//show deactivation button
			StopTalkTouchInstance.gameObject.SetActive(true);
			StopTalkTouchInstance.SetTalkingCharacter(this);
		}

		/// <summary>
		/// Shutups this instance.
		/// </summary>
		public void ShutUp()
		{
			if (m_IsTalking == true)
			{
				Hide();
			}
		}

		/// <summary>
		/// Cancels talk touch overrides and setups everything to show popup talk instance.
		/// </summary>
		private void PrepareLayersAndAlpha()
		{
			// Drops a building the player is moving, except one just being placed, and clears the
			// selection, so the bubble does not compete with map editing.
			if (MapInstance.MapObjectsController.movingObject != null && MapInstance.MapObjectsController.movingObject.newCreated == false)
			{
				MapInstance.MapObjectsController.movingObject.move.Drop(false);
			}

			if (MapInstance.MapObjectsController.selectedObject != null)
      {
        MapInstance.MapObjectsController.selectedObject.select.UnSelect();
      }

      PopupTalkInstance.m_Phrase.alpha = 0;
			int layer = Singleton<SpecialCitizensController>.Instance.LayersController.GetLayerForCitizenTalk();
			PopupTalkInstance.m_Phrase.sortingOrder = layer + 1;
			// TextMesh Pro draws fallback glyphs in a sub-mesh with its own renderer. Without
			// setting it too, those glyphs sort under the cloud.
			TMPro.TMP_SubMesh subMesh = PopupTalkInstance.m_Phrase.GetComponentInChildren<TMPro.TMP_SubMesh>(true);
			if (subMesh != null)
			{
				subMesh.renderer.sortingOrder = layer + 1;
			}
			tk2dSprite[] cloudSprites = PopupTalkInstance.m_CloudAnimationGO.transform.GetComponentsInChildren<tk2dSprite>();
			foreach (tk2dSprite cloudSprite in cloudSprites)
			{
            cloudSprite.SortingOrder = layer;
			}
		
			PopupTalkInstance.gameObject.SetActive(true);
		}

		/// <summary>
		/// Set a phrase to show.
		/// </summary>
		private void SetPhrase()
		{
			if (m_Story == null)
			{
				GetNewStory();
				m_CurrentMessage = 0;
			}
			else
			{
				m_CurrentMessage++;
				// After the last phrase of a story, a new story is fetched and starts at its first
				// phrase.
				if (m_CurrentMessage >= m_Story.m_Phrases.Count)
				{
					GetNewStory();
					m_CurrentMessage = 0;
				}
			}

			if (m_Story != null)
			{
				string localizedText;
        if (LocalizationManager.TryGetTranslation(m_Story.m_Phrases[m_CurrentMessage].m_LocalizationId, out localizedText))
				{
					PopupTalkInstance.m_Phrase.text = localizedText;
				}
				else
				{
					// A missing translation shows the term "alert_no_phrase" instead of an empty
					// bubble.
					PopupTalkInstance.m_Phrase.text = LocalizationManager.GetTermTranslation("alert_no_phrase");
				}
			}
		}

		/// <summary>
		/// Gets the new dialog story to deliver for character.
		/// </summary>
		private void GetNewStory()
		{
			m_Story = Singleton<CharacterPhrasesManager>.Instance.GetNewStory(m_Character.charName);
		}

		/// <summary>
		/// Hides talking bubble. Called after demonstration timeout or by external callbacks.
		/// </summary>
		private void Hide()
		{
			Tween.Stop(this, "hideDelay");
			if (m_Character != null)
			{
				m_IsTalking = false;

				//playing talk cloud hide part
				m_IsHiding = true;

				//play talk cloud animation, hide text after it's appear animtion
				PopupTalkInstance.Animator.SetTrigger("Dialog_fade");

				//destroy stop token button
				GameObject.Destroy(StopTalkTouchInstance.gameObject);

				// The bubble is deactivated only after the 0.33 s fade finishes. m_IsHiding blocks
				// new taps until then.
				Tween.Delay(m_PhraseHideAnimationDuration, () => {
					m_IsHiding = false;
					PopupTalkInstance.gameObject.SetActive(false);
				}).Tags("hide").Target(this).Start();

				// Clearing the story means the next talk after a hide always starts a new story.
				m_Story = null;
				m_CurrentMessage = -1;
			}
		}

		/// <summary>
		/// Adds bounce shaky scaling for talking character for visual reaction.
		/// </summary>
		private void Bounce()
		{
			Transform t = this.transform;
			// Squashes the character briefly, then scales it back to (1, 1).
			Tween.Scale(t, 0.075f, 0.03f).To(0.7f, 1.1f).OnComplete(() => {
				Tween.Scale(t, 0.1f, 0f).To(1f, 1f).Start();
			}).Tags("map").Start();
		}
	}
}
