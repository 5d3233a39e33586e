/*
 * Shows the IAP detail window, preset to detail entry 1, as one popup task when CheckLevel(13)
 * passes; otherwise, or once that window hides, Complete asks the adapter to check the next popup
 * task.
 */
using System;
using Game.Windows.UnityGui;
using Map.Store;
using static Map.Store.Coins;
using UnityEngine;

public class TaskPopupIcon1 : IRenvevoTask
{
	private WindowAnimationController _iapDetailWindowFsm;

	public TaskPopupIcon1()
	{
	}

	public void Start()
	{
		if (!RenvevoAdapter.instance.CheckLevel(13))
		{
			Complete();
			return;
		}
		if (_iapDetailWindowFsm == null)
		{
			_iapDetailWindowFsm = DialogsManager.GetWindowFSMUnityUI("IAPDetailWindow", string.Empty);
		}
		if (_iapDetailWindowFsm != null)
		{
			RenvevoAdapter.instance.autoPopupIAP = true;
			// The task ends only after the player closes the window.
			_iapDetailWindowFsm.OnEndHideWindow = new Action(Complete);
			RenvevoAdapter.instance.SelectIAPDetailData(1);
			_iapDetailWindowFsm.Show(0.43f);
		}
	}

	public void Complete()
	{
		RenvevoAdapter.instance.CheckPopupTask();
	}
}
