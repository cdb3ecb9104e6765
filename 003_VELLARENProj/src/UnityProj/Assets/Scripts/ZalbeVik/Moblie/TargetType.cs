namespace ZalbeVik.Moblie
{
	/// <summary>
	/// 法术目标类型：单体、一排、一列、范围、全体
	/// </summary>
	public enum TargetType
	{
		SINGLE_DEFAULT,
		ROW_DEFAULT,
		COLUMN_DEFAULT,
		AREA_DEFAULT,
		AREA_TO_ALL,
	}
}
