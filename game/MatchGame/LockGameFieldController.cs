using UnityEngine;

namespace MatchGame
{
	/// <summary>
	/// Блокирует игровое поле с помощью объекта на сцене
	/// </summary>
	public class LockGameFieldController : MonoBehaviour
	{
		[Tooltip("Панель, блокирующая игровое поле")]
		public GameObject lockPanel;

		/// <summary>
		/// активация панели
		/// </summary>
		public void LockGameField()
		{
			lockPanel.SetActive(true);
		}

		/// <summary>
		/// дезактивация панели
		/// </summary>
		public void UnLockGameField()
		{
			lockPanel.SetActive(false);
		}
	}
}
