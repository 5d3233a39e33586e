// Different testing parameters for faster debug testing =)
using UnityEngine;

public class TestingManager : Singleton<TestingManager>
{
    [Tooltip("Эмулирует ход игрока, для тестирования окна ExitWindow.")]
    public bool IsExitWindowNeedToTesting;

    /// <summary>
    /// The Range attribute limits the value to 0–5 only in the Inspector; values assigned from code
    /// are not clamped.
    /// </summary>
    [Tooltip("Устанавливает начальное количество жизней для тестирования окна LifesUnityUI")]
    [Range(0, 5)]
    public int StartPlayerLifes;
}
