/// <summary>
/// 任务界面显示的任务种类（DragQuestPanel 的打开参数）。
/// </summary>
public enum _QuestType
{
    Main,       // 主线任务
    Everyday,   // 日常任务
}
