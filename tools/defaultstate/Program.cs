// Writes the default town layouts that GameState.Map and MapArrangementActionsController decode with BinMsg.Decode:
// a table {"objects": [{"identifier", "x", "y"[, "level"]}...]} whose identifiers are entries of default-mapobjects.
using System;
using System.Collections;
using System.IO;
using InternalMessages;

static class Program
{
    /// <summary>
    /// Builds one layout entry with no "level" key, so every object written here carries only its
    /// identifier and cell.
    /// </summary>
    static Hashtable Obj(string id, int x, int y) { return new Hashtable { { "identifier", id }, { "x", x }, { "y", y } }; }

    static void Write(string dir, string name, params Hashtable[] objects)
    {
        // Each layout also gets an empty "prizes" list beside its objects, so nothing lies on the
        // map at the start.
        var state = new Hashtable { { "objects", new ArrayList(objects) }, { "prizes", new ArrayList() } };
        // The file is named after the layout with a ".bytes" extension and replaces any file of
        // that name; the directory must already exist, or File.WriteAllBytes throws.
        File.WriteAllBytes(Path.Combine(dir, name + ".bytes"), BinMsg.Encode(state));
    }

    static void Main(string[] args)
    {
        // The first argument, when given, is the output directory; otherwise it is game/Resources
        // relative to the working directory.
        string dir = args.Length > 0 ? args[0] : Path.Combine("game", "Resources");
        // The broken layout has the broken town hall and tavern, and a broken bush at (54, 46)
        // beside the whole one at (52, 46).
        Write(dir, "default-state_broken",
            Obj("b_townHall_broken", 40, 40), Obj("b_tavern_broken", 46, 40), Obj("b_playerHouse", 40, 46),
            Obj("d_tree", 50, 46), Obj("d_bush", 52, 46), Obj("d_bush_broken", 54, 46),
            Obj("b_garden", 46, 46), Obj("b_masterHouse_emerald", 40, 52));
        // The nice layout puts the heart pond on (52, 46), the bush's cell in the broken layout,
        // and has no broken bush.
        Write(dir, "default-state_nice",
            Obj("b_townHall", 40, 40), Obj("b_tavern", 46, 40), Obj("b_playerHouse", 40, 46),
            Obj("d_tree", 50, 46), Obj("d_heartPond", 52, 46),
            Obj("b_garden", 46, 46), Obj("b_masterHouse_emerald", 40, 52));
        System.Console.WriteLine("written to " + dir);
    }
}
