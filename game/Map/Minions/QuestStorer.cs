/*
 * Stores character phrase data in a shared instance created and loaded on first access, split into
 * two puzzle lists: one for phrases by click and one for phrases by condition. Each puzzle holds
 * quests, each quest holds characters, each character holds stories, and each story holds phrases.
 * The lookup methods walk this tree by puzzle id, quest id, character name and story title.
 * GetStory, GetRandomStory and GetPhrase search only the click list, while GetCharacters searches
 * only the condition list. GetJsonData and ParseJsonData turn both lists into one JSON object and
 * back.
 */
using System.Collections;
using System.Collections.Generic;
using Game;
using Quests;
using UnityEngine;

namespace Map.Minions
{
	/// <summary>
	/// One phrase entry: a localization id with a weight and an enable flag, kept as a hashtable
	/// under the keys "localization", "weight" and "enable".
	/// </summary>
	public class CharacterPhrasesPuzzleQuestCharacterStoryPhrase
	{
		public string m_LocalizationId = "Citizen/";
		public int m_Weight = 1;
		public bool m_Enable = true;
		
		/// <summary>
		/// All three keys are required. A missing key yields null from the Hashtable indexer, and
		/// ToString then throws; int.Parse and bool.Parse throw on text they cannot read.
		/// </summary>
		public void SetHashtable(Hashtable h)
		{
			m_LocalizationId   = h["localization"].ToString();
			m_Weight           = int.Parse(h["weight"].ToString());
			m_Enable           = bool.Parse(h["enable"].ToString());
		}

		public Hashtable ToHashtable()
		{
			return new Hashtable()
			       {
				       { "localization", m_LocalizationId },
				       { "weight", m_Weight },
				       { "enable", m_Enable }
			       };
		}
	}

	public class CharacterPhrasesConfig : BaseGameConfig
	{
		private static CharacterPhrasesConfig _instance = null;

		public static CharacterPhrasesConfig Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new CharacterPhrasesConfig();
					_instance.LoadInGame();
				}

				return _instance;
			}
		}

		/// <summary>
		/// Path built from GetName, giving "Assets/Resources/default-characters_phrases.json".
		/// </summary>
		public string FileName
		{
			get
			{
				return "Assets/Resources/" + GetName() + ".json";
			}
		}

		public List<CharacterPhrasesPuzzle> m_PhrasesByClickPuzzles = new List<CharacterPhrasesPuzzle>();
		public List<CharacterPhrasesPuzzle> m_PhrasesByConditionPuzzles = new List<CharacterPhrasesPuzzle>();

		public bool ArePhrasesByClickEmpty     { get { return m_PhrasesByClickPuzzles.Count == 0; } }
		public bool ArePhrasesByConditionEmpty { get { return m_PhrasesByConditionPuzzles.Count == 0; } }

		/// <summary>
		/// Appends an empty puzzle and returns it so the caller can fill it in; the list is not
		/// re-sorted.
		/// </summary>
		public CharacterPhrasesPuzzle AddNewPhrasesByClickPuzzle()
		{
			CharacterPhrasesPuzzle puzzle = new CharacterPhrasesPuzzle();
			m_PhrasesByClickPuzzles.Add(puzzle);
			return puzzle;
		}

		public CharacterPhrasesPuzzle AddNewPhrasesByConditionPuzzle()
		{
			CharacterPhrasesPuzzle puzzle = new CharacterPhrasesPuzzle();
			m_PhrasesByConditionPuzzles.Add(puzzle);
			return puzzle;
		}
		
		/// <summary>
		/// Orders by puzzle id with string.CompareTo, which is culture-sensitive, unlike the
		/// ordinal sort used for desires.
		/// </summary>
		public void SortPhrasesByClickPuzzles()
		{
			m_PhrasesByClickPuzzles.Sort(delegate(CharacterPhrasesPuzzle x, CharacterPhrasesPuzzle y)
			{
				return x.m_Id.CompareTo(y.m_Id);
			});
		}

		public void SortPhrasesByConditionPuzzles()
		{
			m_PhrasesByConditionPuzzles.Sort(delegate(CharacterPhrasesPuzzle x, CharacterPhrasesPuzzle y)
			{
				return x.m_Id.CompareTo(y.m_Id);
			});
		}

		/// <summary>
		/// Sorts one puzzle's quests in place by quest id. SortCharacters and SortStories do the
		/// same one level down, so a full ordering needs one call per puzzle, quest and character.
		/// </summary>
		public void SortQuests(CharacterPhrasesPuzzle puzzle)
		{
			puzzle.m_Quests.Sort(delegate(CharacterPhrasesPuzzleQuest x, CharacterPhrasesPuzzleQuest y)
			{
				return x.m_Id.CompareTo(y.m_Id);
			});
		}

		/// <summary>
		/// Characters are ordered by the ToString text of their names.
		/// </summary>
		public void SortCharacters(CharacterPhrasesPuzzleQuest quest)
		{
			quest.m_Characters.Sort(delegate(CharacterPhrasesPuzzleQuestCharacter x, CharacterPhrasesPuzzleQuestCharacter y)
			{
				return x.m_Name.ToString().CompareTo(y.m_Name.ToString());
			});
		}

		public void SortStories(CharacterPhrasesPuzzleQuestCharacter character)
		{
			character.m_Stories.Sort(delegate(CharacterPhrasesPuzzleQuestCharacterStory x, CharacterPhrasesPuzzleQuestCharacterStory y)
			{
				return x.m_Title.CompareTo(y.m_Title);
			});
		}

		public List<string> GetPhrasesByClickPuzzleNames()
		{
			List<string> phrasesByClickPuzzleNames = new List<string>();
			for (int i = 0; i < m_PhrasesByClickPuzzles.Count; i++)
			{
				phrasesByClickPuzzleNames.Add(m_PhrasesByClickPuzzles[i].m_Id);
			}
			return phrasesByClickPuzzleNames;
		}

		public List<string> GetPhrasesByConditionPuzzleNames()
		{
			List<string> phrasesByConditionPuzzleNames = new List<string>();
			for (int i = 0; i < m_PhrasesByConditionPuzzles.Count; i++)
			{
				phrasesByConditionPuzzleNames.Add(m_PhrasesByConditionPuzzles[i].m_Id);
			}
			return phrasesByConditionPuzzleNames;
		}

		public List<string> GetQuestNames(CharacterPhrasesPuzzle puzzle)
		{
			List<string> phrasesByClickQuestNames = new List<string>();
			for (int i = 0; i < puzzle.m_Quests.Count; i++)
			{
				phrasesByClickQuestNames.Add(puzzle.m_Quests[i].m_Id);
			}
			return phrasesByClickQuestNames;
		}

		/// <summary>
		/// Walks puzzle, quest, character and story in turn, taking the first match at each level.
		/// Any miss logs one error naming all four keys and returns null, so callers must handle
		/// null.
		/// </summary>
		public CharacterPhrasesPuzzleQuestCharacterStory GetStory(string puzzleId, string questId, CitizenName characterName, string storyTitle)
		{
			CharacterPhrasesPuzzle puzzle = m_PhrasesByClickPuzzles.Find(delegate(CharacterPhrasesPuzzle p) { return p.m_Id == puzzleId; });
			if (puzzle != null)
			{
				CharacterPhrasesPuzzleQuest quest = puzzle.m_Quests.Find(delegate(CharacterPhrasesPuzzleQuest q) { return q.m_Id == questId; });
				if (quest != null)
				{
					CharacterPhrasesPuzzleQuestCharacter character = quest.m_Characters.Find(delegate(CharacterPhrasesPuzzleQuestCharacter c) { return c.m_Name == characterName; });
					if (character != null)
					{
						CharacterPhrasesPuzzleQuestCharacterStory story = character.m_Stories.Find(delegate(CharacterPhrasesPuzzleQuestCharacterStory s) { return s.m_Title == storyTitle; });
						if (story != null)
						{
							return story;
						}
					}
				}
			}

			Debug.LogError(string.Format("No such story: {0} by {1} during quest {2} in location {3}", storyTitle, characterName.ToString(), questId, puzzleId));
			return null;
		}

		/// <summary>
		/// Same walk as GetStory down to the character, then picks one of its stories at random.
		/// </summary>
		public CharacterPhrasesPuzzleQuestCharacterStory GetRandomStory(string puzzleId, string questId, CitizenName characterName)
		{
			CharacterPhrasesPuzzle puzzle = m_PhrasesByClickPuzzles.Find(delegate(CharacterPhrasesPuzzle p) { return p.m_Id == puzzleId; });
			if (puzzle != null)
			{
				CharacterPhrasesPuzzleQuest quest = puzzle.m_Quests.Find(delegate (CharacterPhrasesPuzzleQuest q) { return q.m_Id == questId; });
				if (quest != null)
				{
					CharacterPhrasesPuzzleQuestCharacter character = quest.m_Characters.Find(delegate(CharacterPhrasesPuzzleQuestCharacter c) { return c.m_Name == characterName; });
					if (character != null)
					{
						// The upper bound is exclusive for the integer overload. A character with
						// no stories falls through to the error log.
						if (character.m_Stories.Count > 0)
						{
							int randomStoryIndex = Random.Range(0, character.m_Stories.Count);
							CharacterPhrasesPuzzleQuestCharacterStory randomSrory = character.m_Stories[randomStoryIndex];
							return randomSrory;
						}
					}
				}
			}

			Debug.LogError(string.Format("No stories for character: {0} during quest {1} in location {2}", characterName.ToString(), questId, puzzleId));
			return null;
		}

		/// <summary>
		/// Returns the localization id of the phrase at the zero-based phraseNumber, so 0 gives the
		/// first phrase. Only the upper bound is checked. Any failed step logs an error and returns
		/// the text "oops!" instead of null.
		/// </summary>
		public string GetPhrase(string puzzleId, string questId, CitizenName characterName, string storyTitle, int phraseNumber)
		{
			CharacterPhrasesPuzzle puzzle = m_PhrasesByClickPuzzles.Find(delegate(CharacterPhrasesPuzzle p) { return p.m_Id == puzzleId; });
			if (puzzle != null)
			{
				CharacterPhrasesPuzzleQuest quest = puzzle.m_Quests.Find(delegate (CharacterPhrasesPuzzleQuest q) { return q.m_Id == questId; });
				if (quest != null)
				{
					CharacterPhrasesPuzzleQuestCharacter character = quest.m_Characters.Find(delegate(CharacterPhrasesPuzzleQuestCharacter c) { return c.m_Name == characterName; });
					if (character != null)
					{
						CharacterPhrasesPuzzleQuestCharacterStory story = character.m_Stories.Find(delegate(CharacterPhrasesPuzzleQuestCharacterStory s) { return s.m_Title == storyTitle; });
						if (story != null)
						{
							if (phraseNumber < story.m_Phrases.Count)
							{
								return story.m_Phrases[phraseNumber].m_LocalizationId;
							}
						}
					}
				}
			}

			Debug.LogError(string.Format("No phrase number {0} in story {1} by {2} during quest {3} in location {4}", phraseNumber.ToString(), storyTitle, characterName.ToString(), questId, puzzleId));
			return "oops!";
		}

		/// <summary>
		/// Unlike the three lookups above, this searches the condition list, logs nothing, and
		/// returns a new empty list when the puzzle or quest is missing. On success it returns the
		/// quest's own m_Characters list, so changes to the result change the config.
		/// </summary>
		public List<CharacterPhrasesPuzzleQuestCharacter> GetCharacters(string puzzleId, string questId)
		{
			List<CharacterPhrasesPuzzleQuestCharacter> characters = new List<CharacterPhrasesPuzzleQuestCharacter>();

			CharacterPhrasesPuzzle puzzle = m_PhrasesByConditionPuzzles.Find(delegate(CharacterPhrasesPuzzle p) { return p.m_Id == puzzleId; });
			if (puzzle != null)
			{
				CharacterPhrasesPuzzleQuest quest = puzzle.m_Quests.Find(delegate (CharacterPhrasesPuzzleQuest q) { return q.m_Id == questId; });
				if (quest != null)
				{
					characters = quest.m_Characters;
				}
			}

			return characters;
		}

		public override string GetName()
		{
			return "default-characters_phrases";
		}

		/// <summary>
		/// Writes {"data":{"phrasesByClick":[...],"phrasesByCondition":[...]}}, with each array
		/// holding one hashtable per puzzle in current list order.
		/// </summary>
		public override string GetJsonData()
		{
			// phrases by click
			ArrayList phrasesByClickArray = new ArrayList();
			foreach (CharacterPhrasesPuzzle puzzle in m_PhrasesByClickPuzzles)
			{
				phrasesByClickArray.Add(puzzle.ToHashtable());
			}
			
			// phrases by condition
			ArrayList phrasesByConditionArray = new ArrayList();
			foreach (CharacterPhrasesPuzzle puzzle in m_PhrasesByConditionPuzzles)
			{
				phrasesByConditionArray.Add(puzzle.ToHashtable());
			}

			// result
			Hashtable dataContainer = new Hashtable(2);
			dataContainer["phrasesByClick"] = phrasesByClickArray;
			dataContainer["phrasesByCondition"] = phrasesByConditionArray;

			string json = JSON.JsonEncode(new Hashtable(1) { { "data", dataContainer } });
			return json;
		}

		public override void ParseJsonData(string jsonData)
		{
			// Both lists are cleared first, so every early return below leaves the config empty.
			m_PhrasesByClickPuzzles.Clear();
			m_PhrasesByConditionPuzzles.Clear();

			Hashtable jsonObject = JSON.JsonDecode(jsonData) as Hashtable;
			if (jsonObject == null)
				return;

			// The "data" value must be a JSON object; any other value makes this cast give null.
			Hashtable dataContainer = jsonObject["data"] as Hashtable;

			ArrayList phrasesByClickArray = dataContainer.Get<ArrayList>("phrasesByClick");
			ArrayList phrasesByConditionArray = dataContainer.Get<ArrayList>("phrasesByCondition");

			// Both arrays must be present; if either is missing, neither list is filled.
			if (phrasesByClickArray == null || phrasesByConditionArray == null)
				return;

			for (int i = 0; i < phrasesByClickArray.Count; i++)
			{
				CharacterPhrasesPuzzle puzzle = new CharacterPhrasesPuzzle();
				puzzle.SetHashtable((Hashtable)phrasesByClickArray[i]);
				m_PhrasesByClickPuzzles.Add(puzzle);
			}
			
			for (int i = 0; i < phrasesByConditionArray.Count; i++)
			{
				CharacterPhrasesPuzzle puzzle = new CharacterPhrasesPuzzle();
				puzzle.SetHashtable((Hashtable)phrasesByConditionArray[i]);
				m_PhrasesByConditionPuzzles.Add(puzzle);
			}

			// Only the click list is sorted after loading; the condition list keeps file order.
			SortPhrasesByClickPuzzles();
		}
	}
}
