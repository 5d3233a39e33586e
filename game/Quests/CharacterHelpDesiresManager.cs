/*
 * Runs optional help requests that special citizens show on the map, and tracks building-count
 * requests tied to a quest id. CharacterHelpDesiresManager is polled through UpdateDesires. That
 * call spawns a request for a random free citizen only when quest progress, tutorials, a
 * randomized timer, a per-session cap, the active cap and non-full energy all allow it. It also
 * mutes or unmutes the shown requests as energy fills and drains. Clicking a citizen opens an info
 * window whose callbacks complete, cancel or try a wrong solution for dust, and each change to the
 * active list is written back to the shared config. CharacterLocationDesire counts down a timeout
 * and checks building progress held in CharacterLocationDesireDescription, whose structs
 * round-trip through hashtables.
 */
using Map;
using Map.UnityGui;
using Map.Store;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using Map.Minions;
using Map.Prizes;

namespace Quests
{
	public class CharacterHelpDesiresManager
	{
		/// <summary>
		/// Desires currently shown. Generation adds one only while the count is below
		/// MaxActiveDesires, but LoadActiveDesires restores every saved active entry without
		/// checking that cap.
		/// </summary>
		private List<CharacterHelpDesire>			m_ActiveDesires = new List<CharacterHelpDesire>();
		private CharacterHelpDesiresConfig			m_CharacterHelpDesiresConfig;
		/// <summary>
		/// The desire most recently completed or paid to cancel. GenerateDesire reuses its
		/// RightSolution when the next desire goes to the same character, and DropDesire leaves it
		/// unchanged.
		/// </summary>
		private CharacterHelpDesire					m_LastFinishedDesire;
		/// <summary>
		/// Counts every ActivateDesire call since GeneralLoad zeroed it, including desires restored
		/// by LoadActiveDesires, and is compared with SessionDesiresMax.
		/// </summary>
		private int									m_CurrentSessionActivatedDesiresCount;
		private bool								m_AreHelpDesiresMuted;
		/// <summary>
		/// While set, UpdateDesires will not unmute even when energy is no longer full.
		/// </summary>
		private bool								m_IsSpecialLockApplied;
		private bool								m_CanGenerateDesireByQuestLevel;
		private bool								m_CanGenerateDesireByTutorial;

		public								event							System.Action<CharacterHelpDesire> OnHelpDesireActivated;
		public								event							System.Action<CharacterHelpDesire> OnHelpDesireCanceled;
		public								event							System.Action<CharacterHelpDesire> OnHelpDesireCompleted;

		public								bool							AreHelpDesiresMuted   { get { return m_AreHelpDesiresMuted; }   private set { m_AreHelpDesiresMuted = value; } }
		public								bool							IsSpecialLockApplied { get { return m_IsSpecialLockApplied; } private set { m_IsSpecialLockApplied = value; } }
		/// <summary>
		/// Recomputed on every read, so quest progress made during play takes effect on the next
		/// UpdateDesires.
		/// </summary>
		private								bool							CanGenerateDesireByQuestLevel { get { UpdateAvailabilityByQuestLevel(); return m_CanGenerateDesireByQuestLevel; } }
		/// <summary>
		/// Latches: once the tutorial check has passed it is never evaluated again, and until then
		/// it is recomputed on each read.
		/// </summary>
		private								bool							CanGenerateDesireByTutorial { get { if (!m_CanGenerateDesireByTutorial) UpdateAvailabilityByTutorial(); return m_CanGenerateDesireByTutorial; } }
		/// <summary>
		/// Strictly greater, so generation waits until real time has passed the stored time, not
		/// merely reached it.
		/// </summary>
		private								bool							CanGenerateDesireByTimer { get { return Game.State.current.RealTime > m_CharacterHelpDesiresConfig.NextDesireGenerationTime; } }
		/// <summary>
		/// Example: with SessionDesiresMax 3 and three activations this session the check fails;
		/// with 0 nothing is generated; any negative max removes the limit.
		/// </summary>
		private								bool							CanGenerateBySessionDesiresMax { get { return AreSessionDesiresUnlimited || m_CurrentSessionActivatedDesiresCount < m_CharacterHelpDesiresConfig.SessionDesiresMax; } }
		private								bool							AreSessionDesiresUnlimited { get { return m_CharacterHelpDesiresConfig.SessionDesiresMax < 0; } }
		public								int								MaxActiveDesires { get { return CharacterHelpDesiresConfig.ActiveDesiresMaxStatic; } }
		/// <summary>
		/// Infinite energy counts as full, so it both blocks generation and mutes the shown
		/// desires.
		/// </summary>
		private								bool							IsEnergyFull { get { return Game.State.current.energyState.IsEnergyFull || Game.State.current.energyState.IsEnergyInfinity; } }
		
		/// <summary>
		/// Example: with DesireGenerationInitLevel 5, a first uncompleted level of 6 allows
		/// generation and 5 does not; once every level is complete it is allowed regardless.
		/// </summary>
		private								void							UpdateAvailabilityByQuestLevel()
		{
			GameQuestsManager			qm = Singleton<GameQuestsSingleton>.Instance.QuestsManager;
			int							firstUncomlpeteLevel = Singleton<GameQuestsSingleton>.Instance.QuestsManager.GetFirstUncompletedLevel();
			m_CanGenerateDesireByQuestLevel = firstUncomlpeteLevel > m_CharacterHelpDesiresConfig.DesireGenerationInitLevel || qm.IsLevelsComplete;
		}
		
		/// <summary>
		/// Both the map intro and the flashback tutorial must have been played, and neither may
		/// still be running.
		/// </summary>
		private								void							UpdateAvailabilityByTutorial()
		{
			m_CanGenerateDesireByTutorial = !Tutorial.IsTutorialActive(Tutorial.Type.MapIntro) &&
											 Tutorial.IsTutorialPlayed(Tutorial.Type.MapIntro) &&
											 !Tutorial.IsTutorialActive(Tutorial.Type.MapFlashback) && 
											 Tutorial.IsTutorialPlayed(Tutorial.Type.MapFlashback);
		}
		
		/// <summary>
		/// Only the quest-level flag is cleared here; the tutorial latch keeps its value.
		/// </summary>
		public								void							Reset()
		{
			CharacterHelpDesiresConfig.Clear();
			m_CanGenerateDesireByQuestLevel = false;
		}

		/// <summary>
		/// Must run before SpecialLoad, which reads m_CharacterHelpDesiresConfig, and before any
		/// UpdateDesires. It hooks the citizen click and collapse events and zeroes the session
		/// count.
		/// </summary>
		public								void							GeneralLoad()
		{
			SpecialCitizensController.Instance.OnCharacterHelpDesireClicked   += OnCharacterClick;
			SpecialCitizensController.Instance.OnCharacterHelpDesireCollapsed += OnCharacterHelpDesireCollapse;
			
			m_CharacterHelpDesiresConfig				= CharacterHelpDesiresConfig.Instance;
			m_CurrentSessionActivatedDesiresCount		= 0;
			m_LastFinishedDesire						= null;
		}

		/// <summary>
		/// Restores saved desires first, so their activations count toward the session limit zeroed
		/// by GeneralLoad. It then checks whether the player was away long enough to drop the
		/// generation series.
		/// </summary>
		public								void							SpecialLoad()
		{
			LoadActiveDesires();
			LoadSerieTimer();
		}

		/// <summary>
		/// Only entries saved in the Active state are rebuilt; each goes through ActivateDesire, so
		/// the activation event fires for it just as for a fresh one.
		/// </summary>
		private								void							LoadActiveDesires()
		{
			m_ActiveDesires.Clear();
			foreach (CharacterHelpDesireDescription description in m_CharacterHelpDesiresConfig.UsedList)
			{
				if (description.State == CharacterHelpDesire.CharacterHelpDesireState.Active)
				{
					CharacterHelpDesire desire		= new CharacterHelpDesire(description);
					ActivateDesire(desire);
				}
			}
		}

		private								void							LoadSerieTimer()
		{
			// Example: if the drop time is 600 and the time away is 900, the series is dropped; at
			// exactly 600 it is kept.
			if (Game.State.current.TimeOutsideTheGame > m_CharacterHelpDesiresConfig.DesireGenerationSerieDropTime)
			{
				m_CharacterHelpDesiresConfig.DropCurrentDesireGenerationSerie();
			}
		}

		/// <summary>
		/// Rebuilds the saved list from the active list, so completed, canceled and dropped desires
		/// disappear from storage on the next call.
		/// </summary>
		private								void							SaveActiveDesires()
		{
			m_CharacterHelpDesiresConfig.UsedList.Clear();
			foreach (CharacterHelpDesire d in m_ActiveDesires)
			{
				m_CharacterHelpDesiresConfig.UsedList.Add(d.Description);
			}
			m_CharacterHelpDesiresConfig.SaveUsed();
		}

		// ---------------------------------------------------------

		public								void							UpdateDesires()
		{
			// Generation already requires non-full energy, while muting requires full energy, so
			// the two branches below target opposite energy states.
			if (CanGenerateDesires())
			{
				GenerateDesire();
			}
			
			// Full energy mutes; unmuting needs both non-full energy and no special lock. Each
			// branch runs only when the muted flag actually has to change.
			if (IsEnergyFull && !AreHelpDesiresMuted)
			{
				MuteDesires();
			}
			else if (!IsEnergyFull && AreHelpDesiresMuted && !IsSpecialLockApplied)
			{
				UnmuteDesires();
			}
		}
		
		/// <summary>
		/// All conditions must hold; the quest-level check comes first, so it queries the quests
		/// manager on every call.
		/// </summary>
		private								bool							CanGenerateDesires()
		{
			return CanGenerateDesireByQuestLevel &&
				CanGenerateDesireByTutorial &&
				CanGenerateDesireByTimer &&
				CanGenerateBySessionDesiresMax &&
				m_ActiveDesires.Count < MaxActiveDesires &&
				!IsEnergyFull;
		}
		
		private								void							GenerateDesire()
		{
			// Null when every citizen is busy or when no configured description targets a free
			// one.
			CharacterHelpDesireDescription descr		= GetRandomDesireDescriptionWithFreeCitizen();
			if (descr != null)
			{
				CharacterHelpDesire		desire				= new CharacterHelpDesire(descr);
				
				CharacterHelpDesireSolutionDescription rightSolution = null;
				// The previous right solution is carried forward only for the same character;
				// otherwise Generate gets null.
				if (m_LastFinishedDesire != null && m_LastFinishedDesire.Description.Character == desire.Description.Character)
				{
					rightSolution		= m_LastFinishedDesire.RightSolution;
				}
				
				desire.Generate(rightSolution);
				ActivateDesire(desire);
				// The next generation time is set after activation, and then the active list is
				// saved.
				SetTimeStuffOnDesireGeneration();
				SaveActiveDesires();
			}
			else
			{
				// With no candidate the next attempt is still scheduled, but the generation range
				// is not shifted, so a miss does not advance the series.
				SetTimeStuffOnDesireMissedGeneration();
				SaveActiveDesires();
			}
		}

		private								CharacterHelpDesireDescription	GetRandomDesireDescriptionWithFreeCitizen()
		{
			List<CitizenName>					possibleCharacters											= GetFreeCitizensForHelpDesires();
			// Keeps every description whose character is free, so a character with several
			// descriptions is proportionally more likely to be picked.
			List<CharacterHelpDesireDescription> descriptions												= m_CharacterHelpDesiresConfig.AllList.FindAll(desc => possibleCharacters.Contains(desc.Character));
			
			if (descriptions.Count > 0)
			{
				// The integer overload excludes the upper bound, so for four candidates i runs
				// from 0 to 3.
				int							i					= UnityEngine.Random.Range(0, descriptions.Count);
				return descriptions[i];
			}

			return null;
		}

		private								List<CitizenName>				GetFreeCitizensForHelpDesires()
		{
			List<CitizenName>			possibleCharacters			= SpecialCitizensController.Instance.GetAllCitizenNames();

			// The current quest's initiating character is also treated as busy, so a help desire
			// is not placed on them.
			List<CitizenName>			busyCharacters				= GetCitizensWithHelpDesires();
			PuzzleQuest					curQuest					= Singleton<GameQuestsSingleton>.Instance.QuestsManager.CurrentQuest;
			if (curQuest != null)
			{
				busyCharacters.Add(curQuest.InitCharacter);
			}

			// List.Remove drops only the first match. Busy names are deduplicated by
			// GetCitizensWithHelpDesires, and a quest character who is already busy just causes a
			// second Remove that finds nothing.
			busyCharacters.ForEach(character => possibleCharacters.Remove(character));

			return						possibleCharacters;
		}

		private								List<CitizenName>				GetCitizensWithHelpDesires()
		{
			List<CitizenName>			res				= new List<CitizenName>();
			foreach (CharacterHelpDesire desire in m_ActiveDesires)
			{
				if (!res.Contains(desire.Description.Character))
				{
					res.Add(desire.Description.Character);
				}
			}
			return						res;
		}
		
		/// <summary>
		/// The delay is drawn from the current range before ShiftCurrentDesireGenerationRange runs,
		/// so the shift affects only the following generation. Example: a range of 60 to 120 adds a
		/// delay between 60 and 120 to RealTime.
		/// </summary>
		private								void							SetTimeStuffOnDesireGeneration()
		{
			float						nextTimeDelta					= UnityEngine.Random.Range(m_CharacterHelpDesiresConfig.CurrentDesireGenerationTimeRangeMin, m_CharacterHelpDesiresConfig.CurrentDesireGenerationTimeRangeMax);
			m_CharacterHelpDesiresConfig.SetNextDesireGenerationTime(Game.State.current.RealTime + nextTimeDelta);
			m_CharacterHelpDesiresConfig.ShiftCurrentDesireGenerationRange();
		}
		
		private								void							SetTimeStuffOnDesireMissedGeneration()
		{
			float						nextTimeDelta					= UnityEngine.Random.Range(m_CharacterHelpDesiresConfig.CurrentDesireGenerationTimeRangeMin, m_CharacterHelpDesiresConfig.CurrentDesireGenerationTimeRangeMax);
			m_CharacterHelpDesiresConfig.SetNextDesireGenerationTime(Game.State.current.RealTime + nextTimeDelta);
		}
		
		// ---------------------------------------------------------
		
		public								bool							DoesCharacterHaveDesire(CitizenName character)
		{
			// Linear scan of the active list that stops as soon as any desire belongs to the
			// character.
			bool						res = false;
			foreach (CharacterHelpDesire desire in m_ActiveDesires)
			{
				if (desire.Description.Character == character)
				{
					res			= true;
					break;
				}
			}
			return						res;
		}
		
		private								void							OnCharacterClick(CitizenName clickedCharacter)
		{
			// Finds the first active desire of that character, or null if there is none; the
			// window is built and shown either way.
			CharacterHelpDesire		desire				= m_ActiveDesires.Find(d => d.Description.Character == clickedCharacter);
			WindowAnimationController windowFSM			= DialogsManager.GetWindowFSMUnityUI("CharacterHelpDesireInfoWindow", string.Empty);
			
			CharacterHelpDesireInfoWindow info			= windowFSM.GetComponentInChildren<CharacterHelpDesireInfoWindow>(true);
			// The window receives the three handlers and calls back with the chosen solution; the
			// window decides which handler fires.
			info.Init(desire, OnCancelDesireClick, OnCompleteDesireClick, OnWrongSolutionDesireClick);
			windowFSM.Show(0.43f);
		}
		
		private								void							OnCompleteDesireClick(CharacterHelpDesire desire, CharacterHelpDesireSolutionDescription completeSolution)
		{
			// The active list is saved right away, while the dust deduction and reward for a
			// successful completion run later from a delayed callback.
			CompleteDesire(desire, completeSolution);
			SaveActiveDesires();
		}
		
		private								void							OnWrongSolutionDesireClick(CharacterHelpDesire desire, CharacterHelpDesireSolutionDescription wrongSolution)
		{
			// The desire stays active after a wrong answer, so the list is not saved here.
			SuggestWrongSolution(desire, wrongSolution);
		}
		
		private								void							OnCancelDesireClick(CharacterHelpDesire desire, CharacterHelpDesireSolutionDescription cancelSolution)
		{
			CancelDesire(desire, cancelSolution);
			SaveActiveDesires();
		}
		
		/// <summary>
		/// The activation event fires only after the desire is activated, listed and counted.
		/// </summary>
		private								void							ActivateDesire(CharacterHelpDesire activatingDesire)
		{
			activatingDesire.Activate();
			m_ActiveDesires.Add(activatingDesire);
			m_CurrentSessionActivatedDesiresCount++;
			
			if (OnHelpDesireActivated != null)
			{
				OnHelpDesireActivated(activatingDesire);
			}
		}
		
		private								void							CompleteDesire(CharacterHelpDesire completedDesire, CharacterHelpDesireSolutionDescription completeSolution)
		{
			// Dust is only checked here. It is taken about 1.16 seconds later (0.16 plus 1.0 from
			// ShowThanksPhrase), and then the reward is given.
			if (Game.State.current.GameCurrency.Val >= completeSolution.DustPrice)
			{
				completedDesire.Complete();
				m_LastFinishedDesire		= completedDesire;
				// Removal is by description Id, so every active entry with that Id goes. The
				// completed event fires before the phrase is shown.
				m_ActiveDesires.RemoveAll(d => d.Description.Id == completedDesire.Description.Id);
				
				if (OnHelpDesireCompleted != null)
				{
					OnHelpDesireCompleted(completedDesire);
				}
				
				ShowThanksPhrase(completedDesire.Description.Character, completeSolution.AnswerLocalizationId, delegate
				                 {
					Game.State.current.GameCurrency		-= completeSolution.DustPrice;
					RewardDesire();
				});
			}
			else
			{
				// Example: a price of 50 with 30 dust gives a shortfall of 20. That shortfall and
				// its price from GameCurrencyConfig go to the no-currency window, and the desire
				// stays active.
				int					deltaDust				= completeSolution.DustPrice - Game.State.current.GameCurrency.Val;
				DialogsManager.GetWindowFSMUnityUI("NoGameCurrencyWindow", string.Empty).GetComponent<NoGameCurrencyWindow>().SetUpNoGameCurrencyEvent(deltaDust, GameCurrencyConfig.Instance.GetPriceForDust(deltaDust), null);
			}
		}
		
		private								void							SuggestWrongSolution(CharacterHelpDesire desire, CharacterHelpDesireSolutionDescription wrongSolution)
		{
			// Unlike completion, the price is taken immediately, and the phrase shown is the
			// desire's own wrong answer rather than the solution's answer.
			if (Game.State.current.GameCurrency.Val >= wrongSolution.DustPrice)
			{
				Game.State.current.GameCurrency  -= wrongSolution.DustPrice;
				ShowWrongSolutionPhrase(desire.Description.Character, desire.Description.WrongAnswerLocalizationId);
			}
			else
			{
				int					deltaDust				= wrongSolution.DustPrice - Game.State.current.GameCurrency.Val;
				DialogsManager.GetWindowFSMUnityUI("NoGameCurrencyWindow", string.Empty).GetComponent<NoGameCurrencyWindow>().SetUpNoGameCurrencyEvent(deltaDust, GameCurrencyConfig.Instance.GetPriceForDust(deltaDust), null);
			}
		}
		
		private								void							CancelDesire(CharacterHelpDesire canceledDesire, CharacterHelpDesireSolutionDescription cancelSolution)
		{
			// Cancel charges immediately and records the desire as last finished, so a later
			// desire for the same character inherits its RightSolution.
			if (Game.State.current.GameCurrency.Val >= cancelSolution.DustPrice)
			{
				Game.State.current.GameCurrency  -= cancelSolution.DustPrice;
				canceledDesire.Cancel();
				m_LastFinishedDesire		= canceledDesire;
				m_ActiveDesires.RemoveAll(d => d.Description.Id == canceledDesire.Description.Id);
				
				if (OnHelpDesireCanceled != null)
				{
					OnHelpDesireCanceled(canceledDesire);
				}
				
				// The cancel solution's answer text goes through the same delayed phrase path as
				// wrong answers.
				ShowWrongSolutionPhrase(canceledDesire.Description.Character, cancelSolution.AnswerLocalizationId);
			}
			else
			{
				int					deltaDust				= cancelSolution.DustPrice - Game.State.current.GameCurrency.Val;
				DialogsManager.GetWindowFSMUnityUI("NoGameCurrencyWindow", string.Empty).GetComponent<NoGameCurrencyWindow>().SetUpNoGameCurrencyEvent(deltaDust, GameCurrencyConfig.Instance.GetPriceForDust(deltaDust), null);
			}
		}
		
		/// <summary>
		/// Used when a citizen's bubble collapses. No dust is charged and m_LastFinishedDesire is
		/// unchanged, but listeners get the same canceled event as after a paid cancel.
		/// </summary>
		private								void							DropDesire(CharacterHelpDesire desire)
		{
			desire.Cancel();
			m_ActiveDesires.RemoveAll(d => d.Description.Id == desire.Description.Id);
			
			if (OnHelpDesireCanceled != null)
			{
				OnHelpDesireCanceled(desire);
			}
		}
		
		/// <summary>
		/// Waits 0.16 s before showing the phrase and 1.0 s more before the callback, which may be
		/// null.
		/// </summary>
		private								void							ShowThanksPhrase(CitizenName character, string thanksPhrase, System.Action onCameraMoveEnd)
		{
			Tween.Delay(0.16f, delegate {
				CharacterPhrasesManager.Instance.ShowHelpDesireSolutionPhrase(character, thanksPhrase);
				Tween.Delay(1.0f, delegate { if (onCameraMoveEnd != null) { onCameraMoveEnd(); } }).Start();
			}).Start();
		}
		
		private								void							ShowWrongSolutionPhrase(CitizenName character, string wrongSolutionPhrase)
		{
			Tween.Delay(0.16f, delegate {
				CharacterPhrasesManager.Instance.ShowHelpDesireSolutionPhrase(character, wrongSolutionPhrase);
			}).Start();
		}
		
		private								void							OnCharacterHelpDesireCollapse(CitizenName clickedCharacter)
		{
			// A collapse for a character with no active desire is ignored, and nothing is saved.
			CharacterHelpDesire			desire				= m_ActiveDesires.Find(d => d.Description.Character == clickedCharacter);
			if (desire != null)
			{
				DropDesire(desire);
				SaveActiveDesires();
			}
		}

		/// <summary>
		/// Energy fullness is checked when the delayed completion callback runs; if it is full, no
		/// icon is created.
		/// </summary>
		private								void							RewardDesire()
		{
			if (!Game.State.current.energyState.IsEnergyFull)
			{
				// The heart icon is created under the HUD's parent and aimed at the life button's
				// prize target; its RewardParams are hidden.
				GameObject						rewardObject		= Resources.Load("Windows/UUI/Content/ChestPrizes/SmallIconHeart_icon") as GameObject;
				GameObject						rewardInstance		= GameObject.Instantiate(rewardObject, Map.Map.Instance.m_HUD.transform.parent);
				
				ChestReward						reward				= rewardInstance.GetComponent<ChestReward>();
				reward.enabled										= true; 
				
				RewardParams					rewardParams		= rewardInstance.GetComponent<RewardParams>();
				rewardParams.Hide(true);
				
				PrizeTarget						target				= Map.Map.Instance.m_HUD.m_LifeIconButton.GetComponent<PrizeTarget>();
				reward.SetTarget(target.GetPrizeTarget() as RectTransform, target.GetEffectRoot());
				// Energy grows by one only when the reward reports completion, not when Collect is
				// called.
				reward.complete										= delegate { Game.State.current.energyState.ChangeEnergy(Game.State.current.energyState.GetCurrentEnergy() + (1), false); };
				reward.Collect();
			}
		}

		public								void							MuteDesires()
		{
			// Looks up the citizen of each active desire and mutes its bubble; the flag is set
			// after the loop.
			foreach (CharacterHelpDesire desire in m_ActiveDesires)
			{
				ScenarioCitizen			citizen			= SpecialCitizensController.Instance.GetCitizen(desire.Description.Character); 
				citizen.MuteHelpDesire();
			}
			AreHelpDesiresMuted							= true;
		}
		
		public								void							UnmuteDesires()
		{
			foreach (CharacterHelpDesire desire in m_ActiveDesires)
			{
				ScenarioCitizen			citizen			= SpecialCitizensController.Instance.GetCitizen(desire.Description.Character); 
				citizen.UnmuteHelpDesire();
			}
			AreHelpDesiresMuted							= false;
		}
		
		public								void							ApplySpecialLock()
		{
			// The lock stops UpdateDesires from unmuting until UnapplySpecialLock is called.
			MuteDesires();
			IsSpecialLockApplied						= true;
		}
		
		public								void							UnapplySpecialLock()
		{
			// Unmutes at once even if energy is full; in that case the next UpdateDesires mutes
			// again.
			UnmuteDesires();
			IsSpecialLockApplied						= false;
		}
	}

	public class CharacterHelpDesireSolutionDescription
	{
		[SerializeField]                       int                          m_DustPrice = 0;
		[SerializeField]                       string                       m_TaskLocalizationId = "some_task";
		[SerializeField]                       string                       m_IconTextureName = "some_icon";
		[SerializeField]                       SolutionType                 m_SolutionType = SolutionType.Wrong;
		[SerializeField]                       string                       m_AnswerLocalizationId = "some_answer";
		
		/// <summary>
		/// ToHashtable saves this as its int value, so the numbers of existing members must stay
		/// fixed for saved data to load.
		/// </summary>
		public								enum						SolutionType { Cancel = 0, Wrong = 1, Rewardable = 2 }
		
		public								string						TaskLocalizationId	{ get { return m_TaskLocalizationId; } }
		
		public								void						SetTaskLocalizationId(string taskId)
		{
			m_TaskLocalizationId = taskId;
		}
		
		public								string						IconTextureName		{ get { return m_IconTextureName; } }
		
		public								void						SetIconTextureName(string iconName)
		{
			m_IconTextureName = iconName;
		}
		
		public								int							DustPrice			{ get { return m_DustPrice; } }
		
		public								void						SetDustPrice(int dustPrice)
		{
			m_DustPrice = dustPrice;
		}
		
		public								SolutionType				Solution			{ get { return m_SolutionType; } }
		
		public								void						SetSolutionType(SolutionType solutionType)
		{
			m_SolutionType = solutionType;
		}
		
		
		public								string						AnswerLocalizationId { get { return m_AnswerLocalizationId; } }
		
		public								void						SetAnswerLocalizationId(string answerId)
		{
			m_AnswerLocalizationId = answerId;
		}
		
		/// <summary>
		/// All five fields are copied into a new instance.
		/// </summary>
		public								CharacterHelpDesireSolutionDescription			Clone()
		{
			return new CharacterHelpDesireSolutionDescription()
			{
				m_TaskLocalizationId = this.m_TaskLocalizationId,
				m_IconTextureName = this.m_IconTextureName,
				m_DustPrice = this.m_DustPrice,
				m_SolutionType = this.m_SolutionType,
				m_AnswerLocalizationId = m_AnswerLocalizationId
			};
		}

		public								System.Collections.Hashtable		ToHashtable()
		{
			return new System.Collections.Hashtable()
			{
				{ "taskLocalization", this.m_TaskLocalizationId },
				{ "icon", this.m_IconTextureName },
				{ "price", this.m_DustPrice },
				{ "type", (int)this.m_SolutionType },
				{ "answer", this.m_AnswerLocalizationId }
			};
		}

		/// <summary>
		/// Every key written by ToHashtable must be present, because a missing key gives null and
		/// ToString throws. Values are parsed from their text, so ints stored as numbers or as
		/// strings both load.
		/// </summary>
		public								void			SetHashtable(System.Collections.Hashtable h)
		{
			this.m_TaskLocalizationId = h["taskLocalization"].ToString();
			this.m_IconTextureName = h["icon"].ToString();
			this.m_DustPrice = int.Parse(h["price"].ToString());
			this.m_SolutionType = (SolutionType)int.Parse(h["type"].ToString());
			this.m_AnswerLocalizationId = h["answer"].ToString();
		}
	}

	/// <summary>
	/// Runtime wrapper around a location desire description. It owns the countdown in
	/// m_TimeoutLeft, while the description keeps the state, timer bounds and building progress.
	/// </summary>
	[System.Serializable]
	public class CharacterLocationDesire
	{
		public				CharacterLocationDesireDescription			m_Description;
		public				float										m_TimeoutLeft;
		
		public CharacterLocationDesire(CharacterLocationDesireDescription descr)
		{
			m_Description             = descr;
			// Every instance subscribes to the synchronizer, so time spent paused is subtracted
			// through SyncTimer.
			Singleton<Game.Main>.Instance.synchronizer.OnTimersSynchronize	+= this.SyncTimer;
		}
		
		/// <summary>
		/// Only a desire in the OnTimer state counts down; when the remainder reaches zero or less,
		/// it is pushed to the location desires manager.
		/// </summary>
		public								void						UpdateDesire()
		{
			if (m_Description.m_State == CharacterDesire.CharacterDesireState.OnTimer)
			{
				UpdateTimer();
				if (m_TimeoutLeft <= 0f)
				{
					StopTimer();
				}
			}
		}
		
		void										UpdateTimer()
		{
			// Each UpdateDesire call removes half a second, so the countdown follows real time
			// only if UpdateDesire runs every 0.5 s.
			m_TimeoutLeft -= 0.5f;
		}
		
		/// <summary>
		/// Example: RealTime 1000 and m_Timeout 300 give an end time of 1300 and 300 seconds left.
		/// </summary>
		public void StartTimer()
		{
			m_Description.m_TimerStartTime = Game.State.current.RealTime;
			m_Description.m_TimerEndTime = m_Description.m_TimerStartTime + (double)m_Description.m_Timeout;
			m_TimeoutLeft = m_Description.m_Timeout;
			m_Description.m_State = CharacterDesire.CharacterDesireState.OnTimer;
		}
		
		public void ProceedTimer()
		{
			// Rebuilds the remainder from the stored end time: end 1300 at RealTime 1250 leaves
			// 50. A past end time gives a negative value, which the next UpdateDesire treats as
			// expired.
			m_TimeoutLeft = (float)(m_Description.m_TimerEndTime - Game.State.current.RealTime);
		}
		
		void										StopTimer()
		{
			Singleton<GameQuestsSingleton>.Instance.CharacterLocationDesiresManager.PushDesire(this);
		}
		
		void										SyncTimer(double secondsInPause)
		{
			this.m_TimeoutLeft -= (float)secondsInPause;
		}
		
		/// <summary>
		/// Searches every building in every group and returns true on the first id match.
		/// </summary>
		public bool IsBuildingInDesire(string buildingId)
		{
			foreach(var building in m_Description.m_PossibleBuildings)
			{
				foreach(var desire in building.m_PossibleBuildings)
				{
					if(desire.m_BuildingId == buildingId)
					{
						return true;
					}
				}
			}
			return false;
		}
		
		/// <summary>
		/// Only an Active desire is updated. In any other state an error is logged, and the result
		/// just reports whether the state is already Satisfied.
		/// </summary>
		public bool CheckSatisfaction(MapObject destroyedBuilding = null)
		{
			if (m_Description.m_State == CharacterDesire.CharacterDesireState.Active)
			{
				if (destroyedBuilding != null)
				{
					// Progress is counted before the completeness check, so the building that
					// finishes the last group satisfies the desire in this same call.
					m_Description.CountDestroyedBuilding(destroyedBuilding);
				}
				
				if (m_Description.IsEverythingComplete())
				{
					m_Description.m_State = CharacterDesire.CharacterDesireState.Satisfied;
				}
			}
			else
			{
				Debug.LogError("Checked unactive desire for some reason");
			}
			
			return m_Description.m_State == CharacterDesire.CharacterDesireState.Satisfied;
		}
	}

	/// <summary>
	/// Serializable data for one location desire. The three hidden fields are computed at runtime
	/// and saved with the rest through ToHashtable.
	/// </summary>
	[System.Serializable]
	public class CharacterLocationDesireDescription
	{
		[HeaderAttribute("Computable fields")]
		[HideInInspector]
		public double m_TimerStartTime;
		[HideInInspector]
		public double m_TimerEndTime;
		[HideInInspector]
		public CharacterDesire.CharacterDesireState m_State;
		
		public								string				m_QuestId					= "some_quest";
		public								CitizenName			m_Character;
		public								string				m_GeneralPhraseLocalizationId;
		public								BuildingsGroupToRestorateDescription[]			m_PossibleBuildings;
		public								int					m_Timeout;
		public								CharacterLocationDesireRewardDescription			m_Reward;
		
		/// <summary>
		/// One building requirement: m_CountInLocation is the target and m_CurrentProgress is
		/// compared against it.
		/// </summary>
		[System.Serializable]
		public										struct		DesireBuildingDescription
		{
			public							string				m_BuildingId;
			public							int					m_CountInLocation;
			public							int					m_CurrentProgress;
			
			public							System.Collections.Hashtable		ToHashtable()
			{
				System.Collections.Hashtable buildingHT = new System.Collections.Hashtable();
				buildingHT["buildingId"] = this.m_BuildingId;
				buildingHT["countInLocation"] = this.m_CountInLocation;
				buildingHT["currentProgress"] = this.m_CurrentProgress;
				
				return buildingHT;
			}
			
			/// <summary>
			/// Values are parsed from their text, so counts saved as ints or as strings both load;
			/// a missing key throws.
			/// </summary>
			public							void				SetHashtable(System.Collections.Hashtable h)
			{
				this.m_BuildingId = h["buildingId"].ToString();
				this.m_CountInLocation = System.Int32.Parse(h["countInLocation"].ToString());
				this.m_CurrentProgress = System.Int32.Parse(h["currentProgress"].ToString());
			}

			/// <summary>
			/// Example: m_CountInLocation 3 with one matching object outside closed locations sets
			/// progress to 2; three or more matching objects set it to 0.
			/// </summary>
			public void CheckPrebuilded(Map.Map map, byte currentLocationId)
			{
				// The id is copied into a local because a lambda inside a struct method cannot
				// capture this.
				var pattern = m_BuildingId;
				var buildings = map.MapObjectsController.mapObjects.FindAll((mo) =>
				{
					return mo.identifier == pattern && !mo.IsInClosedLocation(currentLocationId);
				});
				var cnt = buildings.Count;

				if (this.m_CountInLocation > cnt)
					this.m_CurrentProgress = m_CountInLocation - cnt;
				else
					this.m_CurrentProgress = 0;
			}
		}
		
		/// <summary>
		/// A group of building requirements with one phrase; the description counts a group
		/// complete only when every requirement in it is met.
		/// </summary>
		public									struct		BuildingsGroupToRestorateDescription
		{
			public							string				m_PhraseLocalizationId;
			public							DesireBuildingDescription[] m_PossibleBuildings;
			
			public							System.Collections.Hashtable		ToHashtable()
			{
				System.Collections.Hashtable buildingsHT = new System.Collections.Hashtable();
				
				buildingsHT["phrase"] = this.m_PhraseLocalizationId;
				
				ArrayList buildingsHTa = new ArrayList();
				for (int i = 0; i < this.m_PossibleBuildings.Length; i++)
				{
					buildingsHTa.Add(this.m_PossibleBuildings[i].ToHashtable());
				}
				buildingsHT["possiblebuildings"] = buildingsHTa;
				
				return buildingsHT;
			}
			
			public							void				SetHashtable(System.Collections.Hashtable h)
			{
				this.m_PhraseLocalizationId = h["phrase"].ToString();
				// Without a "possiblebuildings" entry, the existing array is kept unchanged.
				if (h["possiblebuildings"] != null)
				{
					System.Collections.ArrayList buildingsHT = (System.Collections.ArrayList)h["possiblebuildings"];
					this.m_PossibleBuildings = new DesireBuildingDescription[buildingsHT.Count];
					for (int i = 0; i < buildingsHT.Count; i++)
					{
						// Indexing the array writes into the struct element itself; a foreach
						// variable or a local copy would leave the array untouched.
						this.m_PossibleBuildings[i].SetHashtable(buildingsHT[i] as System.Collections.Hashtable);
					}
				}
			}

			public void CheckPrebuilded(Map.Map map, byte currentLocationId)
			{
				// Indexed for the same reason, so each struct element is updated in place.
				for (int i = 0; i < m_PossibleBuildings.Length; ++i)
					m_PossibleBuildings[i].CheckPrebuilded(map, currentLocationId);
			}
		}
		
		/// <summary>
		/// Groups are structs and are copied one by one, and each group's inner building array is
		/// copied too, so the clone's progress is its own.
		/// </summary>
		public						CharacterLocationDesireDescription Clone()
		{
			CharacterLocationDesireDescription desire = new CharacterLocationDesireDescription();
			
			// The copy's quest id gets "_clone" appended, so it stays distinguishable from the
			// source.
			desire.m_QuestId = this.m_QuestId + "_clone";
			desire.m_Character = this.m_Character;
			desire.m_GeneralPhraseLocalizationId = this.m_GeneralPhraseLocalizationId;
			if (this.m_PossibleBuildings != null)
			{
				desire.m_PossibleBuildings = new BuildingsGroupToRestorateDescription[this.m_PossibleBuildings.Length];
				for (int i = 0; i < this.m_PossibleBuildings.Length; i++)
				{
					desire.m_PossibleBuildings[i] = this.m_PossibleBuildings[i];
					if (this.m_PossibleBuildings[i].m_PossibleBuildings != null)
					{
						desire.m_PossibleBuildings[i].m_PossibleBuildings = (DesireBuildingDescription[])this.m_PossibleBuildings[i].m_PossibleBuildings.Clone();
					}
				}
			}
			desire.m_Timeout = this.m_Timeout;
			desire.m_Reward = this.m_Reward;
			
			return						desire;
		}
		
		/// <summary>
		/// These keys must match the ones SetHashtable reads; character and state are stored as
		/// ints.
		/// </summary>
		public						System.Collections.Hashtable ToHashtable()
		{
			System.Collections.Hashtable descHT = new System.Collections.Hashtable();
			
			descHT["questId"] = this.m_QuestId;
			descHT["character"] = (int)this.m_Character;
			descHT["generalPhrase"] = this.m_GeneralPhraseLocalizationId;
			
			ArrayList buildingsHTa = new ArrayList();
			for (int i = 0; i < this.m_PossibleBuildings.Length; i++)
			{
				buildingsHTa.Add(this.m_PossibleBuildings[i].ToHashtable());
			}
			descHT["possiblebuildings"] = buildingsHTa;
			
			descHT["timeout"] = this.m_Timeout;
			descHT["reward"] = this.m_Reward.ToHashtable();
			descHT["timerstart"] = this.m_TimerStartTime;
			descHT["timerfinal"] = this.m_TimerEndTime;
			descHT["state"] = (int)this.m_State;
			
			return descHT;
		}
		
		public						void SetHashtable(System.Collections.Hashtable h)
		{
			this.m_QuestId = h["questId"].ToString();
			this.m_Character = (CitizenName)(int.Parse(h["character"].ToString()));
			this.m_GeneralPhraseLocalizationId = h["generalPhrase"].ToString();
			// Only the buildings and reward entries may be absent on read; every other key must
			// exist.
			if (h["possiblebuildings"] != null)
			{
				System.Collections.ArrayList buildingsHT = (System.Collections.ArrayList)h["possiblebuildings"];
				this.m_PossibleBuildings = new BuildingsGroupToRestorateDescription[buildingsHT.Count];
				for (int i = 0; i < buildingsHT.Count; i++)
				{
					this.m_PossibleBuildings[i].SetHashtable(buildingsHT[i] as System.Collections.Hashtable);
				}
			}
			this.m_Timeout = System.Int32.Parse(h["timeout"].ToString());
			if (h["reward"] != null)
			{
				this.m_Reward.SetHashtable(h["reward"] as System.Collections.Hashtable);
			}
			this.m_TimerStartTime = System.Double.Parse(h["timerstart"].ToString());
			this.m_TimerEndTime = System.Double.Parse(h["timerfinal"].ToString());
			this.m_State = (CharacterDesire.CharacterDesireState)System.Int32.Parse(h["state"].ToString());
		}
		
		/// <summary>
		/// Each matching requirement in every group rises by one but never past its target, so a
		/// building listed in two groups advances both.
		/// </summary>
		public								void			CountDestroyedBuilding(MapObject newBuilding)
		{
			for (int i = 0; i < m_PossibleBuildings.Length; i++)
			{
				for (int j = 0; j < m_PossibleBuildings[i].m_PossibleBuildings.Length; j++)
				{
					if (m_PossibleBuildings[i].m_PossibleBuildings[j].m_BuildingId == newBuilding.identifier && 
						m_PossibleBuildings[i].m_PossibleBuildings[j].m_CurrentProgress < m_PossibleBuildings[i].m_PossibleBuildings[j].m_CountInLocation)
					{
						m_PossibleBuildings[i].m_PossibleBuildings[j].m_CurrentProgress			+= 1;
					}
				}
			}
		}
		
		public								int				GetCompletedGroupsCount()
		{
			// Example: groups at progress 2/2 and 1/3 give one complete group. A group with no
			// requirements counts as complete.
			int res = 0;
			for (int i = 0; i < m_PossibleBuildings.Length; i++)
			{
				bool isGroupComplete = true;
				for (int j = 0; j < m_PossibleBuildings[i].m_PossibleBuildings.Length; j++)
				{
					if (m_PossibleBuildings[i].m_PossibleBuildings[j].m_CurrentProgress < m_PossibleBuildings[i].m_PossibleBuildings[j].m_CountInLocation)
					{
						isGroupComplete = false;
						break;
					}
				}
				if (isGroupComplete)
				{
					res++;
				}
			}
			return							res;
		}
		
		public								bool			IsEverythingComplete()
		{
			// True when every group is complete, and also true when there are no groups.
			bool						res								= (GetCompletedGroupsCount() == m_PossibleBuildings.Length);
			return						res;
		}
	}
}
