/*
 * A popup task for the daily bonus window. It completes right away unless server time was
 * obtained, the bonus hasn't been taken and CheckLevel(11) passes.
 */
using UnityEngine;

public class TaskPopupDailyBonus : IRenvevoTask
{
    WindowAnimationController _dailyBonusWindowFsm;
    public TaskPopupDailyBonus()
    {

    }

    public void Start()
    {
		if(!ResourceLoadHelper.isSeverTime || RenvevoAdapter.instance.userBehaviorInfo.getDailyBonus || !RenvevoAdapter.instance.CheckLevel(11))
        {
            Complete();
            return;
        }
        // The window is looked up lazily and cached. When shown, Complete is not called here.
        if (_dailyBonusWindowFsm == null)
        {
            _dailyBonusWindowFsm = DialogsManager.GetWindowFSMUnityUI("DailyBonusWindow", string.Empty);
        }
        if (_dailyBonusWindowFsm != null)
        {
            RenvevoAdapter.instance.SelectIAPDetailData(1);
            _dailyBonusWindowFsm.Show(0.43f);
        }
    }

    public void Complete()
    {
        RenvevoAdapter.instance.CheckPopupTask();
    }

}
