/*
 * Chooses and shows the phrases that town characters say. A citizen for the current puzzle quest
 * is picked by weight from the config, excluding the quest's initiating character and anyone with
 * an open desire. A story type is then chosen from how many days the player was away, and a phrase
 * is picked by weight within that story. The phrase is localized, the map zooms onto the speaker
 * while touch is locked, and it is shown once the zoom ends. The last citizen and goddess that
 * spoke are kept so that clicks elsewhere can silence them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
using Quests;

namespace Map.Minions
{
    public class CharacterPhrasesManager : Singleton<CharacterPhrasesManager>
    {
        /// <summary>
        /// Day thresholds used by ChooseCharacterStory to pick the welcome story band.
        /// </summary>
        private const int m_DaysInTwoMonths = 60;
        private const int m_DaysInOneMonth = 30;

        /// <summary>
        /// Zoom level and time passed to mapPanZoom.ZoomTo before a phrase is shown.
        /// </summary>
        private const float m_ConditionPhraseZoom = 4.2f;
        private const float m_ConditionPhraseZoomTime = 1f;

        /// <summary>
        /// The speakers last registered through SetTalkingCharacter and SetTalkingGoddess; the
        /// click handlers silence them, and nothing in this class resets them to null.
        /// </summary>
        private ScenarioCitizenTalk m_TalkingCharacter;
        private GoddessTalk m_TalkingGoddess;

        private CharacterPhrasesConfig m_Config = null;
        /// <summary>
        /// CharacterPhrasesConfig.Instance is fetched on first read and cached after that.
        /// </summary>
        private CharacterPhrasesConfig Config {
            get {
                if (m_Config == null) {
                    m_Config = CharacterPhrasesConfig.Instance;
                }

                return m_Config;
            }
        }

        /// <summary>
        /// Only stored and exposed here; no code in this class reads it.
        /// </summary>
        private bool m_DontShowTalks;

        public bool DontShowTalks {
            get { return m_DontShowTalks; }
            set { m_DontShowTalks = value; }
        }

        /// <summary>
        /// Yields one frame at a time until the clouds transition stops moving, then ends without
        /// doing anything further.
        /// </summary>
        public IEnumerator CheckConditionsOnTownLoaded()
        {
            var cloudsTransition = Game.Main.Instance.synchronizer.cloudsTransition;
            while (cloudsTransition.AreMoving) {
                yield return null;
            }

            yield break;
        }

        /// <summary>
        /// Returns null when the config lists no characters for this puzzle and quest, or when
        /// every listed character is excluded.
        /// </summary>
        private CharacterPhrasesPuzzleQuestCharacter ChooseCharacter(Puzzle currentPuzzle, PuzzleQuest currentQuest)
        {
            var allCharsInQuest = Config.GetCharacters(currentPuzzle.ID, currentQuest.ID);
            if (allCharsInQuest.Count > 0) {
                var availableChars = new List<CharacterPhrasesPuzzleQuestCharacter>();

                CharacterDesiresManager desiresManager = GameQuestsSingleton.Instance.CharacterDesiresManager;
                CharacterHelpDesiresManager helpDesiresManager = GameQuestsSingleton.Instance.CharacterHelpDesiresManager;
                foreach (var character in allCharsInQuest) {
                    // The initiating character comes from the quests manager's current quest, not
                    // from the currentQuest argument.
                    if (GameQuestsSingleton.Instance.QuestsManager.CurrentQuest.InitCharacter == character.m_Name ||
                        desiresManager.DoesCharacterHaveDesire(character.m_Name) ||
                        helpDesiresManager.DoesCharacterHaveDesire(character.m_Name)) {
                        continue;
                    }

                    availableChars.Add(character);
                }

                // The weighted draw runs only when there are two or more candidates; a single
                // candidate is returned directly.
                if (availableChars.Count > 1) {
                    return PickRandomCharacter(availableChars);
                } else if (availableChars.Count == 1) {
                    return availableChars[0];
                }

                return null;
            }

            return null;
        }

        /// <summary>
        /// Roulette pick: each character owns a slice of [0, sum) as wide as its weight. With
        /// weights 3 and 1 the sum is 4, Random.Range returns 0 to 3, values 0 to 2 pick the first
        /// character and 3 picks the second.
        /// </summary>
        private CharacterPhrasesPuzzleQuestCharacter PickRandomCharacter(List<CharacterPhrasesPuzzleQuestCharacter> availableCharacters)
        {
            int weightsSum = 0;
            foreach (var description in availableCharacters) {
                weightsSum += description.m_Weight;
            }

            var randomWeight = Random.Range(0, weightsSum);
            int currentWeight = 0;
            int nextWeight = 0;
            int indexInList = 0;
            for (int i = 0; i < availableCharacters.Count; i++) {
                nextWeight = nextWeight + availableCharacters[i].m_Weight;
                // If all weights are 0, Random.Range(0, 0) returns 0, no slice contains it, and
                // indexInList stays 0, so the first character is returned.
                if (currentWeight <= randomWeight && randomWeight < nextWeight) {
                    indexInList = i;
                    break;
                } else {
                    currentWeight = nextWeight;
                }
            }

            return availableCharacters[indexInList];
        }

        /// <summary>
        /// The candidates are at most one welcome band chosen by days away, plus WelcomeStandard,
        /// plus SomethingToBuild when the puzzle reward has a building id. For example, 45 days
        /// away gives WelcomeFromMonthTo2Months and WelcomeStandard.
        /// </summary>
        private CharacterPhrasesPuzzleQuestCharacterStory ChooseCharacterStory(Puzzle currentPuzzle, PuzzleQuest currentQuest
            , CharacterPhrasesPuzzleQuestCharacter character, int daysOutside)
        {
            var availableStoryTypes = new List<CharacterPhrasesPuzzleQuestCharacterStoryType>();

            if (daysOutside >= m_DaysInTwoMonths) {
                availableStoryTypes.Add(CharacterPhrasesPuzzleQuestCharacterStoryType.WelcomeFrom2Months);
            } else if (m_DaysInOneMonth <= daysOutside && daysOutside < m_DaysInTwoMonths) {
                availableStoryTypes.Add(CharacterPhrasesPuzzleQuestCharacterStoryType.WelcomeFromMonthTo2Months);
            } else if (6 <= daysOutside && daysOutside < m_DaysInOneMonth) {
                availableStoryTypes.Add(CharacterPhrasesPuzzleQuestCharacterStoryType.WelcomeFrom6DaysToMonth);
            } else if (2 <= daysOutside && daysOutside < 5)
            {
                availableStoryTypes.Add(CharacterPhrasesPuzzleQuestCharacterStoryType.WelcomeFrom2To5Days);
            }

            // WelcomeStandard is always added, so at least one story type is always offered.
            availableStoryTypes.Add(CharacterPhrasesPuzzleQuestCharacterStoryType.WelcomeStandard);

            if (!string.IsNullOrEmpty(currentPuzzle.Reward.BuildingInfo.Id)) {
                availableStoryTypes.Add(CharacterPhrasesPuzzleQuestCharacterStoryType.SomethingToBuild);
            }

            return PickRandomCharacterStory(character, availableStoryTypes);
        }

        /// <summary>
        /// Only the first story of each type in m_Stories is considered. Unlike the other two
        /// pickers, this returns null rather than a fallback when no story matches or every
        /// matching weight is 0.
        /// </summary>
        private CharacterPhrasesPuzzleQuestCharacterStory PickRandomCharacterStory(CharacterPhrasesPuzzleQuestCharacter character,
            List<CharacterPhrasesPuzzleQuestCharacterStoryType> appliableStoryTypes) {
            var availableStories = new List<CharacterPhrasesPuzzleQuestCharacterStory>();

            foreach (var storyType in appliableStoryTypes) {
                var story = character.m_Stories.Find(s => s.m_StoryType == storyType);
                if (story != null) {
                    availableStories.Add(story);
                }
            }

            int weightsSum = 0;
            foreach (var description in availableStories) {
                weightsSum += description.m_Weight;
            }

            var randomWeight = Random.Range(0, weightsSum);
            int currentWeight = 0;
            int nextWeight = 0;
            CharacterPhrasesPuzzleQuestCharacterStory chosenStory = null;
            for (int i = 0; i < availableStories.Count; i++) {
                nextWeight = nextWeight + availableStories[i].m_Weight;
                if (currentWeight <= randomWeight && randomWeight < nextWeight) {
                    chosenStory = availableStories[i];
                    break;
                } else {
                    currentWeight = nextWeight;
                }
            }

            return chosenStory;
        }

        /// <summary>
        /// Same roulette as PickRandomCharacter, applied to the story's phrases; index 0 is the
        /// fallback, so the story needs at least one phrase.
        /// </summary>
        private CharacterPhrasesPuzzleQuestCharacterStoryPhrase ChooseCharacterStoryPhrase(CharacterPhrasesPuzzleQuestCharacterStory story)
        {
            int weightsSum = 0;
            foreach (var description in story.m_Phrases) {
                weightsSum += description.m_Weight;
            }

            var randomWeight = Random.Range(0, weightsSum);
            int currentWeight = 0;
            int nextWeight = 0;
            int indexInList = 0;
            for (int i = 0; i < story.m_Phrases.Count; i++) {
                nextWeight = nextWeight + story.m_Phrases[i].m_Weight;
                if (currentWeight <= randomWeight && randomWeight < nextWeight) {
                    indexInList = i;
                    break;
                } else {
                    currentWeight = nextWeight;
                }
            }

            return story.m_Phrases[indexInList];
        }

        private void ShowPhrase(Quests.CitizenName character
            , CharacterPhrasesPuzzleQuestCharacterStoryType storyType, CharacterPhrasesPuzzleQuestCharacterStoryPhrase phrase
            , PuzzleQuest quest) {
            string phraseToSay;
            // When no translation is found, the localization id itself is shown as the text.
            if (LocalizationManager.TryGetTranslation(phrase.m_LocalizationId, out phraseToSay, true, 0, true, false, (GameObject) null, (string) null)) {
                // such means that this is in localization manager
                if (storyType == CharacterPhrasesPuzzleQuestCharacterStoryType.SomethingToBuild) {
                    // SomethingToBuild translations take the reward building id as their {0}
                    // argument.
                    phraseToSay = string.Format(phraseToSay, quest.Reward.BuildingInfo.Id);
                }
            } else {
                phraseToSay = phrase.m_LocalizationId;
            }

            if (character == Quests.CitizenName.Goddess) {
            } else {
                ShowCitizenPhrase(character, phraseToSay);
            }
        }

        /// <summary>
        /// Public entry for a thanks phrase: it is translated if possible, otherwise shown raw,
        /// then sent to the goddess or the named citizen.
        /// </summary>
        public void ShowHelpDesireSolutionPhrase(Quests.CitizenName character, string thanksPhrase)
        {
            string phraseToSay;
            if (!LocalizationManager.TryGetTranslation(thanksPhrase, out phraseToSay, true, 0, true, false, (GameObject) null, (string) null)) {
                phraseToSay = thanksPhrase;
            }

            if (character == Quests.CitizenName.Goddess) {
                ShowGoddessPhrase(phraseToSay);
            } else {
                ShowCitizenPhrase(character, phraseToSay);
            }
        }

        private void ShowCitizenPhrase(CitizenName character, string phraseToSay)
        {
            var model = SpecialCitizensController.Instance.GetCitizen(character);

            var citizenTalk = model.GetComponent<ScenarioCitizenTalk>();

            // Touch input stays locked until the zoom finishes, and the phrase appears only in the
            // zoom's completion callback.
            TouchLocker.Lock(-1f);
            // The zoom target is the world position of the citizen's current navigation cell.
            var pos = MapMinionNavigation.NavCell2WorldPosition(model.Model.Minion.Row, model.Model.Minion.Column);

            Map.Instance.mapPanZoom.ZoomTo(m_ConditionPhraseZoom, pos, m_ConditionPhraseZoomTime).OnComplete(() => {
                TouchLocker.Unlock();
                citizenTalk.ShowPhrase(phraseToSay);
            });
        }

        private void ShowGoddessPhrase(string phraseToSay)
        {
            var goddess = Map.Instance.MapObjectsController.FindExistingObject("goddess");
            var goddessTalk = goddess.GetComponent<GoddessTalk>();

            TouchLocker.Lock(-1f);
            // The zoom targets the map cell offset by 3 on each axis from the goddess object's x
            // and y.
            Map.Instance.mapPanZoom.ZoomTo(m_ConditionPhraseZoom, Map.Instance.Cell2WorldPosition(goddess.x + 3, goddess.y + 3), m_ConditionPhraseZoomTime).OnComplete(() => {
                TouchLocker.Unlock();
                goddessTalk.ShowConditionPhrase(phraseToSay);
            });
        }

        /// <summary>
        /// Once the main game is complete, stories come from the fixed "fin00" puzzle and
        /// "fin00q00" quest; before that they come from the current puzzle and quest.
        /// </summary>
        public CharacterPhrasesPuzzleQuestCharacterStory GetNewStory(Quests.CitizenName characterName)
        {
            var qm = GameQuestsSingleton.Instance.QuestsManager;
            if (qm.IsMainGameComplete) {
                return CharacterPhrasesConfig.Instance.GetRandomStory("fin00", "fin00q00", characterName);
            }

            return CharacterPhrasesConfig.Instance.GetRandomStory(qm.CurrentPuzzle.ID, qm.CurrentQuest.ID, characterName);
        }

        /// <summary>
        /// The previous citizen is silenced only if a different one was clicked, so clicking the
        /// same citizen again does not interrupt it; any goddess is silenced either way.
        /// </summary>
        public void SetTalkingCharacter(ScenarioCitizenTalk newClickedCharacter)
        {
            if (m_TalkingCharacter != newClickedCharacter && m_TalkingCharacter != null) {
                m_TalkingCharacter.ShutUp();
            }

            if (m_TalkingGoddess != null) {
                m_TalkingGoddess.ShutUp();
            }

            m_TalkingCharacter = newClickedCharacter;
        }

        /// <summary>
        /// Silences the current citizen and replaces the stored goddess without silencing the
        /// previous one.
        /// </summary>
        public void SetTalkingGoddess(GoddessTalk goddess)
        {
            if (m_TalkingCharacter != null) {
                m_TalkingCharacter.ShutUp();
            }

            m_TalkingGoddess = goddess;
        }

        /// <summary>
        /// A talking goddess keeps talking when the clicked object's identifier is "goddess"; any
        /// other object click silences her. A talking citizen is silenced on every object click.
        /// </summary>
        public void OnMapObjectClick(MapObject building)
        {
            if (m_TalkingCharacter != null) {
                m_TalkingCharacter.ShutUp();
            }

            if (m_TalkingGoddess != null && building.identifier != "goddess") {
                m_TalkingGoddess.ShutUp();
            }
        }

        public void OnLocationClick()
        {
            ForceShutUp();
        }

        /// <summary>
        /// The references are kept, so later calls send ShutUp to the same objects again.
        /// </summary>
        public void ForceShutUp()
        {
            if (m_TalkingCharacter != null) {
                m_TalkingCharacter.ShutUp();
            }

            if (m_TalkingGoddess != null) {
                m_TalkingGoddess.ShutUp();
            }
        }
    }
}
