/*
 * Base window that holds two target formatters and lets subclasses hide both or bind one to a
 * match target; InitializeFormatter returns true only when the formatter exists and the target is
 * non-null with a type other than None, and logs a warning otherwise.
 */
using MatchGame;
using Newtonsoft.Json;
using UnityEngine;

namespace Game.Windows.UnityGui
{
	public class Match3GameFormattersWindow : MonoBehaviour 
	{
		[SerializeField] protected TargetUIFormatter m_firstTargetFormatter;
		[SerializeField] protected TargetUIFormatter m_secondTargetFormatter;
		public Match3GameFormattersWindow()
		{
		}

		protected void HideFormatters()
		{
			m_firstTargetFormatter.gameObject.SetActive(false);
			m_secondTargetFormatter.gameObject.SetActive(false);
		}

		protected virtual bool InitializeFormatter(TargetUIFormatter formatter, global::MatchGame.TargetBase target)
		{
			bool result = false;
			if (formatter == null)
			{
				Debug.LogWarning("Formatter not found.");
				return result;
			}

			if ((target != null) && (target.TargetType != TargetBase.Type.None))
			{
				result = true;
				formatter.Init(target);
			}
			else
			{
				Debug.LogWarning("Target not found.");
			}
			return result;
		}
	}
}
