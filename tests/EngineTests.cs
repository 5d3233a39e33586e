using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The first commit's own scripts driven through the engine stand-in's frame loop.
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

    [Fact]
    public void DestroyEffectRestartsItsTimerWhenReenabledAndDestroysItsObject()
    {
        var go = new GameObject("effect");
        go.AddComponent<DestroyEffect>();
        EngineLoop.RunFrames(90, 1f / 60f);    // 1.5 s of 2
        go.SetActive(false);                   // stops the coroutine
        go.SetActive(true);                    // OnEnable starts a new 2 s wait
        EngineLoop.RunFrames(90, 1f / 60f);
        Assert.True(go != null);
        EngineLoop.RunFrames(40, 1f / 60f);
        Assert.True(go == null);
        Assert.False(go);
    }

    [Fact]
    public void RotationCompTurnsItsObjectAboutTheAxisInWorldSpaceOfItsParent()
    {
        var parent = new GameObject("parent");
        parent.transform.position = new Vector3(10f, 0f, 0f);
        parent.transform.localScale = new Vector3(2f, 2f, 2f);
        var child = new GameObject("child");
        child.transform.SetParent(parent.transform, false);
        child.transform.localPosition = new Vector3(1f, 0f, 0f);
        Assert.Equal(new Vector3(12f, 0f, 0f), child.transform.position);

        var rotator = parent.AddComponent<RotationComp>();
        rotator.Power = 90f;
        EngineLoop.RunFrames(60, 1f / 60f);    // a quarter turn about z
        Vector3 p = child.transform.position;
        Assert.InRange(p.x, 9.99f, 10.01f);
        Assert.InRange(p.y, 1.99f, 2.01f);
    }
}

