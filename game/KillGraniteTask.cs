/*
 * Lowers a granite element one level or removes it, choosing the branch from the level captured at
 * construction rather than the live model. At Level1 the effect plays and the view swaps which of
 * its first two level children is visible. At Level_Kill the effect plays, the model is detached
 * and the object destroyed. Both branches end in a completion that also asks the recycle
 * controller to drop the element view at the kill cell.
 */
using MatchGame;
using UnityEngine;
using Adapters;

/// <summary>
/// Таска на уничтожение гранита.
/// </summary>
public class KillGraniteTask : KillGameElementTask
{
    private GameElementGraniteView m_graniteView;
    private CellView.KillEnemyParams m_killParams;

    private GraniteModel.GraniteLevels m_graniteLevel;

    public KillGraniteTask(GameElementGraniteView graniteView, CellView.KillEnemyParams killParams)
    {
        m_graniteView = graniteView;
        m_killParams = killParams;
        // The level is read once here, so later changes to the model do not alter which branch Run
        // takes.
        m_graniteLevel = graniteView.GraniteModel.Level;
    }

    public override void Run()
    {
        if (m_taskOnPause)
            return;

        if (m_graniteView == null)
        {
            TaskCompeleted();
            return;
        }

        // Any other level matches neither case, so only the sound plays and the task is not
        // completed here.
        switch (m_graniteLevel)
        {
            case GraniteModel.GraniteLevels.Level1:
                ChangeGraniteAnimation();
                break;
            case GraniteModel.GraniteLevels.Level_Kill:
                KillGraniteAnimation();
                break;
        }

        SoundsAdapter.PlaySound("GraniteLevelDown");
    }

    public override void ForceStop()
    {
        TaskCompeleted();
    }

    /// <summary>
    /// Анимация смены гранита.
    /// </summary>
    private void ChangeGraniteAnimation()
    {
        if (m_graniteLevel == GraniteModel.GraniteLevels.Level1)
        {
            GameControllerBase.EffectController.CreateEffect(m_graniteView, m_graniteLevel);
            // Index 0 is shown and index 1 hidden, so the view needs at least two entries in
            // m_levels.
            m_graniteView.m_levels[0].gameObject.SetActive(true);
            m_graniteView.m_levels[1].gameObject.SetActive(false);
            TaskCompeleted();
        }
    }

    /// <summary>
    /// Анимация полного удаления гранита.
    /// </summary>
    private void KillGraniteAnimation()
    {
        if (m_graniteView == null)
            throw new System.NullReferenceException("Невозможно запустить таску на уничтожение гранита: вьюшка элемента отсутсвует в таске.");

        GameControllerBase.EffectController.CreateEffect(m_graniteView, m_graniteLevel);
        m_graniteView.ElementModel = null;
        GameObject.Destroy(m_graniteView.gameObject);
        TaskCompeleted();
    }

    /// <summary>
    /// Завершение таски.
    /// </summary>
    private void TaskCompeleted()
    {
        m_taskCompleted = true;
        if (OnTaskCompleted != null)
            OnTaskCompleted();
        GameControllerBase.RecycleController.TryRemoveView<GameElementBaseView>(m_killParams.Row, m_killParams.Column);
        GameControllerBase.TaskManager.NotifyForCompletedTask(this);
    }
}
