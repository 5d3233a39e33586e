using DG.Tweening;
using Quests;
using UnityEngine;
using Analytics;
using Ferr;
using Game;
using Game.Map.Currency;
using Game.Map.Map3Objest;
using Game.Social;
using Game.Windows.UnityGui;
using JetBrains.Annotations;
using MatchGame;
using Engine.UI.Controls;
using Game.Map;
using Game.Map.Prize.ProgressRoadPrize;
using Game.Map.Reward;
using Quests.MapUI;
using stats;
using Tween;
using UnityEngine.UI;


/// <summary>
/// Empty component with no behaviour of its own.
/// </summary>
public class Match3CompleteWindow : MonoBehaviour
{
	public Match3CompleteWindow()
	{
	}
}
