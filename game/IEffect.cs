/*
 * Enums for how effects run, repeat, stop and time their flight, plus contracts for playing an
 * effect and for supplying shadow or trail sprites.
 */
using System;
using Game.Windows.UnityGui;
using UnityEngine;

[Serializable]
public enum ERunDirection
{
	Positive,
	Negative,
	PinPong,
	ReversePinPong
}

[Serializable]
public enum ERunMode
{
	Once,
	Loop
}

[Serializable]
public enum EStopMode
{
	Immediate,
	Closest,
	Start,
	End,
	ForceStart,
	StopCoroutine
}

public enum FlyType
{
	Duration,
	Speed
}

public interface IEffect
{
	void Play(BaseEffect parent, Action onPlayCompleted);
}

public interface IHasShadow
{
	Sprite ShadowSprite { get; }
}

public interface IHasTrailForFlyEffect
{
	Sprite TrailSprite { get; }
}
