/*
 * Raises a lamp view to the grade its model held when the task was built, driving the lamp's
 * animator by triggers, and reports completion. IsRunningUpgrade on the view stops a second
 * upgrade from starting while one runs, and TaskCompleted clears it.
 */
using UnityEngine;

namespace MatchGame
{
	public class UpgradeLampTask : KillGameElementTask
	{
		private GameElementLampView m_lampView;
		private LampGrades m_grade;

		public UpgradeLampTask(GameElementLampView lampView)
		{
			m_lampView = lampView;
			m_grade = lampView.LampModel.CurrentGrade;
		}

		public LampGrades Grade
		{
			get { return m_grade; }
		}

		public override void Run()
		{
			if (m_taskOnPause)
			{
				return;
			}

			if (m_lampView == null)
			{
				m_taskCompleted = true;
				if (OnTaskCompleted != null)
				{
					OnTaskCompleted();
				}
				GameControllerBase.TaskManager.NotifyForCompletedTask(this);
				return;
			}

			ChangeLampGrade();
		}

		public override void ForceStop()
		{
			m_taskCompleted = false;
			GameControllerBase.TaskManager.NotifyForCompletedTask(this);
		}

		private void ChangeLampGrade()
		{
			// A lamp that is already upgrading makes this call return without completing the task.
			if (m_lampView.IsRunningUpgrade)
			{
				return;
			}

			m_lampView.IsRunningUpgrade = true;
			// Earlier finished-animation callbacks are cleared before any new one is set for
			// SecondGrade.
			m_lampView.SetOnAnimationsFinishedActionsNull();
			m_lampView.CurrentGrade = m_grade;

			if (m_grade == LampGrades.StartGrade)
			{
				// Update(0f) makes the animator evaluate at once without advancing time, so the
				// trigger and the grade change apply in the same frame.
				m_lampView.LampAnimator.Update(0f);
				m_lampView.LampAnimator.SetTrigger("LevelUp");
				m_lampView.ChangeGrade();
				m_lampView.LampAnimator.Update(0f);

				TaskCompleted();
			}
			else if (m_grade == LampGrades.FirstGrade)
			{
				m_lampView.LampAnimator.SetTrigger("LevelUp");
				m_lampView.ChangeGrade();
				m_lampView.LampAnimator.Update(0f);

				TaskCompleted();
			}
			else if (m_grade == LampGrades.SecondGrade)
			{
				// This is stored on the view for it to run later; it sets the Lvl3Idle trigger and
				// applies it at once.
				System.Action action = () =>
				{
					m_lampView.LampAnimator.SetTrigger("Lvl3Idle");
					m_lampView.LampAnimator.Update(0f);
				};

				m_lampView.OnUpgaredeAnimationFinishedAction = action;
				m_lampView.LampAnimator.SetTrigger("LevelUp");
				m_lampView.ChangeGrade();
				m_lampView.LampAnimator.Update(0f);

				TaskCompleted();
				
				m_lampView.LampAnimator.SetTrigger("LevelUp");

			}
			else if (m_grade == LampGrades.ThirdGrade)
			{
				GameControllerBase.EffectController.CreateEffect(m_lampView);

				m_lampView.LampAnimator.Update(0f);
				m_lampView.LampAnimator.SetTrigger("Lvl3Charge");
				m_lampView.LampAnimator.Update(0f);

				TaskCompleted();
			}
			Adapters.SoundsAdapter.PlaySound("LampLevelUP");
		}

		private void TaskCompleted()
		{
			m_taskCompleted = true;

			if (OnTaskCompleted != null)
			{
				OnTaskCompleted();
			}
			// The flag is cleared before notifying, so the next task on this lamp can start its
			// upgrade.
			m_lampView.IsRunningUpgrade = false;
			GameControllerBase.TaskManager.NotifyForCompletedTask(this);
			m_lampView.TaskIsComplite(this);
		}
	}
}
