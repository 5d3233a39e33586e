using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The game's coroutine manager (the effects' and windows' timers) driven through the engine stand-in's frame loop.
[Collection("Engine")]
public class EngineTests
{
    public EngineTests()
    {
        EngineLoop.Reset();
        Application.DataRoot = Path.Combine(Path.GetTempPath(), "matchgame-tests", "engine");
    }

    [Fact]
    public void CoroutineManagerDelayFiresOnceOnScaledTime()
    {
        int fired = 0;
        Time.timeScale = 0.5f;
        CoroutineManager.Instance.SetDelay(1f, () => fired++);
        EngineLoop.RunFrames(110, 1f / 60f);   // 1.83 s real = 0.92 s scaled
        Assert.Equal(0, fired);
        EngineLoop.RunFrames(20, 1f / 60f);
        Assert.Equal(1, fired);
        EngineLoop.RunFrames(200, 1f / 60f);
        Assert.Equal(1, fired);
        Assert.Empty(CoroutineManager.Instance._coroutineMap);
    }

    [Fact]
    public void CoroutineManagerProgressionReportsEndOnceAndANewLinkReplacesTheOld()
    {
        var seen = new List<float>();
        int firstDone = 0, secondDone = 0;
        CoroutineManager.Instance.SetProgression("bar", 0f, 1f, 1f, v => { }, () => firstDone++);
        CoroutineManager.Instance.SetProgression("bar", 0f, 1f, 0.5f, seen.Add, () => secondDone++);
        EngineLoop.RunFrames(60, 1f / 60f);
        Assert.Equal(0, firstDone);
        Assert.Equal(1, secondDone);
        Assert.Equal(1f, seen[seen.Count - 1]);
        Assert.Single(seen, v => v >= 1f);
        for (int i = 1; i < seen.Count; i++) Assert.True(seen[i] >= seen[i - 1]);
    }

    // An effect's rotate action turns an item by its curve: from the angle it had, or from 0 when the settings reset it.
    [Fact]
    public void CurveRotateTurnsFromTheItemsAngleUnlessTheSettingsResetIt()
    {
        var item = (RectTransform)new GameObject("item", typeof(RectTransform)).transform;
        item.localEulerAngles = new Vector3(0f, 0f, 30f);
        var settings = new CurveRotateEffectActionSettings { Items = new[] { item }, m_rotateCurve = AnimationCurve.Linear(0f, 0f, 1f, 0.25f), m_Duration = 0.5f };
        new CurveRotateEffectAction().Play(settings);
        EngineLoop.RunFrames(40, 1f / 60f);
        Assert.Equal(120f, item.localEulerAngles.z, 2);

        settings.m_resetRotation = true;
        new CurveRotateEffectAction().Play(settings);
        EngineLoop.RunFrames(40, 1f / 60f);
        Assert.Equal(90f, item.localEulerAngles.z, 2);
    }

    // A pooled effect (ice, box, sand) fires its action and goes back to the pool at the same times on every use.
    [Fact]
    public void PooledEffectViewKeepsItsTimesOnEveryUse()
    {
        var prefab = new GameObject("effect");
        prefab.SetActive(false);
        var view = prefab.AddComponent<EffectView>();
        typeof(EffectView).GetField("m_secondsToDestroying", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(view, 1f);
        typeof(EffectView).GetField("m_secondsToAction", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(view, 0.5f);
        PrefabPoolManager.Instance.CreatePool(prefab, 1);   // one instance, used again each time
        for (int use = 0; use < 3; use++)
        {
            int fired = 0;
            GameObject effect = PrefabPoolManager.Instance.GetFree(prefab);
            effect.GetComponent<EffectView>().OnEffectComplete = () => fired++;
            effect.SetActive(true);
            EngineLoop.RunFrames(27, 1f / 60f);
            Assert.Equal(0, fired);
            EngineLoop.RunFrames(6, 1f / 60f);
            Assert.Equal(1, fired);
            Assert.True(effect.activeSelf);
            EngineLoop.RunFrames(33, 1f / 60f);
            Assert.False(effect.activeSelf);
        }
    }
}
