/*
 * Drives the friends leaderboard tab, and enabling it only shows the in-development label. Its
 * loading path shows a progress object under the content and waits up to about five seconds for
 * network reachability. It then requests the puzzle leaderboard for timeInterval and friendsOnly,
 * and builds one row per entry with splitters at rank gaps. The loading flag keeps requests from
 * overlapping and is cleared by the build, by a failed request, by the no-internet path and by
 * OnDisable, which also destroys the rows.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Server;
using static Server.ServerModels;

public class LeaderboardFriendsTab : MonoBehaviour
{
    public Server.ServerModels.TimeInterval timeInterval;
    public bool friendsOnly;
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
    public const int m_PlayerPositionContext = 2;
    [SerializeField]
    private Text m_FriendsInDevelopment;

    /// <summary>
    /// True from the moment a request starts until the rows are built, the request throws, no
    /// internet is reported or the tab is disabled.
    /// </summary>
    private bool loading = false;
    /// <summary>
    /// The single loading-progress instance; CheckAndWaitForInternet and TryLoadBoard each create
    /// it only when it is null.
    /// </summary>
    private GameObject progress;

    void OnEnable()
    {
        m_FriendsInDevelopment.gameObject.SetActive(true);
    }

    private IEnumerator CheckAndWaitForInternet(Action onComplete)
    {
        if (progress == null)
        {
            progress = Instantiate(m_LoadingProgress) as GameObject;
            progress.transform.SetParent(m_Content.transform, false);
        }

        float waitTimer = 5f;
        // Polls every 0.2 seconds. If the network becomes reachable while time remains, onComplete
        // runs; otherwise the no-internet label is shown. A network that is already reachable runs
        // onComplete on the first step.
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
        if (!loading)
        {
            loading = true;

            if (progress == null)
            {
                progress = Instantiate(m_LoadingProgress) as GameObject;
                progress.transform.SetParent(m_Content.transform, false);
            }

            try
            {
                ServerIO.Instance.ServerPrestigeController.GetLeaderboard("puzzle", timeInterval, friendsOnly, ((leaderboardItems) =>
                {
                    if (progress != null)
                    {
                        Destroy(progress);
                        progress = null;
                    }
                    // UpdateBoard is run through a zero-delay tween instead of directly inside the
                    // server callback.
                    Tween.Delay(0, () => {
                        UpdateBoard(leaderboardItems);
                    }).Start();
                }));
            }
            catch (Exception e)
            {
                loading = false;

                if (progress != null)
                {
                    Destroy(progress);
                    progress = null;
                }

                Debug.Log(e.Message);
            }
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

    private void UpdateBoard(Server.ServerModels.LeaderboardItem[] leaderboardItems)
    {
        Debug.Log("UpdateBoard1");
        loading = false;

        int prevRank = -1;

        for (int i = 0; i < leaderboardItems.Length; i++)
        {
            GameObject memberGO = Instantiate(PrestigeboardItem) as GameObject;
            memberGO.transform.SetParent(m_Content.transform, false);

            LeaderboardItem leaderboardItem = memberGO.GetComponent<LeaderboardItem>();
            leaderboardItem.prestigeboardItem = leaderboardItems[i];
            leaderboardItem.LeaderboardItemType = LeaderboardItemType.Friends;

            // Marks a rank gap: with ranks 1, 2, 7, prevRank is 2 when rank 7 arrives, which is
            // not 6, so a splitter is instantiated.
            if (i != 0 && prevRank != leaderboardItems[i].rank - 1)
            {
                GameObject itemGO = Instantiate(m_Splitter) as GameObject;
                itemGO.transform.SetParent(m_Content.transform, false);
            }


            prevRank = leaderboardItems[i].rank;
        }
    }

    void OnDisable()
    {
        // Destroys every child of the content, so the next open starts from an empty list.
        foreach (Transform t in m_Content.transform)
        {
            Destroy(t.gameObject);
        }

        loading = false;
        m_NoInternet.gameObject.SetActive(false);
    }
}
