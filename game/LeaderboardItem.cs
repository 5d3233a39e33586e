/*
 * Shows one leaderboard row and travels to that row's city when clicked. The owner sets
 * prestigeboardItem and LeaderboardItemType after instantiating it. Start then fills the rank,
 * badge, name, type icon and score, and highlights the player's own row using the local name and
 * level. A click locks input; after a short delay it hides the leaderboard window and switches the
 * game state to the player's own city, a friend's city or another player's city by game id,
 * sending an analytics event.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Server;
using static Server.ServerModels;
using Quests;
using Game;
using Game.Windows.UnityGui;

public class LeaderboardItem : MonoBehaviour
{
    [SerializeField]
    private Text m_Username;
    [SerializeField]
    private Text m_RankText;
    [SerializeField]
    private Text m_RankTextTopThree;
    [SerializeField]
    private Image m_BadgeIcon;
    [SerializeField]
    private Image m_ItemTypeIcon;
    [SerializeField]
    private Text m_ScoreText;
    [SerializeField]
    private Image m_Background;
    [SerializeField]
    private Sprite[] m_AvailableSpritesForBadge;
    [SerializeField]
    private Sprite[] m_AvailableSpritesForItemTypeIcon;
    [SerializeField]
    public UnityUISimpleButton Button;

    private static readonly Color32 m_playerBackgroundColor = new Color32(176, 235, 109, 255);
    
    [NonSerialized]
    public Server.ServerModels.LeaderboardItem prestigeboardItem;

    public LeaderboardItemType LeaderboardItemType;

    private void Awake()
    {
        // Wired in Awake, before the owner sets the data; OnClick reads prestigeboardItem only at
        // click time.
        Button.NotFsmAction = OnClick;
    }

    private void Start()
    {
        // On the local player's own row, the local name replaces the server name when it is not
        // empty, and the level shown is the higher of the two.
        if (this.prestigeboardItem.gameid == State.player.gameId)
        {
            if (!string.IsNullOrEmpty(State.player.Name))
                prestigeboardItem.name = State.player.Name;

            if (prestigeboardItem.level < State.player.Level)
                prestigeboardItem.level = State.player.Level;

            m_Background.color = m_playerBackgroundColor;
        }

        if (prestigeboardItem.rank <= 3)
        {
            m_BadgeIcon.gameObject.SetActive(true);
            // Ranks 1 to 3 use the badge sprite at index rank - 1, so rank 1 takes index 0. This
            // needs a rank of at least 1 and three badge sprites.
            m_BadgeIcon.sprite = m_AvailableSpritesForBadge[prestigeboardItem.rank - 1];
            m_RankTextTopThree.text = prestigeboardItem.rank.ToString("N0");
        }
        else
        {
            m_RankText.gameObject.SetActive(true);
            // N0 formats with group separators and no decimals in the current culture, e.g. 12345
            // becomes 12,345 under an English culture.
            m_RankText.text = prestigeboardItem.rank.ToString("N0");
        }

        m_Username.text = ClampNameBySpace(prestigeboardItem.name);

        // The enum value is used as the sprite index, so the array order must follow the
        // LeaderboardItemType order.
        m_ItemTypeIcon.sprite = m_AvailableSpritesForItemTypeIcon[(int)LeaderboardItemType];
        switch (this.LeaderboardItemType)
        {
            case LeaderboardItemType.Prestige:
                m_ScoreText.text = prestigeboardItem.prestige.ToString("N0");
                break;
            case LeaderboardItemType.Friends:
                m_ScoreText.text = prestigeboardItem.score.ToString("N0");
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// A name longer than 15 characters with a space after its first character is cut to its first
    /// word, e.g. 'Sunny Valley Builders' (21 characters) becomes 'Sunny'. Shorter names, and names
    /// without such a space, are kept whole.
    /// </summary>
    private string ClampNameBySpace(string name)
    {
        string clampedName;
        int spaceIndex = name.IndexOf(" ");
        if (spaceIndex > 0 && name.Length > 15)
        {
            clampedName = name.Substring(0, spaceIndex);
        }
        else
        {
            clampedName = name;
        }
        return clampedName;
    }

    private void OnClick()
    {
        PuzzleQuest currentQuest = GameQuestsSingleton.Instance.QuestsManager.CurrentQuest;
        string questId = string.Empty;
        if (currentQuest != null)
        {
            questId = currentQuest.ID;
        }
        else
        {
            questId = "endgame";
        }
        // Input is locked before the delay and unlocked inside it, so no other touch or window
        // acts during the 0.25 seconds.
        TouchLocker.Lock(-1f);
        WindowsLocker.Lock(0f);

        Tween.Delay(0.25f, new System.Action(() =>
        {
            DialogsManager.GetWindowFSMUnityUI("LeaderboardWindow", string.Empty).Hide(false, true);
            TouchLocker.Unlock(false);
            WindowsLocker.Unlock(false);

            if (prestigeboardItem.gameid != State.current.gameId)
            {
                // The HUD is force-blocked whenever the row's game is not the one currently shown,
                // including a return to the player's own city from elsewhere.
                Singleton<Map.Map>.Instance.m_HUD.ForceBlockHud = true;
            }
            if (prestigeboardItem.gameid == State.player.gameId)
            {
                Analytics.SendCityAnalytic(Analytics.CityEventCategory.Button, new Hashtable { { "Leaderboard", new Hashtable { { questId, "home" } } } });
                State.Instance.SwitchToPlayer();
            }
            else
            {
                // A row with friend data travels as a friend visit; any other foreign row is
                // opened by its game id alone.
                if (this.prestigeboardItem.friend != null) {
                    Analytics.SendCityAnalytic(Analytics.CityEventCategory.Button, new Hashtable { { "Leaderboard", new Hashtable { { questId, "travel" } } } });
                    State.Instance.SwitchToFriend(this.prestigeboardItem.friend);
                } else {
                    Analytics.SendCityAnalytic(Analytics.CityEventCategory.Button, new Hashtable { { "Leaderboard", new Hashtable { { questId, "travel" } } } });
                    State.Instance.SwitchToAlien(this.prestigeboardItem.gameid);
                }
                
            }
        })
        ).Start();
    }
}
