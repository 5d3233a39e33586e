using UnityEngine;
using UnityEngine.UI;

namespace MatchGame
{
	/// <summary>
	/// Единственное назначение данного класса играть роль обещания, чтобы выполнить завсисимость - при смене уровня свечение в туториале ячейки от элемента уровня
	/// класс TutorialGameStepElementModel должен уметь понимать, какие в нем есть подсвеченные ячейки. 
	/// Для этого я понимаю класс от которого будут наследоваться конкретные View для подсветки таким образом, чтобы в него можно было поместись любую
	/// вью любой подсветки
	/// </summary>
	public class TutorialGameHighlightedCellView : MonoBehaviour
	{
		/// <summary>
		/// Active and Blocked are the two highlight kinds; ScriptableStarMonitor only produces
		/// Active.
		/// </summary>
		public enum HighlightedCellType
		{
			Active,
			Blocked,
		}

		public HighlightedCellType m_CellType;
		[HideInInspector]
		public int m_CellPosX;
		[HideInInspector]
		public int m_CellPosY;

		public Image m_Light;

		public virtual void Show()
		{
			this.gameObject.SetActive(true);
		}

		public virtual void Hide()
		{
			this.gameObject.SetActive(false);
		}

		/// <summary>
		/// Builds a new description on every read; X becomes the column and Y the row.
		/// </summary>
		public virtual GameObjectsFactory.TutorialStepDescription.TutorialHighlightedCellDescription CellDescription
		{
			get
			{
				return new GameObjectsFactory.TutorialStepDescription.TutorialHighlightedCellDescription()
				{
					m_CellType = m_CellType,
					m_CellRow = m_CellPosY,
					m_CellColumn = m_CellPosX,
				};
			}
		}
	}
}
