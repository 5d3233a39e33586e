/*
 * Turns a tutorial step set up on a scene object into a TutorialStepDescription. The getter copies
 * the scalar settings onto the description and the dialog settings into its m_Dialog. It then
 * flattens the optional single-arrow view, double-arrow view and highlighted-cell views into
 * description arrays. A missing view yields an empty array, never null, so the single-arrow,
 * double-arrow and highlighted-cell arrays of the result are always set.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MatchGame
{
	public class TutorialGameStepElementModel : MonoBehaviour
	{
		public bool m_CreateFade;

		public string m_GameStepId;

		public string m_LocalizationId;

		public string m_PreviewText;

		public float m_PercentX;

		public float m_PercentY;

		public bool m_flip;

		public string m_AnalyticsId;

		/// <summary>
		/// The explicit numbers keep each member's value fixed, because Unity serializes enum
		/// fields by number; renumbering would change what stored m_HighlightedObjects lists read
		/// as.
		/// </summary>
		public enum TutorialGameStepElementHighlightedObjectType
		{
			Goal = 0,
			SwapBonus = 1,
			BombBonus = 2,
			Star = 3,
			Steps = 4,
			Points = 5,
			None = 6,
		}

		public List<TutorialGameStepElementHighlightedObjectType> m_HighlightedObjects;

		/// <summary>
		/// Each step carries at most one single arrow and one double arrow, so each becomes a
		/// one-element array when assigned and an empty array when not.
		/// </summary>
		public TutorialGameSingleArrowView m_SingleArrow;
		public TutorialGameDoubleArrowView m_DoubleArrow;
		/// <summary>
		/// Each view supplies its own CellDescription, which is virtual, so a subclass of
		/// TutorialGameHighlightedCellView can change what it reports.
		/// </summary>
		public List<TutorialGameHighlightedCellView> m_HighlightedCells;

		/// <summary>
		/// Builds a new description on every read, so callers that change the result do not affect
		/// this component or later reads.
		/// </summary>
		public virtual GameObjectsFactory.TutorialStepDescription StepDescription
		{
			get
			{
				var output = new GameObjectsFactory.TutorialStepDescription();
				output.m_CreateFade = m_CreateFade;
				output.m_GameStepId = m_GameStepId;
				output.m_Dialog.m_LocalizationId = m_LocalizationId;
				output.m_Dialog.m_PreviewText = m_PreviewText;
				output.m_Dialog.m_PercentX = m_PercentX;
				output.m_Dialog.m_PercentY = m_PercentY;
				output.m_Dialog.m_flip = m_flip;
				output.m_AnalyticsId = m_AnalyticsId;
				// ToArray copies the list, so later inspector edits to m_HighlightedObjects do not
				// reach a description that was already built.
				output.m_HighlightedObjects = m_HighlightedObjects.ToArray();
				if(m_SingleArrow != null)
				{
					output.m_SingleArrows = new GameObjectsFactory.TutorialStepDescription.TutorialSingleArrowDescription[]
					{
						new GameObjectsFactory.TutorialStepDescription.TutorialSingleArrowDescription()
						{
							// The view's X becomes the column and its Y becomes the row; for
							// example, m_CellPosX = 3 and m_CellPosY = 5 describe column 3, row 5.
							m_Side = m_SingleArrow.m_ArrowSide,
							m_ColumnToPoint = m_SingleArrow.m_CellPosX,
							m_RowToPoint = m_SingleArrow.m_CellPosY,
						}
					};
				}
				else
				{
					output.m_SingleArrows = new GameObjectsFactory.TutorialStepDescription.TutorialSingleArrowDescription[0];
				}
				if(m_DoubleArrow != null)
				{
					output.m_DoubleArrows = new GameObjectsFactory.TutorialStepDescription.TutorialDoubleArrowDescription[]
					{
						new GameObjectsFactory.TutorialStepDescription.TutorialDoubleArrowDescription()
						{
							// Double-arrow coordinates keep their X/Y naming and are copied
							// unchanged, with no swap to row and column here.
							m_FirstElementX = m_DoubleArrow.m_FirstElementX,
							m_FirstElementY = m_DoubleArrow.m_FirstElementY,
							m_SecondElementX = m_DoubleArrow.m_SecondElementX,
							m_SecondElementY = m_DoubleArrow.m_SecondElementY,
						},
					};
				}
				else
				{
					output.m_DoubleArrows = new GameObjectsFactory.TutorialStepDescription.TutorialDoubleArrowDescription[0];
				}
				if(m_HighlightedCells != null)
				{
					List<GameObjectsFactory.TutorialStepDescription.TutorialHighlightedCellDescription> highlightedCells
						= new List<GameObjectsFactory.TutorialStepDescription.TutorialHighlightedCellDescription>();
					// Descriptions follow the order of m_HighlightedCells, one per entry,
					// duplicates included.
					foreach(var cell in m_HighlightedCells)
					{
						highlightedCells.Add(cell.CellDescription);
					}
					output.m_HighlightedCells = highlightedCells.ToArray();
				}
				else
				{
					output.m_HighlightedCells = new GameObjectsFactory.TutorialStepDescription.TutorialHighlightedCellDescription[0];
				}
				return output;
			}
		}
	}
}
