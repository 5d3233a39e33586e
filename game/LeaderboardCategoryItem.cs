/*
 * Holds the number and name labels of one prestige leaderboard category header.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardCategoryItem : MonoBehaviour
{
    public Text m_CategoryNumber;
    public Text m_CategoryName;
}
