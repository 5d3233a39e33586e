/*
 * Models phrase puzzles as a four-level tree: a puzzle holds quests, each quest holds characters,
 * and each character holds stories. Every level writes itself to a Hashtable with fixed keys and
 * nests its children as an ArrayList of their own Hashtables. SetHashtable reads those same keys
 * back. SetHashtable adds to the existing child lists without clearing them, so loading into a
 * filled object appends duplicates. IsEmpty at each level looks only at its direct children.
 */
using System.Collections;
using System.Collections.Generic;
using Quests;

namespace Map.Minions
{
    public class CharacterPhrasesPuzzle
    {
        /// <summary>
        /// This placeholder id stays in place until SetHashtable overwrites it.
        /// </summary>
        public string m_Id = "locXX";
        public List<CharacterPhrasesPuzzleQuest> m_Quests = new List<CharacterPhrasesPuzzleQuest>();

        public void SetHashtable(Hashtable h)
        {
            // "id" and "quests" must both be present. A missing "id" throws on ToString, and a
            // missing or non-list "quests" makes the loop throw.
            m_Id = h["id"].ToString();
            ArrayList d = h["quests"] as ArrayList;
            foreach (object t in d)
            {
                CharacterPhrasesPuzzleQuest q = new CharacterPhrasesPuzzleQuest();
                q.SetHashtable(t as Hashtable);
                m_Quests.Add(q);
            }
        }

        public Hashtable ToHashtable()
        {
            Hashtable h = new Hashtable();
            h["id"] = m_Id;
            ArrayList d = new ArrayList();
            foreach (CharacterPhrasesPuzzleQuest q in m_Quests)
            {
                d.Add(q.ToHashtable());
            }
            h["quests"] = d;
            return h;
        }

        public bool IsEmpty
        {
            get { return m_Quests.Count == 0; }
        }

        /// <summary>
        /// A new quest is prefilled with one character per citizen name, in plot order. Each
        /// character starts with weight 1 and no stories.
        /// </summary>
        public CharacterPhrasesPuzzleQuest AddNewQuest()
        {
            CharacterPhrasesPuzzleQuest q = new CharacterPhrasesPuzzleQuest();

            CitizenName[] cns = CitizenNameExtension.GetCitizenNamesInPlotOrder();
            for (int i = 0; i < cns.Length; i++)
            {
                CharacterPhrasesPuzzleQuestCharacter c = new CharacterPhrasesPuzzleQuestCharacter();
                c.m_Name = cns[i];
                q.m_Characters.Add(c);
            }

            m_Quests.Add(q);
            return q;
        }
    }

    /// <summary>
    /// One quest inside a puzzle: an id plus the characters that take part in it.
    /// </summary>
    public class CharacterPhrasesPuzzleQuest
    {
        /// <summary>
        /// This placeholder id stays in place until SetHashtable overwrites it.
        /// </summary>
        public string m_Id = "locXXqYY";
        public List<CharacterPhrasesPuzzleQuestCharacter> m_Characters = new List<CharacterPhrasesPuzzleQuestCharacter>();

        public void SetHashtable(Hashtable h)
        {
            m_Id = h["id"].ToString();
            ArrayList d = h["characters"] as ArrayList;
            foreach (object t in d)
            {
                CharacterPhrasesPuzzleQuestCharacter q = new CharacterPhrasesPuzzleQuestCharacter();
                q.SetHashtable(t as Hashtable);
                m_Characters.Add(q);
            }
        }

        public Hashtable ToHashtable()
        {
            Hashtable h = new Hashtable();
            h["id"] = m_Id;
            ArrayList d = new ArrayList();
            foreach (CharacterPhrasesPuzzleQuestCharacter q in m_Characters)
            {
                d.Add(q.ToHashtable());
            }
            h["characters"] = d;
            return h;
        }

        public bool IsEmpty
        {
            get { return m_Characters.Count == 0; }
        }

        /// <summary>
        /// Unlike AddNewQuest's prefill, this character keeps the enum's default name.
        /// </summary>
        public CharacterPhrasesPuzzleQuestCharacter AddNewCharacter()
        {
            CharacterPhrasesPuzzleQuestCharacter c = new CharacterPhrasesPuzzleQuestCharacter();
            m_Characters.Add(c);
            return c;
        }
    }

    public class CharacterPhrasesPuzzleQuestCharacter
    {
        public CitizenName m_Name;
        /// <summary>
        /// Weight defaults to 1 and is stored as a plain integer.
        /// </summary>
        public int m_Weight = 1;
        public List<CharacterPhrasesPuzzleQuestCharacterStory> m_Stories = new List<CharacterPhrasesPuzzleQuestCharacterStory>();

        public void SetHashtable(Hashtable h)
        {
            // Numbers are parsed from their text form, so both 3 and "3" yield 3. Non-numeric text
            // throws a FormatException.
            m_Name = (CitizenName)(System.Int32.Parse(h["name"].ToString()));
            m_Weight = System.Int32.Parse(h["weight"].ToString());
            ArrayList d = h["stories"] as ArrayList;
            foreach (object t in d)
            {
                CharacterPhrasesPuzzleQuestCharacterStory q = new CharacterPhrasesPuzzleQuestCharacterStory();
                q.SetHashtable(t as Hashtable);
                m_Stories.Add(q);
            }
        }

        public Hashtable ToHashtable()
        {
            Hashtable h = new Hashtable();
            // Name and weight are stored as integers so that SetHashtable can parse them back.
            h["name"] = (int)m_Name;
            h["weight"] = m_Weight;
            ArrayList d = new ArrayList();
            foreach (CharacterPhrasesPuzzleQuestCharacterStory q in m_Stories)
            {
                d.Add(q.ToHashtable());
            }
            h["stories"] = d;
            return h;
        }

        public bool IsEmpty
        {
            get { return m_Stories.Count == 0; }
        }

        public CharacterPhrasesPuzzleQuestCharacterStory AddNewStory()
        {
            CharacterPhrasesPuzzleQuestCharacterStory s = new CharacterPhrasesPuzzleQuestCharacterStory();
            m_Stories.Add(s);
            return s;
        }
    }

    public class CharacterPhrasesPuzzleQuestCharacterStory
    {
        /// <summary>
        /// Story type is written and read as its integer value under the "type" key.
        /// </summary>
        public CharacterPhrasesPuzzleQuestCharacterStoryType m_StoryType;
        public string m_Title = "story_";
        public List<CharacterPhrasesPuzzleQuestCharacterStoryPhrase> m_Phrases = new List<CharacterPhrasesPuzzleQuestCharacterStoryPhrase>();
        public int m_Weight = 1;

        public void SetHashtable(Hashtable h)
        {
            // "title", "type", "weight" and "phrases" are all required. The title is read first,
            // so a missing one throws before the phrases are touched.
            m_Title = h["title"].ToString();
            m_StoryType = (CharacterPhrasesPuzzleQuestCharacterStoryType)(System.Int32.Parse(h["type"].ToString()));
            m_Weight = System.Int32.Parse(h["weight"].ToString());
            ArrayList d = h["phrases"] as ArrayList;
            foreach (object t in d)
            {
                CharacterPhrasesPuzzleQuestCharacterStoryPhrase q = new CharacterPhrasesPuzzleQuestCharacterStoryPhrase();
                q.SetHashtable(t as Hashtable);
                m_Phrases.Add(q);
            }
        }

        public Hashtable ToHashtable()
        {
            Hashtable h = new Hashtable();
            h["title"] = m_Title;
            h["type"] = (int)m_StoryType;
            h["weight"] = m_Weight;
            ArrayList d = new ArrayList();
            foreach (CharacterPhrasesPuzzleQuestCharacterStoryPhrase q in m_Phrases)
            {
                d.Add(q.ToHashtable());
            }
            h["phrases"] = d;
            return h;
        }

        /// <summary>
        /// A story with no phrases counts as empty.
        /// </summary>
        public bool IsEmpty
        {
            get { return m_Phrases.Count == 0; }
        }
    }
}
