/*
 * Builds the prestige leaderboard tab each time it is enabled. OnEnable wires the exit button's
 * analytics and tutorial signal. It then starts a coroutine that waits for network reachability
 * and requests the puzzle prestige board for timeInterval. The reply is sorted by category and
 * rank, turned into headers, splitters and rows, trimmed to two ranks below the player's, and
 * scrolled to the player's row. OnDisable destroys the rows and resets the loading and loaded
 * flags, so the next enable rebuilds the board from scratch.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Server;
using static Server.ServerModels;
using I2.Loc;
using Quests;
using Game.Windows.UnityGui;

public class LeaderboardPrestigeTab : MonoBehaviour
{
    [SerializeField]
    private LeaderboardCategoryItem m_Category;
    [SerializeField]
    private GameObject m_Splitter;
    [SerializeField]
    private GameObject m_Content;
    [SerializeField]
    private GameObject m_LoadingProgress;
    [SerializeField]
    private GameObject PrestigeboardItem;
    [SerializeField]
    private Text m_NoInternet;
    public Game.Windows.UnityGui.UnityUISimpleButton m_ExitWindowButton;

    /// <summary>
    /// The local player's row from the last build, used as the scroll target; null when the player
    /// is not in the reply.
    /// </summary>
    private LeaderboardItem m_PlayerPrestigeboardItem;

    public const int m_PlayerPositionContext = 2;

    public Server.ServerModels.TimeInterval timeInterval;

    private bool loading = false;
    /// <summary>
    /// Set by the first UpdateBoard after enabling, so a second reply during the same enable adds
    /// no duplicate rows; cleared in OnDisable.
    /// </summary>
    private bool _isBoardLoaded;
    private GameObject progress;
    /// <summary>
    /// The current quest id, or endgame when there is no quest, used as the key of every analytics
    /// event this tab sends.
    /// </summary>
    private string m_QuestId = string.Empty;

    void OnEnable()
    {
        // The exit action reads m_QuestId only when clicked, so it sees the value set further down
        // in this method.
        m_ExitWindowButton.NotFsmAction = () =>
        {
            Analytics.SendCityAnalytic(Analytics.CityEventCategory.Button, new Hashtable { { "Leaderboard", new Hashtable { { m_QuestId, "close" } } } });
            if (Tutorial.IsTutorialActive(Tutorial.Type.Prestige))
            {
                Tutorial.Trigger(Tutorial.Signal.LeaderboardsWindowClosed);
            }
        };

        // Starts the loading path: the progress object appears, and TryLoadBoard runs once the
        // network is reachable within about five seconds.
        StartCoroutine(CheckAndWaitForInternet(TryLoadBoard));
        Tutorial.Trigger(Tutorial.Signal.LeaderboardsWindowOpened);
        PuzzleQuest currentQuest = GameQuestsSingleton.Instance.QuestsManager.CurrentQuest;
        if (currentQuest != null)
        {
            m_QuestId = currentQuest.ID;
        }
        else
        {
            m_QuestId = "endgame";
        }
        Analytics.SendCityAnalytic(Analytics.CityEventCategory.Button, new Hashtable { { "Leaderboard", new Hashtable { { m_QuestId, "enter" } } } });
    }

    private IEnumerator CheckAndWaitForInternet(Action onComplete)
    {
        if (progress == null)
        {
            progress = Instantiate(m_LoadingProgress) as GameObject;
            progress.transform.SetParent(m_Content.transform, false);
        }

        float waitTimer = 5f;
        // Polls every 0.2 seconds. Reachability within about five seconds runs onComplete, and a
        // network that is already reachable runs it on the first step without waiting.
        while (Application.internetReachability == NetworkReachability.NotReachable && waitTimer > 0)
        {
            yield return new WaitForSeconds(0.2f);
            waitTimer -= 0.2f;
        }
        if (waitTimer > 0)
            onComplete();
        else
            ShowNoInternet();
    }

    private void TryLoadBoard()
    {
        // A request that is already in flight makes further calls return at once.
        if (loading)
            return;

        loading = true;

        if (progress == null)
        {
            progress = Instantiate(m_LoadingProgress) as GameObject;
            progress.transform.SetParent(m_Content.transform, false);
        }

        try
        {
            ServerIO.Instance.ServerPrestigeController.GetPrestigeboard("puzzle", timeInterval, ((prestigeboardItems) =>
            {
                if (progress != null)
                {
                    Destroy(progress);
                    progress = null;
                }

                // Sorting comes first because header and splitter placement compares each entry
                // only with the one before it.
                UpdateBoard(SortBoard(prestigeboardItems));
            }));
        }
        catch (Exception e)
        {
            // If the request throws, the flag is reset so a later call can try again.
            loading = false;

            if (progress != null)
            {
                Destroy(progress);
                progress = null;
            }

            Debug.Log(e.Message);
        }
    }

    private void ShowNoInternet()
    {
        loading = false;

        if (progress != null)
        {
            Destroy(progress);
            progress = null;
        }

        m_NoInternet.gameObject.SetActive(true);
    }

    private void UpdateBoard(Server.ServerModels.LeaderboardItem[] prestigeboardItems)
    {
        if (_isBoardLoaded)
        {
            return;
        }

        _isBoardLoaded = true;
        loading = false;

        int prevRank = -1;

        m_PlayerPrestigeboardItem = null;

        bool isPlayer = false;

        int startPlayerRank = -1;

        // Entries arrive sorted with the highest category first and rising ranks within each
        // category.
        for (int i = 0; i < prestigeboardItems.Length; i++)
        {
            isPlayer = prestigeboardItems[i].gameid == Game.State.player.gameId;
            
            if (isPlayer)
            {
                // Once found, the player's rank stays set for the rest of the loop, including
                // later categories.
                startPlayerRank = prestigeboardItems[i].rank;
            }

            // Keeps every entry before the player and at most two ranks after: with the player at
            // rank 10, ranks 11 and 12 stay and rank 13 onward is skipped.
            if (startPlayerRank != -1 && startPlayerRank + 2 < prestigeboardItems[i].rank) {
                continue;
            }

            if (i == 0 || (i > 0 && prestigeboardItems[i - 1].category != prestigeboardItems[i].category))
            {
                // The first entry of each category has its rank overwritten to 1 in the data its
                // row receives, which also resets prevRank for the splitter check.
                prestigeboardItems[i].rank = 1;
                LeaderboardCategoryItem categoryGO = Instantiate(m_Category) as LeaderboardCategoryItem;
                categoryGO.transform.SetParent(m_Content.transform, false);

                categoryGO.m_CategoryNumber.text = prestigeboardItems[i].category.ToString();
                string category = LocalizationManager.GetTermTranslation(string.Format("leaderboards_prestige_category{0}", prestigeboardItems[i].category));
                // The header shows the localized category term followed by the category's starting
                // value and a plus, e.g. startInterval 500 gives the term and then 500+.
                categoryGO.m_CategoryName.text = string.Format("{0} {1}+", category, prestigeboardItems[i].startInterval);
            }
            else if (i != 0 && prevRank != prestigeboardItems[i].rank - 1)
            {
                // Within a category, a rank that does not follow the previous rank by one, such as
                // 4 after 2, gets a splitter before its row.
                GameObject itemGO = Instantiate(m_Splitter) as GameObject;
                itemGO.transform.SetParent(m_Content.transform, false);
            }

            GameObject memberGO = Instantiate(PrestigeboardItem) as GameObject;
            memberGO.transform.SetParent(m_Content.transform, false);

            LeaderboardItem leaderboardItem = memberGO.GetComponent<LeaderboardItem>();
            if (isPlayer)
            {
                m_PlayerPrestigeboardItem = leaderboardItem;
            }

            leaderboardItem.LeaderboardItemType = LeaderboardItemType.Prestige;
            leaderboardItem.prestigeboardItem = prestigeboardItems[i];
            prevRank = prestigeboardItems[i].rank;
        }

        if (m_PlayerPrestigeboardItem != null)
        {
            // The scroll waits 0.3 seconds and starts only if the tab is still active, since Unity
            // cannot start a coroutine on an inactive object.
            Tween.Delay(0.3f, new System.Action(() => {
                if (gameObject.activeInHierarchy)
                {
                    StartCoroutine(ScrollContentToPosition(m_PlayerPrestigeboardItem));
                }
            })).Start();
        }
    }

    private Server.ServerModels.LeaderboardItem[] SortBoard(Server.ServerModels.LeaderboardItem[] prestigeboardItems)
    {
        var list = new System.Collections.Generic.List<Server.ServerModels.LeaderboardItem>(prestigeboardItems);
        list.Sort((x, y) =>
        {
            if (x.category == y.category)
            {
                // Same category: the lower rank comes first.
                return x.rank.CompareTo(y.rank);
            }

            // Different categories: the higher category comes first, e.g. categories 1, 3, 2 sort
            // to 3, 2, 1.
            return -x.category.CompareTo(y.category);
        });
        return list.ToArray();
    }

    public IEnumerator ScrollContentToPosition(LeaderboardItem itemToScroll)
    {
        float fromY = 0;
        float toY = 0;
        RectTransform scrollContentTransform = (m_Content.transform) as RectTransform;

        if (itemToScroll != null)
        {
            fromY = scrollContentTransform.anchoredPosition.y;
            // The content moves up by the row's offset plus its button image height, e.g. a row at
            // local y -600 with a 100-high image gives a target of 500. A null item scrolls back
            // to 0.
            toY = -(itemToScroll.transform.localPosition.y + itemToScroll.Button.AttachedButton.image.rectTransform.sizeDelta.y);
        }
        else
        {
            fromY = scrollContentTransform.anchoredPosition.y;
            toY = 0;
        }

        Tween.Value(1f, 0f)
            .From(0f)
            .To(1f)
            .OnUpdate(e =>
            {
                // Sine ease-in-out of the tween value: e = 0, 0.5 and 1 give 0, 0.5 and 1, with a
                // slow start and end.
                var newEase = (Mathf.Sin(Mathf.PI * (e - 0.5f)) + 1f) * 0.5f;
                var newY = Mathf.Lerp(fromY, toY, newEase);
                scrollContentTransform.anchoredPosition = new Vector2(scrollContentTransform.localPosition.x, newY);
            })
            .RealTime.Start();

        // Keeps the coroutine alive for one second after the tween starts.
        yield return new WaitForSeconds(1f);
    }

    void OnDisable()
    {
        // Destroys every row, header and splitter, so the next enable builds a fresh board.
        foreach (Transform t in m_Content.transform)
        {
            Destroy(t.gameObject);
        }

        loading = false;
        // Clearing this flag lets the reply after the next enable build the board again.
        _isBoardLoaded = false;
        m_NoInternet.gameObject.SetActive(false);
    }
}
