/*
 * Contracts for supplying chest rewards and for a push service that is initialized and exposes a
 * token.
 */
using UnityEngine;

public interface IRewards
{
	Game.Windows.UnityGui.ChestRewardSettings GetChestRewards();
}

public interface IYandexMetricaPush
{
	void Initialize();

	string Token { get; }
}
