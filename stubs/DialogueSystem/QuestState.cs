// Stand-in for the Dialogue System's QuestState: the states a quest of the quest log can be in.
namespace PixelCrushers.DialogueSystem
{
    public enum QuestState
    {
        Unassigned,
        Active,
        Success
    }
}
