/*
 * Static event hub that lets the match-3 module report level, turn and bonus events to whatever
 * code subscribes. Each public On* method invokes its matching Action field only when that field
 * has a subscriber, so raising an event with no listeners does nothing. Start bonuses are handed
 * over in two steps: SetupBonuses stores three flags, and a later StarBonusInit passes them once
 * to the introductory bonuses controller. OnLevelInitAction is also one-shot and is cleared after
 * each firing.
 */
using System;
using MatchGame;
using UnityEngine;

/// <summary>
/// класс, который помогает оторвать игровой модуль от игры, т.е.если модуль использется в другой игре
/// </summary>
public class TestAdapter
{
    public static Action<string> OnLevelLoadAction;

    public static Action OnStartGameAction;

    public static Action<CellView, CellView> OnTurnStartAction;
    public static Action<CellView>           OnBombActiviateAction;

    public static Action OnTurnFinishAction;

    public static Action	OnLevelCompliteAction;
	public static Action	OnLevelFinishAction;
    public static Action	OnLevelInitAction;

    public static Action<bool[]> OnActivateStartBonusAction;
    public static Action<int>    OnBuyTurnsAction;

    public static Action<bool,bool> OnActivateAdditionalStepsBonusAction;

    public static      void OnTurnFinish()
    {
        if(OnTurnFinishAction != null)
            OnTurnFinishAction();
    }  
    public static      void OnLevelComplite()
    {
        if(OnLevelCompliteAction != null)
            OnLevelCompliteAction();
    }
	
	public static      void OnLevelFinish()
    {
        if(OnLevelFinishAction != null)
            OnLevelFinishAction();

    }
    public static void OnLevelStart()
    {
        if(OnStartGameAction != null)
            OnStartGameAction();
    }
    public static void OnLevelLoad(string level)
    {
        if(OnLevelLoadAction != null)
            OnLevelLoadAction(level);
    }

    public static void OnTurnStart(CellView from, CellView to)
    {
        if(OnTurnStartAction != null)
            OnTurnStartAction(from,to);
    }
    
    public static void OnBombActiviate(CellView cellView)
    {
        if(OnBombActiviateAction != null)
            OnBombActiviateAction(cellView);
    }

    public static void OnBuyTurns(int turns)
    {
        if(OnBuyTurnsAction != null)
            OnBuyTurnsAction(turns);
    }

    public static void OnActivateAdditionalStepsBonus(bool firstBonusActive, bool secondBonusActive)
    {
        if(OnActivateAdditionalStepsBonusAction != null)
            OnActivateAdditionalStepsBonusAction(firstBonusActive, secondBonusActive);
    }

    /// <summary>
    /// The params array reaches subscribers as is. Calling with no arguments passes an empty array.
    /// </summary>
    public static void OnActivateStartBonus(params bool[] bonuses)
    {
        if(OnActivateStartBonusAction != null)
            OnActivateStartBonusAction(bonuses);
    }

    static bool m_FirstStartBonus;
    static bool m_SecondStartBonus;
    static bool m_ThirdStartBonus;
    /// <summary>
    /// Set by SetupBonuses and cleared by StarBonusInit, so the stored flags are applied at most
    /// once.
    /// </summary>
    static bool m_HasBonuses;

    public static void SetupBonuses(bool firstBonus, bool secondBonus, bool thirdBonus)
    {
        m_FirstStartBonus = firstBonus;
        m_SecondStartBonus = secondBonus;
        m_ThirdStartBonus = thirdBonus;
        m_HasBonuses = true;
    }

    public static void StarBonusInit()
    {
        if(m_HasBonuses == false)
            return;

        // Builds exactly three settings in first, second, third order. For example,
        // SetupBonuses(true, false, true) activates the first and third.
        IntroductoryBonusesController.BonusSettings[] bonuses = 
        {
            new IntroductoryBonusesController.BonusSettings{m_BonusActivate = m_FirstStartBonus},
            new IntroductoryBonusesController.BonusSettings{m_BonusActivate = m_SecondStartBonus},
            new IntroductoryBonusesController.BonusSettings{m_BonusActivate = m_ThirdStartBonus}
        };

        if(GameControllerBase.Instance != null)
            GameControllerBase.IntroductoryBonusesController.SetBonuses(bonuses);
        // Cleared even when no game controller instance exists, so flags set before the controller
        // is ready are dropped rather than kept for a later call.
        m_HasBonuses = false;
    }

    public static void OnLevelInit()
    {
		if(OnLevelInitAction != null)
			OnLevelInitAction();
		// Subscribers are removed after one invocation, so anything that needs the next level init
		// must subscribe again.
		OnLevelInitAction = null;
    }
}
