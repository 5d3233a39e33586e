using UnityEngine;

namespace MatchGame
{
	/// <summary>
	/// Единственное назначение данного класса играть роль обещания, чтобы выполнить завсисимость - при смене уровня стрелки в туториале от элемента уровня
	/// класс TutorialGameStepElementModel должен уметь понимать, какие в нем есть стрелки. 
	/// Для этого я понимаю класс от которого будут наследоваться конкретные View для стрелок таким образом, чтобы в него можно было поместись любую
	/// вью любой стрелки
	/// </summary>
	
	public class TutorialGameDoubleArrowView : MonoBehaviour
	{
		[HideInInspector]
		public int m_FirstElementX;
		[HideInInspector]
		public int m_FirstElementY;
		[HideInInspector]
		public int m_SecondElementX;
		[HideInInspector]
		public int m_SecondElementY;

		public void Show()
		{
			this.gameObject.SetActive(true);
		}

		public void Hide()
		{
			this.gameObject.SetActive(false);
		}

		/// <summary>
		/// True when either arrow end is at the cell; X is compared with the column and Y with the
		/// row.
		/// </summary>
		public bool DoPointToCell(int row, int column)
		{
			return (m_FirstElementX == column 
				&& m_FirstElementY == row)
				|| (m_SecondElementX == column
				&& m_SecondElementY == row);
		}
	}
}
