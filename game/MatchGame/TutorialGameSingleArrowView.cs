using UnityEngine;
using UnityEngine.UI;

namespace MatchGame
{
	/// <summary>
	/// Единственное назначение данного класса играть роль обещания, чтобы выполнить завсисимость - при смене уровня стрелки в туториале от элемента уровня
	/// класс TutorialGameStepElementModel должен уметь понимать, какие в нем есть стрелки. 
	/// Для этого я понимаю класс от которого будут наследоваться конкретные View для стрелок таким образом, чтобы в него можно было поместись любую
	/// вью любой стрелки
	/// </summary>
	public class TutorialGameSingleArrowView : MonoBehaviour 
	{
		/// <summary>
		/// Which side of the target cell the arrow is drawn on.
		/// </summary>
		public enum TutorialSingleArrowType
		{
			Top,
			Right,
			Bottom,
			Left,
		}

		public TutorialSingleArrowType m_ArrowSide;
		public Image m_Arrow;
		/// <summary>
		/// Position fields are hidden in the inspector and are set from outside before the arrow is
		/// used.
		/// </summary>
		[HideInInspector]
		public int m_CellPosX;
		[HideInInspector]
		public int m_CellPosY;

		public virtual void Show()
		{
			this.gameObject.SetActive(true);
		}

		public virtual void Hide()
		{
			this.gameObject.SetActive(false);
		}
	}
}
