using System.Collections;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class PluginsTests
{
    // The game's own JSON codec: config files save with JSON.JsonEncode and load with JSON.JsonDecode, reading numbers through ToString and
    // nested tables through the game's HashtableExtensions.Get (as Coins.Item.ToHashtable/SetHashtable do).
    class Reward { public int coin_icon = 25; public int dust_icon; }

    [Fact]
    public void JsonRoundTripsAConfigTheWayTheGameReadsIt()
    {
        var item = new Hashtable { ["index"] = 3, ["okp"] = 199, ["cost"] = "0,99 \"$\"\n", ["isfbl"] = false, ["rewards"] = new Reward(),
            ["pic_icon"] = new Hashtable { ["name"] = "icon_01" }, ["list"] = new[] { 1, 2 } };
        string json = JSON.JsonEncode(new Hashtable(1) { { "data", new ArrayList { item } } });

        Hashtable back = (Hashtable)JSON.JsonDecode(json).Get<ArrayList>("data")[0];
        Assert.Equal(3, int.Parse(back["index"].ToString()));
        Assert.IsType<float>(back["okp"]);
        Assert.Equal("0,99 \"$\"\n", back["cost"]);
        Assert.False(bool.Parse(back["isfbl"].ToString()));
        Assert.Equal(25, int.Parse(back.Get<Hashtable>("rewards")["coin_icon"].ToString()));
        Assert.Equal("icon_01", back.Get<Hashtable>("pic_icon")["name"]);
        Assert.Equal(2, back.Get<ArrayList>("list").Count);
        // Callers treat null as "server returned nothing": bad text and non-object text decode to null.
        Assert.Null(JSON.JsonDecode("{\"a\":"));
        Assert.Null(JSON.JsonDecode("[1,2]"));
    }
}
