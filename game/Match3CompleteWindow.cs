/*
 * An empty MonoBehaviour for the Match-3 completion window, with no state or behavior.
 */
using DG.Tweening;
using Quests;
using UnityEngine;
using static Analytics;
using Game;
using Game.Social;
using Game.Windows.UnityGui;
using JetBrains.Annotations;
using MatchGame;
using static Tween;
using UnityEngine.UI;


public class Match3CompleteWindow : MonoBehaviour
{
	public Match3CompleteWindow()
	{
	}
}
