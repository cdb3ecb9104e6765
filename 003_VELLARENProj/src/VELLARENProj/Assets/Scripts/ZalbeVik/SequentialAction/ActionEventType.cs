namespace ZalbeVik.SequentialAction
{
	public enum ActionEventType
	{
	}
}
