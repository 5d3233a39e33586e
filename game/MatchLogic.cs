/*
 * A lazily created singleton that starts each phase of play: a swap, a double click, a bomb, the
 * start and extra-step bonuses, or the end of a level. Each phase builds a logic object and calls
 * Play with a completion callback. m_isActive is raised when a phase starts and lowered in its
 * callback, so IsActive reports whether a phase is still running. Swaps, double clicks and bombs
 * all continue into StartFallElements, which runs the shared auto-match logic and then
 * ActivateStartBonus before the turn is reported finished.
 */
using System;
using MatchGame;

public class MatchLogic
{
    private static MatchLogic m_instance;
    private AutoMatchLogic m_autoMatchLogic;
    private bool m_isActive;

    public MatchLogic()
    {
        m_autoMatchLogic = new AutoMatchLogic();
        m_isActive = false;
    }

    /// <summary>
    /// Creates the instance on first access; no locking is done.
    /// </summary>
    public static MatchLogic Instance
    {
        get
        {
            if (m_instance == null)
                m_instance = new MatchLogic();
            return m_instance;
        }
    }

    public bool IsActive
    {
        get { return m_isActive; }
    }

    /// <summary>
    /// If the swap changed nothing (TurnState still None), the turn is neither reported nor
    /// followed by falling elements, though the flag is cleared either way. Unlike DoubleClickCell,
    /// the turn start is reported only after the swap has resolved.
    /// </summary>
    public void Turn(CellView from, CellView to)
    {
        m_isActive = true;
        var turnLogic = new TurnPlayerLogic(from, to);
        turnLogic.Play(() =>
        {
            m_isActive = false;
            if (turnLogic.TurnState != TurnPlayerLogic.State.None)
            {
                TestAdapter.OnTurnStart(from, to);
                StartFallElements();
            }
        });
    }

    public void DoubleClickCell(CellView cell)
    {
        TestAdapter.OnTurnStart(cell, null);
        m_isActive = true;
        DoubleSelectLogic doubleSelectLogic = new DoubleSelectLogic(cell);
        doubleSelectLogic.Play(StartFallElements);
    }

    /// <summary>
    /// The flag is lowered only inside the start-bonus callback, which keeps IsActive true through
    /// the whole cascade and the bonus step.
    /// </summary>
    public void StartFallElements()
    {
                m_isActive = true;

        m_autoMatchLogic.Play(() => 
        { 
            ActivateStartBonus(delegate
            {
                m_isActive = false;
                TestAdapter.OnTurnFinish();
            });
               
        });
    }

    /// <summary>
    /// The field is locked and the star bonus switched off before the closing logic runs.
    /// m_isActive stays true until that logic completes.
    /// </summary>
    public void FinishGame()
    {
        TestAdapter.OnLevelComplite();
        m_isActive = true;
        GameControllerBase.LockController.LockGameField();
        GameControllerBase.StarBonusController.OffStarBonus();
        MagicTimeLogic magicTimeLogic = new MagicTimeLogic();
        magicTimeLogic.Play(() =>
        {
            m_isActive = false;
            TestAdapter.OnLevelFinish();
            GameControllerBase.Instance.FinishGame();
        });

    }

    public void BombActivate(CellView selectCell)
    {
        m_isActive = true;
        BombBonusLogic bombBonus = new BombBonusLogic(selectCell);
        bombBonus.Play(StartFallElements);
    }

    /// <summary>
    /// Runs only on the turn equal to StepsToCreateBonuses. On any other turn it calls OnComplete
    /// at once without touching m_isActive; for example, with StepsToCreateBonuses 0 and
    /// CurrentTurn 3, the callback fires immediately.
    /// </summary>
    public void ActivateStartBonus(Action OnComplete = null)
    {
		if (GameControllerBase.Instance.StepsToCreateBonuses != GameControllerBase.Instance.CurrentTurn) 
		{
            if(OnComplete != null)
                OnComplete();
            return;
		}

		m_isActive = true;
        TestAdapter.OnActivateStartBonus(GameControllerBase.IntroductoryBonusesController.IsFirstBonusActive, GameControllerBase.IntroductoryBonusesController.IsSecondBonusActive, GameControllerBase.IntroductoryBonusesController.IsThirdBonusActive);
        ActivateStartBonusLogic activateStartBonus = new ActivateStartBonusLogic();
        activateStartBonus.Play(()=> {

            m_isActive = false;
            // Selected bonuses are cleared before OnComplete runs, so the caller already sees them
            // reset.
            GameControllerBase.IntroductoryBonusesController.ClearingSelectedBonuses();
            if(OnComplete != null)
            OnComplete();
        });
    }

    public void ActivateAdditionalStepsBonus(bool firstBonusActive, bool secondBonusActive, Action OnComplete = null)
    {
        TestAdapter.OnActivateAdditionalStepsBonus(firstBonusActive, secondBonusActive);
        m_isActive = true;
        ActivateAdditionalStepsBonusLogic activateAdditionalStepsBonus = new ActivateAdditionalStepsBonusLogic(firstBonusActive, secondBonusActive);
        activateAdditionalStepsBonus.Play(() => {
            m_isActive = false;
            if (OnComplete != null)
                OnComplete();
        });
    }

    /// <summary>
    /// Drops the pending commands of the shared auto-match logic and lowers the flag.
    /// </summary>
    public void Clear()
    {
        m_isActive = false;
        if (m_autoMatchLogic != null && m_autoMatchLogic.LogicCommands != null)
            m_autoMatchLogic.LogicCommands.Clear();
    }
}
