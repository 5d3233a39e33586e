/*
 * Collects digits from a row of buttons and opens the debug console when the typed sequence equals
 * the configured code. Each button appends its own array index, and the first press starts a
 * countdown. When the countdown runs out the input is spoiled, so later presses can't match until
 * the panel is disabled and enabled again, which rebuilds the input and resets the time.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Панель кнопок для ввода кода включения консоли.
/// </summary>
public class EnableConsoleButton : MonoBehaviour
{
	[Header("Кнопки")]
	public Button[] m_buttons;

	[SerializeField]
	[Tooltip("сам пароль который нужно ввести")]
	private string m_cheateForConsole;

	private bool m_cheateTimerStart;

	private float m_Time;

	private StringBuilder youInputForCheate;

	[SerializeField]
	private float m_cheateTimer = 7f;

	//------------------------------------------------------------
	private void Start()
	{
		SetCheateSettingButton();
	}
	//------------------------------------------------------------
	private void OnDisable()
	{
		m_cheateTimerStart = false;
		youInputForCheate = null;
	}
	//------------------------------------------------------------
	private void OnEnable()
	{
		InitCheatePanel();
	}
	//------------------------------------------------------------
	private void ButtonSetting(int number)
	{
		m_cheateTimerStart = true;
		CheateConsole(number);
	}
	//------------------------------------------------------------
	/// <summary>
	/// Назначить обработчики нажатия на кнопки.
	/// </summary>
	private void SetCheateSettingButton()
	{
		for (int i = 0; i < m_buttons.Length; i++)
		{
			int number = i;
			// Copying i into number gives each lambda its own index; a lambda capturing i itself
			// would see m_buttons.Length for every button.
			m_buttons[i].onClick.AddListener(() => ButtonSetting(number));
		}
	}
	//------------------------------------------------------------
	/// <summary>
	/// Добавить цифру к введённому коду и проверить его.
	/// </summary>
	private void CheateConsole(int number)
	{
		youInputForCheate.Append(number);
		// Once the input is longer than the code it can't match any more, so checking stops; e.g.
		// code "123" and presses 1, 2, 3 give "123" and open the console, while a fourth press
		// gives length 4 and returns here.
		if (m_cheateForConsole.Length < youInputForCheate.Length)
		{
			return;
		}

		if (m_cheateForConsole.Equals(youInputForCheate.ToString()))
		{
			Singleton<Game.Debugging.CustomDebug>.Instance.CreateConsole();
			Debug.Log("Сonsole enabled");
		}
	}
	//------------------------------------------------------------
	private void InitCheatePanel()
	{
		m_Time = m_cheateTimer;
		youInputForCheate = new StringBuilder();
	}
	//------------------------------------------------------------
	/// <summary>
	/// По истечении времени ввод становится недействительным.
	/// </summary>
	private void Update()
	{
		if (!m_cheateTimerStart)
		{
			return;
		}

		m_Time -= Time.deltaTime;
		if (m_Time <= 0f)
		{
			// The digit buttons never append letters, so after the time-out the input can no
			// longer equal a code made only of digits.
			youInputForCheate.Append("lol");
			m_cheateTimerStart = false;
		}
	}
	//------------------------------------------------------------
}
