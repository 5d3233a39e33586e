/*
 * Moves character location desires through their states and keeps a saved record of each. A
 * rewarded quest that matches a configured desire starts that desire's timer and puts it on the
 * waiting list. Pushed desires go into a queue, and TryToPopDesire promotes at most one queued
 * desire per call into the active list, within m_ActiveDesiresMax. Building changes re-check
 * active desires, and collecting a reward marks a desire Rewarded and pops the next one. State
 * changes go through SaveDesire, which keeps the used-desire array and the config's usedList in
 * step. GeneralLoad must run before SpecialLoad, which rebuilds the lists from saved records.
 */
namespace Quests
{
    using System;
    using System.Collections.Generic;

    public class CharacterLocationDesiresManager
    {
        /// <summary>
        /// With 1, TryToPopDesire promotes a desire only when the active list is empty once
        /// Rewarded entries are dropped.
        /// </summary>
        private int m_ActiveDesiresMax = 1;
        /// <summary>
        /// All configured desires; OnQuestRewarded searches them by quest id.
        /// </summary>
        private CharacterLocationDesireDescription[] m_AllLocationDesires;
        /// <summary>
        /// Saved records matched by quest id; SaveDesire either updates a record in place or
        /// appends a new one and rebuilds this array.
        /// </summary>
        private CharacterLocationDesireDescription[] m_UsedLocationDesires;
        private List<CharacterLocationDesire> m_ActiveLocationDesires;
        private List<CharacterLocationDesire> m_LocationDesiresQueue;
        private List<CharacterLocationDesire> m_WaitingLocationDesires;
        /// <summary>
        /// Desires to drop from the waiting list. UpdateWaitingDesires removes them after its loop,
        /// because removing inside the foreach would throw.
        /// </summary>
        private List<CharacterLocationDesire> m_WaitingLocationDesiresTrash;

        public event Action<CharacterLocationDesire> OnLocationDesireActivated;

        public event Action<CharacterLocationDesire> OnLocationDesireConditionUpdated;

        public event Action<CharacterLocationDesire> OnLocationDesireSatisfied;

        public event Action<CharacterLocationDesire> OnLocationDesireCanceled;
        
        /// <summary>
        /// Queues the desire and also lists it for removal from the waiting list, so the next
        /// UpdateWaitingDesires stops updating it. It then tries a promotion at once, which may
        /// pick an earlier queued desire instead of this one.
        /// </summary>
        public void PushDesire(CharacterLocationDesire desire)
        {
            this.m_LocationDesiresQueue.Add(desire);
            desire.m_Description.m_State = CharacterDesire.CharacterDesireState.Queued;
            this.m_WaitingLocationDesiresTrash.Add(desire);
            this.TryToPopDesire();
        }

        private void TryToPopDesire()
        {
            if ((this.m_ActiveLocationDesires != null) && (this.m_ActiveLocationDesires.Count > 0))
            {
                // Rewarded entries are gathered first and removed in a second loop, because
                // removing from a List during its own foreach throws InvalidOperationException.
                List<CharacterLocationDesire> toRemove = new List<CharacterLocationDesire>();
                foreach (var ald in this.m_ActiveLocationDesires)
                {
                    if (ald.m_Description.m_State == CharacterDesire.CharacterDesireState.Rewarded)
                    {
                        toRemove.Add(ald);
                    }
                }
                foreach(var remove in toRemove)
                {
                    this.m_ActiveLocationDesires.Remove(remove);
                }
                toRemove.Clear();
            }
            if ((this.m_ActiveLocationDesires != null) && (this.m_ActiveLocationDesires.Count < this.m_ActiveDesiresMax)
               && (this.m_LocationDesiresQueue != null) && (this.m_LocationDesiresQueue.Count > 0))
            {
                // Takes the first queued desire whose character has no active desire. It leaves
                // the queue even when GenerateDesire returns false, and the break allows one
                // promotion per call. Example: with an empty active list and queue [A, B], A
                // becomes active and B waits for a later call.
                for (int i = 0; i < this.m_LocationDesiresQueue.Count; i++)
                {
                    CharacterLocationDesire currentDesire = this.m_LocationDesiresQueue[i];
                    if (this.m_ActiveLocationDesires.Find((d) => d.m_Description.m_Character == currentDesire.m_Description.m_Character) == null)
                    {
                        if (this.GenerateDesire(currentDesire))
                        {
                            this.m_ActiveLocationDesires.Add(currentDesire);

                            if (this.OnLocationDesireActivated != null)
                            {
                                this.OnLocationDesireActivated(currentDesire);
                            }
                        }
                        this.m_LocationDesiresQueue.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Marks the desire Active and calls CheckPrebuilded on each possible building group with
        /// the map and the current location id. It then runs a first satisfaction check and saves
        /// the record before returning.
        /// </summary>
        private bool GenerateDesire(CharacterLocationDesire desire)
        {
            bool result = true;

            if (result)
            {
                desire.m_Description.m_State = CharacterDesire.CharacterDesireState.Active;

                if (desire.m_Description.m_PossibleBuildings != null)
                {
                    Map.Map map = Singleton<Map.Map>.Instance;
                    byte locationId = map.LocationsManager.CurrentLocationId;
                    for (int i = 0; i < desire.m_Description.m_PossibleBuildings.Length; i++)
                    {
                        desire.m_Description.m_PossibleBuildings[i].CheckPrebuilded(map, locationId);
                    }
                    desire.CheckSatisfaction(null);
                }
            }
            else
            {
                desire.m_Description.m_State = CharacterDesire.CharacterDesireState.Missed;
            }

            this.SaveDesire(desire);


            return result;
        }

        /// <summary>
        /// The key joins the character name and the decoration id, e.g. decoration id "d1" gives a
        /// key ending in "_d1".
        /// </summary>
        private DialogMessage GetDialogMessageLocalizationKey(CitizenName characterName, string decorationdId)
        {
            return new DialogMessage(characterName, "character_desire_" + characterName.ToString() + "_" + decorationdId, DialogMessage.MessageEmotion.Narrative, false, null, true, null);
        }

        /// <summary>
        /// Clears the config and reloads both arrays from it; the active, queued and waiting lists
        /// keep their contents.
        /// </summary>
        public void Reset()
        {
            CharacterLocationDesiresConfig.Clear();
            this.m_AllLocationDesires = CharacterLocationDesiresConfig.Instance.allList.ToArray();
            this.m_UsedLocationDesires = CharacterLocationDesiresConfig.Instance.usedList.ToArray();
        }

        /// <summary>
        /// Subscribes with +=, so calling this twice makes OnQuestRewarded run twice for each
        /// rewarded quest.
        /// </summary>
        public void GeneralLoad()
        {
            Singleton<GameQuestsSingleton>.Instance.QuestsManager.QuestRewardedCallback += this.OnQuestRewarded;
            this.m_AllLocationDesires = CharacterLocationDesiresConfig.Instance.allList.ToArray();
            this.m_UsedLocationDesires = CharacterLocationDesiresConfig.Instance.usedList.ToArray();
        }

        /// <summary>
        /// Creates fresh lists and fills them from the saved records in array order, so
        /// m_UsedLocationDesires must already be loaded. Handlers attached before this call receive
        /// Activated and Satisfied events for the restored desires.
        /// </summary>
        public void SpecialLoad()
        {
            this.m_ActiveLocationDesires = new List<CharacterLocationDesire>();
            this.m_LocationDesiresQueue = new List<CharacterLocationDesire>();
            this.m_WaitingLocationDesires = new List<CharacterLocationDesire>();
            this.m_WaitingLocationDesiresTrash = new List<CharacterLocationDesire>();


            int activeDesiresCount = 0;


            foreach (var ud in this.m_UsedLocationDesires)
            {
                // An Active record clears the list before being added, which drops a Rewarded
                // entry placed earlier. activeDesiresCount caps restored Active and Satisfied
                // records at m_ActiveDesiresMax, and any beyond that are skipped.
                if ((ud.m_State == CharacterDesire.CharacterDesireState.Active) && (activeDesiresCount < this.m_ActiveDesiresMax))
                {
                    if (this.m_ActiveLocationDesires.Count > 0)
                    {
                        this.m_ActiveLocationDesires.Clear();
                    }
                    var newActiveDesire = new CharacterLocationDesire(ud);
                    this.m_ActiveLocationDesires.Add(newActiveDesire);
                    if (this.OnLocationDesireActivated != null)
                    {
                        this.OnLocationDesireActivated(newActiveDesire);
                    }
                    activeDesiresCount += 1;
                    continue;
                }
                if ((ud.m_State == CharacterDesire.CharacterDesireState.Satisfied) && (activeDesiresCount < this.m_ActiveDesiresMax))
                {
                    var newActiveDesire = new CharacterLocationDesire(ud);
                    this.m_ActiveLocationDesires.Add(newActiveDesire);
                    if (this.OnLocationDesireSatisfied != null)
                    {
                        this.OnLocationDesireSatisfied(newActiveDesire);
                    }
                    activeDesiresCount += 1;
                    continue;
                }
                // TryToPopDesire may promote this record at once, making it Active and saving it.
                // Promotions here do not raise activeDesiresCount, so a later Active record still
                // clears the list.
                if (ud.m_State == CharacterDesire.CharacterDesireState.Queued)
                {
                    this.m_LocationDesiresQueue.Add(new CharacterLocationDesire(ud));
                    this.TryToPopDesire();
                    continue;
                }
                // Waiting records resume their timer through ProceedTimer rather than starting a
                // new one.
                if (ud.m_State == CharacterDesire.CharacterDesireState.OnTimer)
                {
                    var newWaitingDesire = new CharacterLocationDesire(ud);
                    this.m_WaitingLocationDesires.Add(newWaitingDesire);
                    newWaitingDesire.ProceedTimer();
                    continue;
                }
                // Unless a desire is already active, a Rewarded entry replaces the active list but
                // does not increase activeDesiresCount. TryToPopDesire removes it later.
                if ((ud.m_State == CharacterDesire.CharacterDesireState.Rewarded) && (activeDesiresCount == 0))
                {
                    if (this.m_ActiveLocationDesires.Count > 0)
                    {
                        this.m_ActiveLocationDesires.Clear();
                    }

                    var newActiveDesire = new CharacterLocationDesire(ud);
                    this.m_ActiveLocationDesires.Add(newActiveDesire);
                    continue;
                }
            }
        }

        public void OnQuestRewarded(PuzzleQuest quest, Action action)
        {
            CharacterLocationDesireDescription newDesireData = Array.Find(this.m_AllLocationDesires, (q) => q.m_QuestId == quest.ID);
            if (newDesireData != null)
            {
                var newWaitingDesire = new CharacterLocationDesire(newDesireData);
                newWaitingDesire.StartTimer();
                this.m_WaitingLocationDesires.Add(newWaitingDesire);
                this.SaveDesire(newWaitingDesire);

                if (!Tutorial.IsTutorialPlayed(Tutorial.Type.ToDoList))
                {
                    Tutorial.StartTutorial(Tutorial.Type.ToDoList);
                }
                else
                {
                    var hud = Singleton<Map.Map>.Instance.m_HUD;
                    hud.m_ToDoListButton.gameObject.SetActive(true);
                    // When the buildings store button is visible at the same height as the to-do
                    // button, it is moved up by the to-do button's height so the two no longer sit
                    // on the same row.
                    if (hud.m_BuildingsStoreButton.gameObject.activeInHierarchy &&
                        (hud.m_BuildingsStoreButton.AttachedButton.image.rectTransform.localPosition.y == hud.m_ToDoListButton.AttachedButton.image.rectTransform.localPosition.y))
                    {
                        var rect = hud.m_BuildingsStoreButton.AttachedButton.image.rectTransform;
                        rect.localPosition += new UnityEngine.Vector3(0, hud.m_ToDoListButton.AttachedButton.image.rectTransform.sizeDelta.y);
                    }
                }
            }
        }

        /// <summary>
        /// Updates every waiting desire, then removes those listed for removal. This includes
        /// desires pushed while the loop ran, which is why removal comes only after it.
        /// </summary>
        public void UpdateWaitingDesires()
        {
            if (this.m_WaitingLocationDesires != null)
            {
                foreach (CharacterLocationDesire dsr in this.m_WaitingLocationDesires)
                {
                    dsr.UpdateDesire();
                }

                if ((this.m_WaitingLocationDesiresTrash != null) && (this.m_WaitingLocationDesiresTrash.Count > 0))
                {
                    foreach (CharacterLocationDesire dsr in this.m_WaitingLocationDesiresTrash)
                    {
                        this.m_WaitingLocationDesires.Remove(dsr);
                    }
                    this.m_WaitingLocationDesiresTrash.Clear();
                }
            }
        }

        /// <summary>
        /// With no building given, every active desire is re-checked. With a destroyed building,
        /// only desires that include its identifier are re-checked. Each checked desire is saved
        /// whether or not its state changed.
        /// </summary>
        public void UpdateActiveDesires(Map.MapObject destroyedBuilding = null)
        {
            if (this.m_ActiveLocationDesires != null)
            {
                foreach (CharacterLocationDesire dsr in this.m_ActiveLocationDesires)
                {
                    if (((destroyedBuilding != null) && (dsr.IsBuildingInDesire(destroyedBuilding.identifier)))
                        || (destroyedBuilding == null))
                    {
                        bool satisfaction = dsr.CheckSatisfaction(destroyedBuilding);
                        this.SaveDesire(dsr);
                        // If a desire is satisfied but nothing listens to
                        // OnLocationDesireSatisfied, the else branch raises
                        // OnLocationDesireConditionUpdated instead.
                        if (satisfaction && this.OnLocationDesireSatisfied != null)
                        {
                            this.OnLocationDesireSatisfied(dsr);
                        }
                        else if (this.OnLocationDesireConditionUpdated != null)
                        {
                            this.OnLocationDesireConditionUpdated(dsr);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens the chest reward window with the desire's reward.
        /// </summary>
        public void OnGatheredDesireReward(CharacterLocationDesire desire)
        {
            var chestReward = DialogsManager.GetWindowReference<Game.Windows.UnityGui.ChestRewardWindow>("ChestReward");
            chestReward.Init(desire.m_Description.m_Reward, Standard_Assets.Utils.ChestController.ChestColor.Blue, () =>
            {
                desire.m_Description.m_State = CharacterDesire.CharacterDesireState.Rewarded;
                this.SaveDesire(desire);
                if (this.m_LocationDesiresQueue.Count > 0)
                {
                    this.TryToPopDesire();
                }
            }, false);
            var chestWindow = DialogsManager.GetWindowFSMUnityUI("ChestReward", string.Empty);
            chestWindow.Show(0f);
        }

        /// <summary>
        /// Writes the desire's current state into the matching saved record, or creates one, then
        /// persists the used list.
        /// </summary>
        private void SaveDesire(CharacterLocationDesire desire)
        {
            // Matches by quest id, so with duplicate ids only the first record is updated.
            var searchedRecorder = Array.Find(this.m_UsedLocationDesires, (d) => d.m_QuestId == desire.m_Description.m_QuestId);
            if (searchedRecorder != null)
            {
                searchedRecorder.m_State = desire.m_Description.m_State;
                searchedRecorder.m_PossibleBuildings = desire.m_Description.m_PossibleBuildings;
                searchedRecorder.m_TimerStartTime = desire.m_Description.m_TimerStartTime;
                searchedRecorder.m_TimerEndTime = desire.m_Description.m_TimerEndTime;

                // The existing record was changed in place, so rebuilding the config list from the
                // array is enough to carry the change.
                CharacterLocationDesiresConfig.Instance.usedList = new List<CharacterLocationDesireDescription>(this.m_UsedLocationDesires);
            }
            else
            {
                searchedRecorder = new CharacterLocationDesireDescription();
                searchedRecorder.m_QuestId = desire.m_Description.m_QuestId;
                searchedRecorder.m_GeneralPhraseLocalizationId = desire.m_Description.m_GeneralPhraseLocalizationId;
                searchedRecorder.m_State = desire.m_Description.m_State;
                searchedRecorder.m_Character = desire.m_Description.m_Character;
                searchedRecorder.m_Reward = desire.m_Description.m_Reward;
                searchedRecorder.m_Timeout = desire.m_Description.m_Timeout;
                searchedRecorder.m_Reward = desire.m_Description.m_Reward;
                if (desire.m_Description.m_PossibleBuildings != null)
                {
                    // The new record gets its own array, so replacing an element in the desire's
                    // array later does not change it. The update path above, by contrast, stores
                    // the desire's array itself.
                    searchedRecorder.m_PossibleBuildings = new CharacterLocationDesireDescription.BuildingsGroupToRestorateDescription[desire.m_Description.m_PossibleBuildings.Length];
                    for (int i = 0; i < desire.m_Description.m_PossibleBuildings.Length; i++)
                    {
                        searchedRecorder.m_PossibleBuildings[i] = desire.m_Description.m_PossibleBuildings[i];
                    }
                }
                searchedRecorder.m_TimerStartTime = desire.m_Description.m_TimerStartTime;
                searchedRecorder.m_TimerEndTime = desire.m_Description.m_TimerEndTime;
                CharacterLocationDesiresConfig.Instance.usedList = new List<CharacterLocationDesireDescription>(this.m_UsedLocationDesires);
                // The config list is rebuilt from the array, the new record is appended, and the
                // array is refreshed from it, so both hold the same records.
                CharacterLocationDesiresConfig.Instance.usedList.Add(searchedRecorder);
                this.m_UsedLocationDesires = CharacterLocationDesiresConfig.Instance.usedList.ToArray();
            }
            // Saving runs on both paths, after the config list has been refreshed.
            CharacterLocationDesiresConfig.Instance.SaveUsed();
        }

        /// <summary>
        /// Returns the first active desire, or null before SpecialLoad or when none is active. It
        /// can be a Rewarded entry restored by SpecialLoad until TryToPopDesire removes it.
        /// </summary>
        public CharacterLocationDesire ActiveDesire
        {
            get
            {
                if ((this.m_ActiveLocationDesires != null) && (this.m_ActiveLocationDesires.Count > 0))
                {
                    return this.m_ActiveLocationDesires[0];
                }
                return null;
            }
        }
        /// <summary>
        /// True once any desire has a saved record, whatever its state, waiting ones included.
        /// Needs the array loaded by GeneralLoad or Reset.
        /// </summary>
        public bool EverHadActiveDesires
        {
            get
            {
                return (this.m_UsedLocationDesires.Length > 0);
            }
        }

    }
}
