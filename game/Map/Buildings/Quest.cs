using Quests;

namespace Map.Buildings
{
    /// <summary>Quest stages as the buildings check them.</summary>
    public static class Quest
    {
        public static class States
        {
            // The quest being played; a later state means its goal is reached.
            public const QuestState Current = QuestState.Started;
        }
    }
}
