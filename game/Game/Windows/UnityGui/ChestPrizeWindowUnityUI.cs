/*
 * Shows the chest reward popup and credits its prizes. Init turns a settings struct into an array
 * of prizes sorted by place and sets a flag. The next Update consumes the flag and calls
 * SetReward, which builds the icon layout for 1, 3 or 5 prizes and starts the chest animation.
 * StartFly then launches a flying copy of each prize toward a HUD target, and each landing counts
 * through EndOfFlight. When the count reaches the prize total, m_rewardsFlyComplete hides the
 * window, calls BonusApply, hides the dialog and calls the caller's callback. The calls must come
 * in the order Init, Update, StartFly, because saveRewards, m_rootReward, animator and
 * m_effectPlacer are filled in along that path.
 */
using Quests;
using System;
using System.Collections.Generic;
using Game.Windows.UnityGui;
using I2.Loc;
using Map.Prizes;
using Standard_Assets.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Windows.UnityGui
{
    /// <summary>
    /// Counts of zero or less mean no prize, except LifesCount, where a negative value means
    /// unlimited lives for UnlimitedLifesTime. Each PrizePlace field sets the slot order of its
    /// prize.
    /// </summary>
    public struct ChestRewardSettings
    {
        /// <summary>
        /// A localization term, not display text: SetReward passes it through
        /// LocalizationManager.GetTermTranslation to fill the chest label.
        /// </summary>
        public string Title
        {
            get;
            set;
        }

        public int PremiumCurrencyCount
        {
            get;
            set;
        }

        public int GameCurrencyCount
        {
            get;
            set;
        }

        public int IntroFirstBonusCount
        {
            get;
            set;
        }

        public int IntroSecondBonusCount
        {
            get;
            set;
        }

        public int IntroThirdBonusCount
        {
            get;
            set;
        }

        public int InMatchBonusCount
        {
            get;
            set;
        }

        public int LifesCount
        {
            get;
            set;
        }

        /// <summary>
        /// Read only when LifesCount is negative. It then becomes the quantity of the
        /// heart_infinite prize and is passed to OnEnergyInfinity.
        /// </summary>
        public int UnlimitedLifesTime
        {
            get;
            set;
        }

        /// <summary>
        /// Any non-empty value other than the daily term gives one building scroll prize. Only the
        /// text is compared, so the scroll prize carries no quantity.
        /// </summary>
        public string Builds
        {
            get;
            set;
        }

        public int Prestige
        {
            get;
            set;
        }

        /// <summary>
        /// Shared by both scroll kinds. Any place that equals the total prize count also gets the
        /// large icon in GeneratePref.
        /// </summary>
        public int ScrollPrizePlace
        {
            get;
            set;
        }

        public int LifesPrizePlace
        {
            get;
            set;
        }

        public int PremiumCurrencyPrizePlace
        {
            get;
            set;
        }

        public int GameCurrencyPrizePlace
        {
            get;
            set;
        }

        public int IntroFirstBonusPrizePlace
        {
            get;
            set;
        }

        public int IntroSecondBonusPrizePlace
        {
            get;
            set;
        }

        public int IntroThirdBonusPrizePlace
        {
            get;
            set;
        }

        public int InMatchBonusPrizePlace
        {
            get;
            set;
        }

        public int PrestigePrizePlace
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Window component. Its own GameObject must hold an EffectPlacer, and its parents must hold an
    /// Animator and a WindowAnimationController, because those components are fetched with
    /// GetComponent and GetComponentInParent.
    /// </summary>
    public class ChestRewardWindow : MonoBehaviour
    {
        /// <summary>
        /// Each entry is one layout: a main root plus an array of slot anchors. The anchor count of
        /// each entry must differ from the others, since it becomes the layout's key.
        /// </summary>
        [HeaderAttribute("chest: animation root and childs")]
        public List<RootParams> m_rewardParams = new List<RootParams>();

        /// <summary>
        /// Built on the first SetReward and never rebuilt, so entries added to m_rewardParams after
        /// that are not seen.
        /// </summary>
        private Dictionary<int, RootParams> m_rootReward;
        
        [SpaceAttribute(10)]
        [SerializeField, HeaderAttribute("reward fly button")]
        private GameObject GetRewardButton;

        [SpaceAttribute(15), SerializeField, HeaderAttribute("Title")]
        private Text ChestLabel;

        /// <summary>
        /// Each RewardName that Init can produce needs an entry here that supplies both a small and
        /// a large icon prefab.
        /// </summary>
        [SpaceAttribute(15), SerializeField, HeaderAttribute("")]
        private List<RewardType> _rewardTypes = new List<RewardType>();

        [SerializeField, SpaceAttribute(15)]
        private ChestController _chestController;

        /// <summary>
        /// Filled in SetReward from the parent chain. Update sets its triggers only after SetReward
        /// has run in the same call.
        /// </summary>
        private Animator animator;

        private AnimTrigger _animTrigger;

        private string m_TitleLocalize = string.Empty;

        /// <summary>
        /// The prizes sorted by place. Init writes it, SetReward writes it again, and StartFly,
        /// GeneratePref and BonusApply read it.
        /// </summary>
        private Reward[] saveRewards;

        private WindowAnimationController _windowAnimationController;

        /// <summary>
        /// Public multicast callback. SetReward adds to it, and the last landing runs it once and
        /// then sets it to null.
        /// </summary>
        public Action m_rewardsFlyComplete;

        /// <summary>
        /// Number of prizes that have landed. EndOfFlight increments it, and Init resets it to zero
        /// for each new opening.
        /// </summary>
        private int m_rewardQuantity;

        private EffectPlacer m_effectPlacer;

        [SerializeField, Tooltip("маска затемнения")] 
        private GameObject m_MaskArea;

        [SerializeField] 
        private GameObject m_Fade;

        [SerializeField] 
        private GameObject m_Window;

        /// <summary>
        /// Set by OnApplicationQuit and checked in the fly-complete handler.
        /// </summary>
        private bool m_ApplicattionIsQuitting = false;

        /// <summary>
        /// Comes from Init's isDig. It picks the "findChest" trigger over "showChest".
        /// </summary>
        private bool _findChest;
        
        /// <summary>
        /// Optional callback from Init. It runs after the prizes are credited and the dialog is
        /// hidden.
        /// </summary>
        private Action takeReward;

        /// <summary>
        /// Set by Init and cleared by the first Update that sees it, so the setup runs once per
        /// Init.
        /// </summary>
        private bool _needInit = false;

        /// <summary>
        /// Setup is deferred from Init to the next frame. Here the effects are made, old prize
        /// icons are cleared and the layout is built, then the HUD is blocked and the find or show
        /// chest animation starts.
        /// </summary>
        private void Update() {
            if (!_needInit) {
                return;
            }
            _needInit = false;

            // StartFly later calls DestroyEffect on this reference, so StartFly depends on this
            // frame having run.
            m_effectPlacer = GetComponent<EffectPlacer>();
            m_effectPlacer.CreateEffects();

            // Clearing first keeps icons from an earlier opening from stacking under the anchors
            // next to the new ones.
            ClearReward();
            SetReward(saveRewards, m_TitleLocalize);
            
            // The HUD stays blocked until StartFly releases it.
            Singleton<Map.Map>.Instance.m_HUD.ForceBlockHud = true;
            m_MaskArea.SetActive(true);
            m_Fade.SetActive(true);
            
            if (_findChest)
            {
                animator.SetTrigger("findChest");
            }
            else
            {
                animator.SetTrigger("showChest");
            }

            Tutorial.Trigger(Tutorial.Signal.ChestRewardWindowOpened);
        }

        /// <summary>
        /// Removes the prize instances that an earlier opening left under every slot anchor.
        /// </summary>
        private void ClearReward()
        {
            for (int i = 0; i < m_rewardParams.Count; i++)
            {
                foreach (var reward in m_rewardParams[i].m_rootDirection)
                {
                    for (int g = 0; g < reward.transform.childCount; g++)
                    {
                        // Unity's Destroy takes effect at the end of the frame, so childCount
                        // stays the same during the loop and each index stays valid.
                        Destroy(reward.transform.GetChild(g).gameObject);
                    }
                }
            }
        }

        /// <summary>
        /// Unity calls this before the app exits. The flag stops the reward handler from crediting
        /// prizes during teardown.
        /// </summary>
        private void OnApplicationQuit()
        {
            m_ApplicattionIsQuitting = true;
        }

        public void SetOpenChest()
        {
            // Forwards the "Open" trigger to the chest controller's animator.
            _chestController.SetTrigger("Open");
        }

        public void CloseChest()
        {
            _chestController.SetTrigger ("Close");
        }

        /// <summary>
        /// Turns the settings into a list of rewards sorted by prize place. That list must hold 1,
        /// 3 or 5 entries, or SetReward will throw on the next frame.
        /// </summary>
        public void Init(IRewards r, ChestController.ChestColor color, Action takeReward = null, bool isDig = true)
        {
            // The window is shown and tinted right away, but the prize layout waits for the next
            // Update.
            m_Window.SetActive (true);
            _chestController.SetColor(color);
            var wonItems = new List<Reward>();
            var chestRewards = r.GetChestRewards();
            this.takeReward = takeReward;
            _findChest = isDig;

            m_TitleLocalize = chestRewards.Title;

            
            // The completion check in StartFly compares against this count, so it has to restart
            // at zero on each opening.
            m_rewardQuantity = 0;
            // Each positive count adds one OneValue prize with its place and EndOfFlight as its
            // completion. For example, PremiumCurrencyCount 50, LifesCount 2 and a building term
            // in Builds give three prizes, which is a valid count.
            if (chestRewards.PremiumCurrencyCount > 0) {
                var temp = new Reward();
                temp.m_quantity = chestRewards.PremiumCurrencyCount;
                temp.type = TypeAmount.OneValue;
                temp.rewardName = RewardName.coin;
                temp.OrderPlace = chestRewards.PremiumCurrencyPrizePlace;
                temp.OnComplete = EndOfFlight;
                wonItems.Add(temp);
            }
            if (chestRewards.GameCurrencyCount > 0) {
                var temp = new Reward();
                temp.m_quantity = chestRewards.GameCurrencyCount;
                temp.type = TypeAmount.OneValue;
                temp.rewardName = RewardName.dust;
                temp.OrderPlace = chestRewards.GameCurrencyPrizePlace;
                temp.OnComplete = EndOfFlight;
                wonItems.Add(temp);
            }
            if (chestRewards.IntroFirstBonusCount > 0) {
                var temp = new Reward();
                temp.m_quantity = chestRewards.IntroFirstBonusCount;
                temp.type = TypeAmount.OneValue;
                temp.rewardName = RewardName.Bonus_001;
                temp.OrderPlace = chestRewards.IntroFirstBonusPrizePlace;
                temp.OnComplete = EndOfFlight;
                wonItems.Add(temp);
            }
            if (chestRewards.IntroSecondBonusCount > 0) {
                var temp = new Reward();
                temp.m_quantity = chestRewards.IntroSecondBonusCount;
                temp.type = TypeAmount.OneValue;
                temp.rewardName = RewardName.Bonus_002;
                temp.OrderPlace = chestRewards.IntroSecondBonusPrizePlace;
                temp.OnComplete = EndOfFlight;
                wonItems.Add(temp);
            }
            if (chestRewards.IntroThirdBonusCount > 0) {
                var temp = new Reward();
                temp.m_quantity = chestRewards.IntroThirdBonusCount;
                temp.type = TypeAmount.OneValue;
                temp.rewardName = RewardName.Bonus_003;
                temp.OrderPlace = chestRewards.IntroThirdBonusPrizePlace;
                temp.OnComplete = EndOfFlight;
                wonItems.Add(temp);
            }
            if (chestRewards.InMatchBonusCount > 0) {
                var temp = new Reward();
                temp.m_quantity = chestRewards.InMatchBonusCount;
                temp.type = TypeAmount.OneValue;
                temp.rewardName = RewardName.Bonus_sladge;
                temp.OrderPlace = chestRewards.InMatchBonusPrizePlace;
                temp.OnComplete = EndOfFlight;
                wonItems.Add(temp);
            }
            if (chestRewards.Prestige > 0) {
                var temp = new Reward();
                temp.m_quantity = chestRewards.Prestige;
                temp.type = TypeAmount.OneValue;
                temp.rewardName = RewardName.Presige;
                temp.OrderPlace = chestRewards.PrestigePrizePlace;
                temp.OnComplete = EndOfFlight;
                wonItems.Add(temp);
            }
            // A negative count takes the timed branch. With LifesCount -1 and UnlimitedLifesTime
            // 30, the prize is heart_infinite with quantity 30, and its amount is shown as
            // LocalizeAmount.
            if (chestRewards.LifesCount != 0) {
                var temp = new Reward();
                if (chestRewards.LifesCount > 0) {
                    temp.type = TypeAmount.OneValue;
                    temp.m_quantity = chestRewards.LifesCount;
                    temp.rewardName = RewardName.heart;
                }
                else {
                    temp.type = TypeAmount.LocalizeAmount;
                    temp.rewardName = RewardName.heart_infinite;
                    temp.m_quantity = chestRewards.UnlimitedLifesTime;
                }
                temp.OrderPlace = chestRewards.LifesPrizePlace;
                temp.OnComplete = EndOfFlight;
                wonItems.Add(temp);
            }
            // The one scroll prize is either a building scroll or the daily bonus scroll, chosen
            // by whether Builds equals that exact term.
            if (!string.IsNullOrEmpty(chestRewards.Builds) && chestRewards.Builds != "s00recipe01name") {
                var temp = new Reward();
                temp.OrderPlace = chestRewards.ScrollPrizePlace;
                temp.type = TypeAmount.OneValue;
                temp.rewardName = RewardName.BuildingScroll;
                temp.OnComplete = EndOfFlight;
                wonItems.Add(temp);
            }
            if (chestRewards.Builds == "s00recipe01name") {
                var temp = new Reward();
                temp.OrderPlace = chestRewards.ScrollPrizePlace;
                temp.type = TypeAmount.OneValue;
                temp.rewardName = RewardName.DailyBonusScroll;
                temp.OnComplete = EndOfFlight;
                wonItems.Add(temp);
            }
            // Bubble sort by OrderPlace, ascending. For places 3, 1, 2 the order becomes 1, 2, 3.
            // Prizes with equal places keep the order they were added in.
            for (int i = 0; i < wonItems.Count; i++)
            {
                for (int j = 0; j < wonItems.Count - 1; j++) 
                {
                    if (wonItems[j].OrderPlace > wonItems[j+1].OrderPlace)
                    {
                        var temp = wonItems[j];
                        wonItems[j] = wonItems[j+1];
                        wonItems[j+1] = temp;
                    }
                }
            }
            // Only the data is stored here. No scene objects change until Update consumes
            // _needInit.
            saveRewards = wonItems.ToArray();
            _needInit = true;
        }

        /// <summary>
        /// Builds the static layout: it picks the layout whose anchor count matches the number of
        /// prizes, instantiates one icon per anchor with its amount shown, and wires the two
        /// handlers that finish the flow.
        /// </summary>
        public void SetReward(Reward[] rewards, string LocalizeLabel)
        {
            // Only three layouts exist. The key of m_rootReward is a layout's anchor count.
            if (rewards.Length != 1 && rewards.Length != 3 && rewards.Length != 5)
            {
                throw new ArgumentException("Chest reward can't be init with reward count != 1 & != 3 & != 5");
            }

            // Both components are looked up again on each call. The window-controller handler
            // below depends on that lookup.
            animator = GetComponentInParent<Animator>();
            _windowAnimationController = GetComponentInParent<WindowAnimationController>();
            if (m_rootReward == null)
            {
                m_rootReward = new Dictionary<int, RootParams>();
                for (int i = 0; i < m_rewardParams.Count; i++)
                {
                    // Dictionary.Add throws if two layouts have the same number of anchors.
                    m_rootReward.Add(m_rewardParams[i].m_rootDirection.Length, m_rewardParams[i]);
                }
            }

            // Assigned before the loop because GeneratePref compares each place with
            // saveRewards.Length. This also makes a direct call to SetReward set what StartFly and
            // BonusApply use.
            saveRewards = rewards;
            // Only the chosen layout's root is switched on. Roots of other layouts keep their
            // current state.
            m_rootReward[rewards.Length].m_mainRoot.SetActive(true);
            ChestLabel.text = LocalizationManager.GetTermTranslation(LocalizeLabel);
            for (int i = 0; i < rewards.Length; i++)
            {
                // The prize at index i goes under anchor i, so the sort order in Init decides
                // which slot each prize takes.
                GeneratePref(rewards, i, m_rootReward[rewards.Length].m_rootDirection[i].transform, false);
            }
            // The animator trigger name comes from the AnimTrigger member whose value equals the
            // reward count.
            _animTrigger = (AnimTrigger)rewards.Length;
            GetRewardButton.SetActive(false);
            animator.SetTrigger(_animTrigger.ToString());

            // Uses += and is only cleared after it runs. If SetReward is called again before the
            // flight ends, the handler runs more than once.
            m_rewardsFlyComplete += (() =>
            {
                m_MaskArea.SetActive(false);
                m_Fade.SetActive(false);
                m_Window.SetActive(false);

                // Skipped while the app quits, so that no rewards are credited and no dialogs are
                // touched during teardown.
                if (!m_ApplicattionIsQuitting)
                {
                    BonusApply();
                    // Closes the dialog registered as "ChestReward" once the flight is over.
                    DialogsManager
                        .GetWindowFSMUnityUI("ChestReward", string.Empty)
                        .Hide(false, true);

                    if (takeReward != null)
                    {
                        takeReward();
                    }
                }
            });

            // This handler is added on every SetReward call and is never removed.
            _windowAnimationController.OnEndShowWindow += () =>
            {
                GetRewardButton.SetActive(true);
            };
        }

        /// <summary>
        /// Hides the chest, removes the effects, unblocks the HUD and touch input, then sends a
        /// flying copy of each prize to its HUD target. It needs Update to have run, for
        /// m_effectPlacer and m_rootReward.
        /// </summary>
        public void StartFly()
        {
            animator.SetTrigger("hideChest");
            GetRewardButton.SetActive(false);
            m_effectPlacer.DestroyEffect();
            Singleton<Map.Map>.Instance.m_HUD.ForceBlockHud = false;
            TouchLocker.Unlock();
            // Release every touch lock, then take a fresh one for the flight.
            TouchLocker.Lock(0f);

            for (int i = 0; i < saveRewards.Length; i++)
            {
                // Copies are made with hideAmount true, so the flying icons show no number.
                var crntRD = GeneratePref(saveRewards, i, transform, true);
                // Flying copies start at their slot anchor's position but are parented to the
                // window itself.
                crntRD.transform.localPosition = m_rootReward[saveRewards.Length].m_rootDirection[i].transform.localPosition;
                var chestReward = crntRD.GetComponent<ChestReward>();
                chestReward.enabled = true;
                // Started on the Map singleton, so the coroutine does not depend on this window
                // staying active. It is started once per prize.
                Singleton<Map.Map>.Instance.StartCoroutine(Singleton<Map.Map>.Instance.m_HUD.SmoothSwitchAllHUDButtons(true));
                // Bonus prizes fly to the quests button, both heart kinds to the life icon, dust
                // and coin to their own counters. Prestige has no case here, so SetTarget is not
                // called for it.
                switch (saveRewards[i].rewardName)
                {
                    case RewardName.Bonus_001:
                        PrizeTarget prizeTarget = Singleton<Map.Map>.Instance.m_HUD.m_QuestsButton.GetComponent<PrizeTarget>();
                        chestReward.SetTarget(prizeTarget.GetPrizeTarget() as RectTransform, prizeTarget.GetEffectRoot());
                        break;
                    case RewardName.BuildingScroll:
                        // Scroll prizes fly to the window itself, not to a HUD counter.
                        chestReward.SetTarget(transform as RectTransform, null);
                        break;
                    case RewardName.DailyBonusScroll:
                        chestReward.SetTarget(transform as RectTransform, null);
                        break;
                    case RewardName.Bonus_002:
                        PrizeTarget prizeTarget0 = Singleton<Map.Map>.Instance.m_HUD.m_QuestsButton.GetComponent<PrizeTarget>();
                        chestReward.SetTarget(prizeTarget0.GetPrizeTarget() as RectTransform, prizeTarget0.GetEffectRoot());
                        break;
                    case RewardName.Bonus_003:
                        PrizeTarget prizeTarget1 = Singleton<Map.Map>.Instance.m_HUD.m_QuestsButton.GetComponent<PrizeTarget>();
                        chestReward.SetTarget(prizeTarget1.GetPrizeTarget() as RectTransform, prizeTarget1.GetEffectRoot());
                        break;
                    case RewardName.Bonus_sladge:
                        PrizeTarget prizeTarget2 = Singleton<Map.Map>.Instance.m_HUD.m_QuestsButton.GetComponent<PrizeTarget>();
                        chestReward.SetTarget(prizeTarget2.GetPrizeTarget() as RectTransform, prizeTarget2.GetEffectRoot());
                        break;
                    case RewardName.heart:
                        PrizeTarget prizeTarget3 = Singleton<Map.Map>.Instance.m_HUD.m_LifeIconButton.GetComponent<PrizeTarget>();
                        chestReward.SetTarget(prizeTarget3.GetPrizeTarget() as RectTransform, prizeTarget3.GetEffectRoot());
                        break;
                    case RewardName.heart_infinite:
                        PrizeTarget prizeTarget4 = Singleton<Map.Map>.Instance.m_HUD.m_LifeIconButton.GetComponent<PrizeTarget>();
                        chestReward.SetTarget(prizeTarget4.GetPrizeTarget() as RectTransform, prizeTarget4.GetEffectRoot());
                        break;
                    case RewardName.dust:
                        PrizeTarget prizeTarget5 = Singleton<Map.Map>.Instance.m_HUD.m_DustButton.GetComponent<PrizeTarget>();
                        chestReward.SetTarget(prizeTarget5.GetPrizeTarget() as RectTransform, prizeTarget5.GetEffectRoot());
                        break;
                    case RewardName.coin:
                        PrizeTarget prizeTarget6 = Singleton<Map.Map>.Instance.m_HUD.m_CoinsButton.transform.GetComponent<PrizeTarget>();
                        chestReward.SetTarget(prizeTarget6.GetPrizeTarget() as RectTransform, prizeTarget6.GetEffectRoot());
                        break;
                }

                // Starts this copy's flight. Both handlers below are attached after this call.
                chestReward.Collect();
                // EndOfFlight runs before the check below, so the count already includes this
                // prize when it is read.
                chestReward.complete += saveRewards[i].OnComplete;
                chestReward.complete += (() =>
                {
                    // Fires only when the count equals the number of prizes, that is, when the last prize lands.
                    // The handler is then set to null, so it never runs again. m_rewardQuantity is
                    // not reset here, so this depends on Init having zeroed it.
                    if (m_rewardQuantity == saveRewards.Length && m_rewardsFlyComplete != null)
                    {
                        m_rewardsFlyComplete();
                        m_rewardsFlyComplete = null;
                        // Under the PuzzleCompleted tutorial, the HUD buttons are switched back
                        // off after the last prize lands.
                        if (Tutorial.IsTutorialActive(Tutorial.Type.PuzzleCompleted))
                        {
                            Singleton<Map.Map>.Instance.StartCoroutine(
                                Singleton<Map.Map>.Instance.m_HUD.SmoothSwitchAllHUDButtons(false));
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Makes one prize icon under parent and passes it the prize's name, type, quantity and
        /// whether to hide the amount. SetReward calls it for the slot icons and StartFly for the
        /// flying copies.
        /// </summary>
        private GameObject GeneratePref(Reward[] rewards, int i, Transform parent, bool hideAmount)
        {
            RewardType rwrdType = _rewardTypes.Find(x => x._RewardName == rewards[i].rewardName);
            // The prize whose place equals the reward count gets the large icon. With 3 prizes,
            // that is the one placed 3rd.
            GameObject smallPref = (rewards[i].OrderPlace == saveRewards.Length) ? rwrdType._largeIcon : rwrdType._smallIcon;
            // The prefab is instantiated directly as a child of parent, so the slot anchor or
            // window owns it and ClearReward can find it.
            GameObject chstRwrd = GameObject.Instantiate(smallPref, parent);
            RewardParams rewardParams = chstRwrd.GetComponent<RewardParams>();
            rewardParams.SetParam(rewards[i].rewardName, rewards[i].type, rewards[i].m_quantity, hideAmount);
            return chstRwrd;
        }

        /// <summary>
        /// Each prize's completion, set in Init and attached in StartFly. With three prizes the
        /// count goes 1, 2, 3, and only the third landing lets the finish handler run.
        /// </summary>
        void EndOfFlight()
        {
            m_rewardQuantity++;
        }

        /// <summary>
        /// Credits each prize once the flight is over. Lives are set as current energy plus the
        /// amount. Prestige adds to both the bonus and the total, then rechecks the rank. Scroll
        /// prizes are not credited here.
        /// </summary>
        private void BonusApply()
        {
            for (int i = 0; i < saveRewards.Length; i++)
            {
                switch (saveRewards[i].rewardName)
                {
                    case RewardName.Bonus_001:
                        State.current.FirstStartingBonusCount += saveRewards[i].m_quantity;
                    break;

                    case RewardName.Bonus_002:
                        State.current.SecondStartingBonusCount += saveRewards[i].m_quantity;
                    break;

                    case RewardName.Bonus_003:
                        State.current.ThirdStartingBonusCount += saveRewards[i].m_quantity;
                        break;

                    case RewardName.Bonus_sladge:
                        State.current.BombBonusCount += saveRewards[i].m_quantity;
                    break;

                    case RewardName.coin:
                        State.current.PremiumCurrency += saveRewards[i].m_quantity;
                    break;

                    case RewardName.dust:
                        State.current.GameCurrency += saveRewards[i].m_quantity;
                    break;

                    case RewardName.heart:                      
                        // Lives are written as an absolute value. With 3 current energy and a
                        // quantity of 2, ChangeEnergy gets 5.
                        State.current.energyState.ChangeEnergy(State.current.energyState.GetCurrentEnergy() + saveRewards[i].m_quantity, false);
                        break;

                    case RewardName.heart_infinite:
                        // Passes the timed quantity through unchanged, taken from
                        // UnlimitedLifesTime in Init.
                        State.current.energyState.OnEnergyInfinity(saveRewards[i].m_quantity);
                    break;

                    case RewardName.Presige:
                        State.player.BonusPrestige += saveRewards[i].m_quantity;
                        // Prestige is a SafeInt, so its Val is read, added to and cast back. With
                        // Prestige 100 and quantity 20, it becomes 120 and BonusPrestige grows by
                        // 20.
                        State.player.Prestige = (SafeInt)(State.player.Prestige.Val + saveRewards[i].m_quantity);
                        Singleton<GameQuestsSingleton>.Instance.PrestigeRanksManager.CheckRank();
                    break;
                }
            }
        }
    }
}
