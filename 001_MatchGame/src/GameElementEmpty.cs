using MatchGame;

public class GameElementEmpty : GameElementBase {
    public override ElementType GetElementType()
    {
        return ElementType.Empty;
    }
}
