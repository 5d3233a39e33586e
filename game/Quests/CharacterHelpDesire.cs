/*
 * Describes a character's help request with a set of answer variants, exactly one of which is made
 * the rewardable answer. CharacterHelpDesire wraps a description and changes its state and
 * variants directly. CharacterHelpDesireDescription holds the serialized data, deep-copies through
 * Clone and round-trips through a Hashtable of plain values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Quests
{
	public class CharacterHelpDesire
	{		
		public enum CharacterHelpDesireState
		{
			Open,
			Active,
			Satisfied,
			Rewarded,
			Canceled,
			Missed
		}
		
		CharacterHelpDesireDescription m_Description;

		public CharacterHelpDesireDescription Description
		{
			get { return m_Description; }
		}

		/// <summary>
		/// Returns the first variant marked Rewardable, or null when Generate has not marked one.
		/// </summary>
		public CharacterHelpDesireSolutionDescription RightSolution
		{
			get { return Description.SolutionVariants.Find( v => v.Solution == CharacterHelpDesireSolutionDescription.SolutionType.Rewardable ); }
		}

		public CharacterHelpDesire(CharacterHelpDesireDescription description)
		{
			m_Description = description;
		}

		/// <summary>
		/// Picks one Wrong variant at random, ignoring those with the same task localization ID as
		/// solutionToAvoid, and marks it Rewardable; the change is made on the shared description's
		/// variant objects.
		/// </summary>
		public void Generate(CharacterHelpDesireSolutionDescription solutionToAvoid)
		{
			var wrongAnswers = m_Description.SolutionVariants.FindAll( v => v.Solution == CharacterHelpDesireSolutionDescription.SolutionType.Wrong );
			if (solutionToAvoid != null)
				wrongAnswers.RemoveAll( s => s.TaskLocalizationId == solutionToAvoid.TaskLocalizationId );
			// The integer Range excludes its upper bound, so the index stays below the list count.
			var index = UnityEngine.Random.Range(0, wrongAnswers.Count);
			wrongAnswers[index].SetSolutionType(CharacterHelpDesireSolutionDescription.SolutionType.Rewardable);
		}

		/// <summary>
		/// These state changes write into the description passed to the constructor, so every
		/// holder of that description sees them.
		/// </summary>
		public void Activate()
		{
			Description.SetState( CharacterHelpDesireState.Active );
		}

		public void Cancel()
		{
			Description.SetState( CharacterHelpDesireState.Canceled );			
		}

		public void Complete()
		{
			// Completion goes straight to Rewarded; nothing here sets Satisfied.
			Description.SetState( CharacterHelpDesireState.Rewarded );						
		}		
	}

	[Serializable]
	public class CharacterHelpDesireDescription
	{
		[SerializeField]
		CitizenName m_Character;
		[SerializeField]
		CharacterHelpDesire.CharacterHelpDesireState m_State;
		[SerializeField]
		string m_Id = "some_id";
		[SerializeField]
		List<CharacterHelpDesireSolutionDescription> m_SolutionVariants = new List<CharacterHelpDesireSolutionDescription>(m_SolutionsNumber);
		[SerializeField]
		string m_WrongAnswerLocalizationId = "some_answer";

		/// <summary>
		/// The number of variants a new description starts with. Clone copies every variant the
		/// source has, however many there are.
		/// </summary>
		public static readonly int m_SolutionsNumber = 4;

		public CharacterHelpDesireDescription() 
		{
			// A new description starts with m_SolutionsNumber default variants.
			m_SolutionVariants = new List<CharacterHelpDesireSolutionDescription>(m_SolutionsNumber);
			for (int i = 0; i < m_SolutionsNumber; i ++)
			{
				CharacterHelpDesireSolutionDescription description = new CharacterHelpDesireSolutionDescription();
				m_SolutionVariants.Add(description);
			}
		}
				
		public string Id
		{
			get { return m_Id; }
		}
		public void SetId(string id)
		{
			m_Id = id;
		}

		public CitizenName Character
		{
			get { return m_Character; }
		}
		public void SetCharacter(CitizenName character)
		{
			m_Character = character;
		}
		
		public List<CharacterHelpDesireSolutionDescription> SolutionVariants
		{
			get { return m_SolutionVariants; }
		}
		public void SetSolutionVariants(List<CharacterHelpDesireSolutionDescription> solutionVariants)
		{
			m_SolutionVariants = solutionVariants;
		}
		
		public string WrongAnswerLocalizationId
		{
			get { return m_WrongAnswerLocalizationId; }
		}
		public void SetWrongAnswerLocalizationId(string answerId)
		{
			m_WrongAnswerLocalizationId = answerId;
		}


		public CharacterHelpDesire.CharacterHelpDesireState State
		{
			get { return m_State; }
		}
		public void SetState(CharacterHelpDesire.CharacterHelpDesireState state)
		{
			m_State = state;
		}

		// FUNCTIONAL METHODS	--------------------------------------------------------
		public CharacterHelpDesireDescription Clone()
		{
			// Each variant is copied through its own Clone, so the copy's variants can change
			// without touching the source.
			CharacterHelpDesireDescription desire = new CharacterHelpDesireDescription();
			desire.m_Id = m_Id + "_clone";
			desire.m_Character = m_Character;
			desire.m_WrongAnswerLocalizationId = m_WrongAnswerLocalizationId;
			desire.m_SolutionVariants = new List<CharacterHelpDesireSolutionDescription>(m_SolutionVariants.Count);
			for (int i = 0; i < m_SolutionVariants.Count; i ++)
			{
				desire.m_SolutionVariants.Add(m_SolutionVariants[i].Clone());
			}
			desire.m_State = m_State;

			return desire;
		}

		/// <summary>
		/// Enums are stored as ints and each variant as its own Hashtable inside an ArrayList,
		/// which SetHashtable reads back.
		/// </summary>
		public Hashtable ToHashtable()
		{
			Hashtable h = new Hashtable();
			h["id"] = m_Id;
			h["character"] = (int)m_Character;
			h["wrongAnswer"] = m_WrongAnswerLocalizationId;
			ArrayList solutionsArray = new ArrayList();
			foreach (CharacterHelpDesireSolutionDescription solution in m_SolutionVariants)
			{
				solutionsArray.Add(solution.ToHashtable());
			}
			h["solutions"] = solutionsArray;
			h["state"] = (int)m_State;

			return h;
		}
		public void SetHashtable(Hashtable h)
		{
			// Values are read through ToString and int.Parse, so numbers stored either as numbers
			// or as strings load; a missing id, character, wrongAnswer or state key throws.
			m_Id = h["id"].ToString();
			m_Character = (CitizenName)int.Parse(h["character"].ToString());
			m_WrongAnswerLocalizationId = h["wrongAnswer"].ToString();
			m_SolutionVariants.Clear();
			// Without a solutions entry the description falls back to m_SolutionsNumber fresh
			// default variants.
			if (h["solutions"] != null)
			{
				ArrayList solutionsArray = (ArrayList)h["solutions"];
				m_SolutionVariants.Clear();
				for (int i = 0; i < solutionsArray.Count; i ++)
				{
					Hashtable solutionHtable = (Hashtable)solutionsArray[i];
					CharacterHelpDesireSolutionDescription solutionDescription = new CharacterHelpDesireSolutionDescription();
					solutionDescription.SetHashtable(solutionHtable);
					m_SolutionVariants.Add(solutionDescription);
				}
			}
			else
			{
				m_SolutionVariants = new List<CharacterHelpDesireSolutionDescription>(m_SolutionsNumber);
				for (int i = 0; i < m_SolutionsNumber; i ++)
				{
					CharacterHelpDesireSolutionDescription description = new CharacterHelpDesireSolutionDescription();
					m_SolutionVariants.Add(description);
				}
			}

			m_State = (CharacterHelpDesire.CharacterHelpDesireState)int.Parse(h["state"].ToString());
		}
	}
}
