/*
 * Runs the game's start-up and re-synchronization flow and the visual switch between the town map
 * and the match-3 game. Synchronize waits until the match game is hidden and touches are unlocked,
 * then StartSynchronization locks input, covers the screen and asks the current state to
 * synchronize with the server. The first success runs WarmUp to create the transition objects;
 * later ones go straight to OnSynchronize, which starts the game systems and uncovers the map
 * through HideSync. The synchronizing flag and the touch lock stay set from start to finish or
 * failure; pausing or quitting schedules local notifications.
 */
using UnityEngine;
using System;
using System.Collections;
using Game;
using Server;
using Game.Windows.UnityGui;
using Quests;
using PuzzleGame.AchievementSystem;
using Map;

using Game.Social;

namespace Game
{
public class Synchronizer : MonoBehaviour
{	
	[Header("Map object")]
	public GameObject map;
	
	[Header("match3 object (need to be removed)")]
	public GameObject matchGame;

    [Header("Root object for clouds element")]
    public GameObject m_cloudsRoot;

    [Header("Splash screen object")]
	public SplashScreen splashScreen;

    /// <summary>
    /// Created by WarmUp after the first successful synchronization; it stays null until then.
    /// </summary>
    [NonSerialized]
    public CloudsTransition cloudsTransition;
    public CaseTransition caseTransition;

    public bool SynchronizationRequired
    {
        get;
        private set;
    }
    /// <summary>
    /// True only when the clouds are idle and the case is visible; it reads cloudsTransition, so
    /// that must exist.
    /// </summary>
    public bool IsAnimationStoped
    {
        get
        {
            return !cloudsTransition.AreMovingIn && 
                !cloudsTransition.AreMovingOut &&
                caseTransition.State == CaseTransition.CaseState.Visible;
        }
    }

    public event Action<double> OnTimersSynchronize;

    public static bool SynchronizationPossible = false;

    private bool synchronizing = false;
    private DateTime pauseTime;
    /// <summary>
    /// Starts at int.MinValue so the first pause always schedules the come-back notification.
    /// </summary>
    private int comeBackNotificationTime = int.MinValue;
    private bool m_startedSynch = false;

	void Awake()
	{
		splashScreen.gameObject.SetActive(true);
		// Shows the splash screen and starts the first synchronization 0.7 seconds of real time
		// later.
		Tween.Delay(0.7f, () => Synchronize()).RealTime.Start();
	}

    public bool IsSynchronizeStarted { get { return m_startedSynch; } }
    public bool IsSynchronizing { get { return this.synchronizing; } }


    IEnumerator WarmUp()
    {
        // WarmUp advances the splash bar from 0.7 to 1, yielding one frame per step, then sends
        // launch stats and finishes the sync.
        Billing.Instance.Init(delegate()
        {
        });
        splashScreen.Progress = 0.7f;
        yield return null;

        cloudsTransition = NGUIUtils.Instantiate<CloudsTransition>(m_cloudsRoot.transform, "Prefabs/Transitions");
        caseTransition = cloudsTransition.gameObject.GetComponent<CaseTransition>();
        splashScreen.Progress = 0.8f;
        yield return null;

        splashScreen.Progress = 0.9f;
        yield return null;

        splashScreen.Progress = 1f;
        yield return null;
        SendLaunchStats();
        OnSynchronize();
    }
    private void SendLaunchStats()
    {
        // A launch event is reported only when that service is authenticated and no social
        // platform is selected.
        if (Game.Social.OKService.Authenticated
            && Main.Instance.m_SocialPlatform == SocialType.None)
        {
            string cid = "launch";
            string eventName = "launch";
            ArrayList revenueArray = new ArrayList();
            revenueArray.Add("1");

            Game.Social.OKService.ReportStats(cid, eventName, revenueArray);
        }
    }

    void OnApplicationPause(bool paused)
	{
		if (paused)
		{
			this.pauseTime = DateTime.Now;
			
            // The come-back notification is scheduled at most once per 60 seconds of real time.
            if (Time.realtimeSinceStartup - this.comeBackNotificationTime > 60f)
            {
                this.comeBackNotificationTime = (int)Time.realtimeSinceStartup;
                Notifications.Instance.ComeBackNotification();
            }
			
			// Energy and crafting notifications need a synchronized player, since their delays
			// come from its state.
			if (State.player != null && State.player.Synchronized)
			{
				Notifications.Instance.LocalNotification(
					"energy-is-full",
					State.player.energyState.TimeLeftForFullEnergy,
					I2.Loc.LocalizationManager.GetTermTranslation("notification_energy_is_full"));
				
				foreach (var bonus in State.player.bonuses.craftings)
				{
					Notifications.Instance.LocalNotification(
						"bonus_lab_" + bonus.instanceId,
						bonus.GetCraftTotalTime(),
						I2.Loc.LocalizationManager.GetTermTranslation("notification_active_bonus_crafted"));
				}
				
				foreach (var bonus in State.player.passiveBonuses.craftings)
				{
					Notifications.Instance.LocalNotification(
						"bonus_lab_passive_" + bonus.instanceId,
						bonus.GetCraftTotalTime(),
						I2.Loc.LocalizationManager.GetTermTranslation("notification_passive_bonus_crafted"));
				}
			}
			
			Notifications.Instance.Save();
			
			PlayerPrefs.Save();
		}
	}
	
	void OnApplicationQuit()
	{
		// Quitting goes through the pause path so notifications and prefs are saved.
		OnApplicationPause(true);
	}

    public void SynchronizeFromMatchGame()
    {
        if (this.synchronizing || State.current == null)
        {
            return;
        }
        // Cancels any pending deferred Synchronize before starting directly.
        Tween.Stop("synchronize-delay");
        StartSynchronization();
    }

    public void Synchronize()
    {
        if (this.synchronizing || State.current == null)
        {
            return;
        }
        Tween.Stop("waiting-match-game");
        // While the match game is active, retry every 0.2 seconds; tags let the next call cancel
        // the pending retry.
        if (this.matchGame.activeInHierarchy)
        {
            Tween.Delay(0.2f, Synchronize).Tags("waiting-match-game").Start();
            return;
        }
        Tween.Stop("synchronize-delay");
        if (TouchLocker.Locked())
        {
            // Touches locked by another flow push the start back in steps of 0.1 seconds.
            Tween.Delay(0.1f, Synchronize).Tags("synchronize-delay").Start();
            return;
        }
        Tutorial.RestartTutorial();
        if(cloudsTransition != null)
            Adapters.DialogAdapter.HideAllWindows();
        StartSynchronization();
    }

    void StartSynchronization()
    {
        // Stays true until HideSync completes or the error callback runs, so further Synchronize
        // calls return early.
        this.synchronizing = true;
        SynchronizationRequired = false;
        State.current.Synchronized = false;
        this.pauseTime = DateTime.Now;
        TouchLocker.Lock();
        if (this.splashScreen != null)
        {
            this.splashScreen.Progress = 0.1f;
        }
        ShowSync(delegate()
        {
            State.current.Synchronize(delegate()
            {
               
                GameQuestsSingleton.Instance.GameLocationsManager.Load();

                if (!State.current.isAlien && !State.current.isFriend)
                {
                    Server.ServerIO.Instance.ServerBonusResourcesController.CheckAddBonusResources();
                }

                // A null transition means this is the first successful sync, so warm-up must
                // create it first.
                if (this.cloudsTransition == null)
                {
                    StartCoroutine(WarmUp());
                    Analytics.SendUserResources(Analytics.CityEventCategory.InitGameState,
                                                    State.player.PremiumCurrency.Val,
                                                    State.player.GameCurrency.Val,
                                                    State.player.QuestStars.Val);
                }
                else
                {
                    this.OnSynchronize();
                }
            }, delegate(MessageBox.Error error)
            {
                this.synchronizing = false;
                // Saves locally unless another device has taken over the session, then unlocks and
                // offers Synchronize again.
                if (error != MessageBox.Error.AnotherDeviceConnected)
                {
                    State.player.Save(false);
                }        
                State.player.Synchronized = false;
                TouchLocker.Unlock();
                MessageBox.Show(error, Synchronize);
            }, delegate(float progress)
            {
                if (this.splashScreen != null)
                {
                    // Server progress from 0 to 1 fills the splash bar from 0.1 to 0.7; warm-up
                    // fills the rest.
                    this.splashScreen.Progress = 0.1f + (progress * 0.6f);
                }
            });
        });
    }

    void OnSynchronize()
    {
        SoundController.Instance.SwitchSoundEnvirounmentToTown();
        if (!State.current.isAlien)
        {
            Tutorial.Init();
        }
        SocialService.CurrentSocial.Init();

        GameFinisherController.Instance.Init();

        InitWindows();

        this.HideSync(delegate()
        {
            this.synchronizing = false;
            TouchLocker.Unlock();

            TreeDeformManager.Instance.ListToArray();
            if (!State.player.IsFileRecorded())
            {
                Map.Map.Instance.m_HUD.ShowAlertTranslate("check_memory", true);
            }

            // A resync requested during this one starts straight away; otherwise town systems
            // start only when the tutorial is inactive.
            if (this.SynchronizationRequired)
            {
                this.Synchronize();
            }
            else if (!State.current.isAlien)
            {
                RenvevoAdapter.instance.RefreshIAPButtonData();
                if(!Tutorial.IsTutorialActive())
                {
                    GameEventController.Instance.Init();
                    RenvevoAdapter.instance.HandlePopupTask();
                    IAPHudButtonController.Instance.Init();
                    if (SocialService.CurrentSocial.IsLoggedIn)
                    {
                        // A true result from the logout check opens the window for choosing a game
                        // state.
                        SocialService.CurrentSocial.CheckLogout(delegate(bool successful)
                        {
                            if (successful)
                            {
                                SocialService.CurrentSocial.OpenSelectGameStateWindow(delegate() { });
                            }
                        });
                    }
                }
            }

            DecorationsWindow window = DialogsManager.GetWindowReference<DecorationsWindow>("DecorShopWindow");
            window.CreateDecoration();
        });
    }

    static void InitWindows()
    {
        // Obtains the window references so the windows are ready before use.
        DialogsManager.GetWindowReference<PuzzleContentController>("PuzzleWindow");
        DialogsManager.GetWindowReference<DecorationsWindow>("DecorShopWindow");
    }

    public void ShowSync(Action onComplete = null)
    {
        if (cloudsTransition != null)
        {
            cloudsTransition.CloudsIn(() =>
            {
                map.SetActive(false);
                matchGame.SetActive(false);
                if (onComplete != null)
                    onComplete();
            });
        }
        else
        {
            map.SetActive(false);
            if (onComplete != null)
                onComplete();
        }
    }

    void HideSync(Action onComplete = null)
    {
        Tween.Delay(0.03f, () =>
        {
            map.SetActive(true);
           
            if (splashScreen != null && splashScreen.gameObject.activeSelf)
            {
                TouchLocker.Lock();
                // While the splash is still up, scaled time runs 20 times faster for 0.1 real
                // seconds, about 2 seconds of game time, with touches locked.
                Time.timeScale = 20;

                Tween.Delay(0.1f, () =>
                {
                    Time.timeScale = Main.timeScale;

                    TouchLocker.Unlock();
                    if (this.splashScreen != null)
                    {
                        this.splashScreen.SelfDelete();
                        this.splashScreen = null;
                    }
                    // Reached only after warm-up, so cloudsTransition is set here.
                    this.cloudsTransition.CloudsOut(() =>
                    {
                        Map.Map.Instance.m_HUD.Activate();
                        if (onComplete != null)
                            onComplete();
                    });
                }).RealTime.Start();
            }
            else
            {
                this.cloudsTransition.CloudsOut(() =>
                {
                    Map.Map.Instance.m_HUD.Activate();
                    if (onComplete != null)
                        onComplete();
                });
            }
        }).RealTime.Start();
    }

    public void TestSyncronazheMatch(Action onComplite)
    {
        map.SetActive(true);
        Tween.Delay(0.5f, onComplite).Start();
    }
    public void TestSyncronizeTown(Action onComplite)
    {        
        matchGame.SetActive(true);
        map.SetActive(false);
        Tween.Delay(0.5f, onComplite).Start();
    }
    public void SwitchToMatch3()
    {        
        // Marks a switch in progress until the match game is shown.
        m_startedSynch = true;
        GameQuestsSingleton.m_MatchGameEntranceCounter++;
        DialogsManager.DestroyAllWindows();

        if (caseTransition == null)
            return;
        
        TouchLocker.Lock();
        
        Action ff = () =>
        {
            // The switch goes on only once every transition animation has stopped.
            if (!IsAnimationStoped)
                return;

            TestSyncronizeTown(() =>
            {
                caseTransition.CaseShow(() =>
                {
                    TouchLocker.Unlock();
                });
                SoundController.Instance.SwitchSoundEnvirounmentToMatch3();
                m_startedSynch = false;
            });


        };
        caseTransition.CaseOpen(ff);
    }
    public void SwitchToTown()
    {
        m_startedSynch = true;
        RenvevoAdapter.instance.RefreshIAPButtonData();
        if (!Tutorial.IsTutorialActive())
        {
            GameEventController.Instance.Init();
            IAPHudButtonController.Instance.Init();
        }
        SoundController.Instance.SwitchSoundEnvirounmentToTown();

        if (caseTransition == null)
            return;

        TouchLocker.Lock();

        // Callback after the case closes: it shows the map, hides the match game and rebuilds the
        // town windows before unlocking touches.
        Action ff = () =>
        {
            if (!IsAnimationStoped)
                return;

            TestSyncronazheMatch(() =>
            {
                matchGame.SetActive(false);
                m_startedSynch = false;

                DialogsManager.DestroyAllWindows();
                caseTransition.CaseHide(() =>
                {
                    InitWindows();
                    DecorationsWindow window = DialogsManager.GetWindowReference<DecorationsWindow>("DecorShopWindow");
                    window.CreateDecoration();

                    TouchLocker.Unlock();
                });

                TreeDeformManager.Instance.ListToArray();
                if (!State.player.IsFileRecorded())
                {
                    Map.Map.Instance.m_HUD.ShowAlertTranslate("check_memory", true);
                }
            });
        };
        caseTransition.CaseClose(ff);
    }
    
    public void RestartMatchGame()
    {        
		if (caseTransition == null)
            return;

		Action ff = () =>
		{
		    GameObject go = Main.Instance.synchronizer.matchGame;
			// Turning the match game off and on again restarts it; the case closes one real second
			// later.
			go.SetActive(false);
		
			float delay = 1f;
			matchGame.SetActive(true);
		    Tween.Delay( delay , () =>
			{
				caseTransition.CaseRestartClose();
			}).RealTime.Start();
        };
		SoundController.Instance.SwitchSoundEnvirounmentToMatch3();
		caseTransition.CaseRestartOpen( ff );
    }

    public void TryLoginOK()
    {
        try
        {
            if (!Game.Social.OKService.Authenticated)
            {
            }
            else
            {
                Debug.Log("TryLoginOK_Authenticated before");
            }
        }
        catch
        {
            
        }
    }
}
}
