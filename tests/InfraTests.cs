/*
 * Round-trips the game's infrastructure through xUnit tests: preference stores saved to and
 * reloaded from disk, state carried through BinMsg, LZF and Base64, timed tweens driven frame by
 * frame, nested touch locks, the JSON codec, and localization coverage. Tests point
 * Application.DataRoot at a new temp folder and reset EngineLoop first, so no store or tween
 * carries over from an earlier test. Time.timeScale and the TouchLocker hook are static, so they
 * are set back at the end. The "Engine" collection keeps these tests from running in parallel with
 * each other.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Game;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class InfraTests
{
    /// <summary>
    /// The "N" format gives 32 hex digits with no hyphens, so every call gets a folder that no
    /// earlier run has written to. The folder is not deleted afterwards.
    /// </summary>
    static string FreshDataRoot()
    {
        string dir = Path.Combine(Path.GetTempPath(), "infra-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Application.DataRoot = dir;
        return dir;
    }

    /// <summary>
    /// Mixes int, string, double, bool, DateTime, a nested table, a list with a float and a null,
    /// and a table keyed by an int rather than a string, so a round trip must keep each of these
    /// types.
    /// </summary>
    static Hashtable SampleState()
    {
        Hashtable times = new Hashtable { { "prize-7".GetHashCode(), 18000.5 } };
        return new Hashtable
        {
            { "level", 12 }, { "name", "Creator" }, { "lastsavetime", 1516183760.25 }, { "music", true },
            { "map", new Hashtable { { "objects", new ArrayList { "house", 3, 2.5f, null } } } },
            { "times", times }, { "when", new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc) },
        };
    }

    /// <summary>
    /// Hashtables must match exactly in type and count and have every key. Lists match any IList,
    /// so an array can stand for an ArrayList. Leaves must be equal and of the same runtime type,
    /// so 12 read back as a long or 2.5f read back as a double fails.
    /// </summary>
    static void AssertDeepEqual(object expected, object actual)
    {
        if (expected is Hashtable et)
        {
            Hashtable at = Assert.IsType<Hashtable>(actual);
            Assert.Equal(et.Count, at.Count);
            foreach (DictionaryEntry e in et)
            {
                Assert.True(at.ContainsKey(e.Key), "missing key " + e.Key);
                AssertDeepEqual(e.Value, at[e.Key]);
            }
        }
        else if (expected is IList el)
        {
            IList al = Assert.IsAssignableFrom<IList>(actual);
            Assert.Equal(el.Count, al.Count);
            for (int i = 0; i < el.Count; i++) AssertDeepEqual(el[i], al[i]);
        }
        else
        {
            Assert.Equal(expected, actual);
            if (expected != null) Assert.Equal(expected.GetType(), actual.GetType());
        }
    }

    /// <summary>
    /// The spot checks repeat key values directly, so a failure names the value that broke.
    /// </summary>
    static void AssertSameState(Hashtable expected, Hashtable actual)
    {
        AssertDeepEqual(expected, actual);
        Assert.Equal(12, actual["level"]);
        Assert.Equal(18000.5, ((Hashtable)actual["times"])["prize-7".GetHashCode()]);
        // GetRange takes only the first four objects, so the fifty tables appended in the BinMsg
        // test don't affect this check.
        AssertDeepEqual(new ArrayList { "house", 3, 2.5f, null }, ((ArrayList)((Hashtable)actual["map"])["objects"]).GetRange(0, 4));
    }

    [Fact]
    public void PrefsStoreIsReadBackFromDiskAfterRestart()
    {
        FreshDataRoot();
        Prefs.Data state = Prefs.Load("gamestate");
        // The data root is new, so no game state exists until the first save.
        Assert.False(Prefs.CheckGameState());
        state.SetData(SampleState());
        state.Set("friends", new[] { new Hashtable { { "id", "a" } } });
        state.Save();
        // Save clears the dirty flag.
        Assert.False(state.dirty);

        Prefs.Data notes = Prefs.Load("notifications", true);
        notes.Set("daily-time", new DateTime(2030, 5, 6));
        notes.Save(false);

        // A store of a visited player has no file: saving it writes nothing.
        Prefs.Data visited = new Prefs.Data(null, false);
        visited.Set("level", 99);
        visited.Save(false);

        // "Restart": nothing is kept in memory, both stores come from their files.
        Prefs.Data reloaded = Prefs.Load("gamestate");
        // Only the file written by the first Save can make this true, since "reloaded" comes from
        // disk.
        Assert.True(Prefs.CheckGameState());
        Hashtable expected = SampleState();
        // The stored Hashtable array comes back from disk as an ArrayList.
        expected["friends"] = new ArrayList { new Hashtable { { "id", "a" } } };
        AssertSameState(expected, reloaded.GetData());
        Assert.Equal(12, reloaded.Get<int>("level"));
        // Get converts the stored int, so asking for a double yields 12.0.
        Assert.Equal(12.0, reloaded.Get<double>("level"));
        Assert.Equal("a", reloaded.Get<Hashtable[]>("friends")[0]["id"]);
        Assert.Equal(7, reloaded.Get("missing", 7));
        Assert.Equal(new DateTime(2030, 5, 6), Prefs.Load("notifications", true).Get<DateTime>("daily-time"));

        // After Remove, the check fails again and loading gives an empty table, not the old data.
        Prefs.Remove("gamestate", false);
        Assert.False(Prefs.CheckGameState());
        Assert.Empty(Prefs.Load("gamestate").GetData());
    }

    [Fact]
    public void SavedStateSurvivesBinMsgAndLzfAsTheServerSaveCarriesIt()
    {
        Hashtable state = SampleState();
        // Fifty near-identical tables make the encoding repetitive enough to shrink below half its
        // size.
        for (int i = 0; i < 50; i++)
            ((ArrayList)((Hashtable)state["map"])["objects"]).Add(new Hashtable { { "id", "tree" }, { "x", i }, { "y", 4 } });

        byte[] raw = BinMsg.Encode(state);
        byte[] packed = Lzf.LZF.Compress(raw);
        Assert.True(packed.Length < raw.Length / 2);
        // Base64 carries the compressed bytes as text, as in a posted save.
        string posted = Convert.ToBase64String(packed);
        Hashtable back = BinMsg.Decode(Lzf.LZF.Decompress(Convert.FromBase64String(posted))) as Hashtable;
        AssertSameState(state, back);

        // The standard LZF stream: one literal, a back reference of 7 at distance 1, two literals.
        byte[] ten = new byte[10];
        for (int i = 0; i < ten.Length; i++) ten[i] = (byte)'a';
        // The literal, the reference of 7 and the two literals add up to the ten input bytes.
        Assert.Equal(new byte[] { 0, 97, 0xA0, 0, 1, 97, 97 }, Lzf.LZF.Compress(ten));
        Assert.Equal(ten, Lzf.LZF.Decompress(new byte[] { 0, 97, 0xA0, 0, 1, 97, 97 }));
        var random = new System.Random(5);
        // The sizes cover empty and one- to three-byte inputs, and also sizes beyond 65536.
        foreach (int size in new[] { 0, 1, 2, 3, 33, 300, 9000, 70000 })
        {
            byte[] data = new byte[size];
            // About one byte in four is random, and the rest copy a byte up to 300 back, clamped
            // at index 0. This gives matches at many distances, and the fixed seed 5 makes each
            // run the same.
            for (int i = 0; i < size; i++) data[i] = (byte)(random.Next(4) == 0 ? random.Next(256) : data[Math.Max(0, i - 1 - random.Next(300))]);
            Assert.Equal(data, Lzf.LZF.Decompress(Lzf.LZF.Compress(data)));
        }
        // A reference before the start of the data is rejected, not read out of bounds.
        Assert.Throws<FormatException>(() => Lzf.LZF.Decompress(new byte[] { 0xA0, 5 }));
        // BinMsg.Decode must also raise FormatException on malformed input.
        Assert.Throws<FormatException>(() => BinMsg.Decode(new byte[] { 8, 255, 255, 255, 127 }));
    }

    [Fact]
    public void DelayFiresOnceAtItsTimeAndRealTimeIgnoresTimeScale()
    {
        EngineLoop.Reset();
        FreshDataRoot();
        int fired = 0;
        // The delay is 1s and each frame is 0.25s. After 3 frames 0.75s has passed and nothing
        // fires. The 4th frame reaches 1.0s and fires once, and later frames never fire it again.
        Tween.Delay(1f, () => fired++).Start();
        EngineLoop.RunFrames(3, 0.25f);
        Assert.Equal(0, fired);
        EngineLoop.RunFrames(1, 0.25f);
        Assert.Equal(1, fired);
        EngineLoop.RunFrames(8, 0.25f);
        Assert.Equal(1, fired);

        // With timeScale at 0 only the RealTime delay advances: two 0.25s frames reach its 0.5s.
        // The scaled delay never moves.
        Time.timeScale = 0f;
        int real = 0, scaled = 0;
        Tween.Delay(0.5f, () => real++).RealTime.Start();
        Tween.Delay(0.5f, () => scaled++).Start();
        EngineLoop.RunFrames(2, 0.25f);
        Assert.Equal(1, real);
        Assert.Equal(0, scaled);
        Assert.True(Tween.IsRunning("none") == false);
        Time.timeScale = 1f;
    }

    [Fact]
    public void MoveRunsToItsEndAndStopByTargetCallsOnlyOnFinal()
    {
        EngineLoop.Reset();
        FreshDataRoot();
        GameObject arrow = new GameObject("arrow");
        bool completed = false, final = false;
        // ToY changes only y, starting from the From point.
        Tween.Move(arrow, 1f, 0f).From(0f, 0f).ToY(2f).OnComplete(() => completed = true).Tags("arrow-move").Start();
        EngineLoop.RunFrames(2, 0.25f);
        // After 2 frames, 0.5s of the 1s move has passed, and y is 1, half of 2, checked to 3
        // decimals.
        Assert.Equal(1f, arrow.transform.localPosition.y, 3);
        Assert.True(Tween.IsRunning("arrow-move"));
        EngineLoop.RunFrames(2, 0.25f);
        // After 4 frames the move has ended at y 2, OnComplete has run, and the tag is no longer
        // running.
        Assert.Equal(2f, arrow.transform.localPosition.y, 3);
        Assert.True(completed);
        Assert.False(Tween.IsRunning("arrow-move"));

        completed = false;
        Tween.Base pulse = Tween.Scale(arrow, 1f, 0f).To(2f, 2f).OnComplete(() => completed = true).OnFinal(() => final = true).PingPong.Start();
        EngineLoop.RunFrames(3, 0.25f);
        Assert.True(pulse.runningTime > 0f);
        // Stopping by target runs OnFinal but not OnComplete, and resets runningTime to 0.
        Tween.Stop(arrow);
        Assert.True(final);
        Assert.False(completed);
        Assert.Equal(0f, pulse.runningTime);
    }

    [Fact]
    public void TouchLockerNestsLocksAndReleasesThem()
    {
        int released = 0;
        TouchLocker.releaseTouches = () => released++;
        // Unlock(true) clears any lock count left over before the test starts.
        TouchLocker.Unlock(true);
        TouchLocker.Lock(0.43f);
        // Two nested locks call releaseTouches once, and the second lock's -1 leaves the fade at
        // 0.43.
        TouchLocker.Lock(-1f);
        Assert.Equal(1, released);
        Assert.Equal(0.43f, TouchLocker.Fade);
        // The 3D lock can be lifted while the general lock still holds.
        TouchLocker.Unlock3DTouches();
        Assert.False(TouchLocker.Touches3DLocked);
        // Two locks need two Unlock calls. After the first, the state is still locked.
        TouchLocker.Unlock();
        Assert.True(TouchLocker.Locked());
        TouchLocker.Unlock();
        Assert.False(TouchLocker.Locked());
        // An Unlock at zero doesn't push the count negative: one Lock afterwards locks again and
        // sets the 3D lock too.
        TouchLocker.Unlock();
        TouchLocker.Lock();
        Assert.True(TouchLocker.Locked());
        Assert.True(TouchLocker.Touches3DLocked);
        TouchLocker.Lock();
        // Unlock(true) drops all levels at once.
        TouchLocker.Unlock(true);
        Assert.False(TouchLocker.Locked());
        TouchLocker.releaseTouches = null;
    }

    // The game's own JSON codec: config files save with JSON.JsonEncode and load with JSON.JsonDecode, reading numbers through ToString and
    // nested tables through the game's HashtableExtensions.Get (as Coins.Item.ToHashtable/SetHashtable do).
    class Reward { public int coin_icon = 25; public int dust_icon; }

    [Fact]
    public void JsonRoundTripsAConfigTheWayTheGameReadsIt()
    {
        // The cost text holds a comma, quotes and a newline to test escaping. Reward is a plain
        // object, and "list" is an int array.
        var item = new Hashtable { ["index"] = 3, ["okp"] = 199, ["cost"] = "0,99 \"$\"\n", ["isfbl"] = false, ["rewards"] = new Reward(),
            ["pic_icon"] = new Hashtable { ["name"] = "icon_01" }, ["list"] = new[] { 1, 2 } };
        string json = JSON.JsonEncode(new Hashtable(1) { { "data", new ArrayList { item } } });

        Hashtable back = (Hashtable)JSON.JsonDecode(json).Get<ArrayList>("data")[0];
        Assert.Equal(3, int.Parse(back["index"].ToString()));
        // Numbers come back as float, which is why the reads go through ToString and int.Parse.
        Assert.IsType<float>(back["okp"]);
        Assert.Equal("0,99 \"$\"\n", back["cost"]);
        Assert.False(bool.Parse(back["isfbl"].ToString()));
        // Reward comes back as a table of its public fields, and coin_icon keeps its initializer
        // value of 25.
        Assert.Equal(25, int.Parse(back.Get<Hashtable>("rewards")["coin_icon"].ToString()));
        Assert.Equal("icon_01", back.Get<Hashtable>("pic_icon")["name"]);
        // The int array comes back as an ArrayList.
        Assert.Equal(2, back.Get<ArrayList>("list").Count);
        // Callers treat null as "server returned nothing": bad text and non-object text decode to null.
        Assert.Null(JSON.JsonDecode("{\"a\":"));
        Assert.Null(JSON.JsonDecode("[1,2]"));
    }

    /// <summary>
    /// CallerFilePath supplies this source file's path, and two parent steps lead from
    /// tests/InfraTests.cs to the repository root.
    /// </summary>
    static string RepoRoot([CallerFilePath] string here = "") { return Path.GetDirectoryName(Path.GetDirectoryName(here)); }

    // The language source has a text in each language for every term the code reads by a literal name (a call's first
    // text, or the one after a character), every quest's title and info of default_quests and every town object's name of
    // default-mapobjects.
    [Fact]
    public void LanguageSourceHoldsTheTermsTheCodeAndTheConfigsRead()
    {
        string root = RepoRoot(), resources = UnityEngine.Resources.RootPath;
        // Files under obj build folders are skipped. The regex takes a call's first text literal,
        // or the literal after one name argument such as a character.
        var terms = Directory.GetFiles(Path.Combine(root, "game"), "*.cs", SearchOption.AllDirectories).Where(f => !f.Contains(Path.DirectorySeparatorChar + "obj" + Path.DirectorySeparatorChar))
            .SelectMany(f => Regex.Matches(File.ReadAllText(f), @"\b(?:GetTermTranslation|TryGetTranslation|SetTerm|ShowAlertTranslate|AlertSubwindowLocalize|message\.Show|MessageBox\.Show|DialogMessage)\s*\((?:\s*[\w.]+\s*,)?\s*""([^""]+)""\s*[,)]"))
            .Select(m => m.Groups[1].Value).ToList();
        // This known term proves the regex still matches the code.
        Assert.Contains("alert_collection_assemble_is_not_complete", terms);
        foreach (string config in new[] { "default_quests.json", "default-puzzle_gameachivment.json" })
            terms.AddRange(Regex.Matches(File.ReadAllText(Path.Combine(resources, config)), @"""(?:titleId|infoId)"":""(\w+)""").Select(m => m.Groups[1].Value));
        // Each town object name maps to the term "obj_<name>_name".
        terms.AddRange(Regex.Matches(File.ReadAllText(Path.Combine(resources, "default-mapobjects.json")), @"""name"":""(\w+)""").Select(m => "obj_" + m.Groups[1].Value + "_name"));
        var languages = I2.Loc.LocalizationManager.GetAllLanguages();
        Assert.Equal(3, languages.Count);
        // Each missing pair is listed as "term language", so a failure shows exactly which
        // translations are empty.
        Assert.Empty(terms.SelectMany(t => languages.Where(l => string.IsNullOrEmpty(I2.Loc.LocalizationManager.GetTermTranslation(t, overrideLanguage: l))).Select(l => t + " " + l)));
    }
}
