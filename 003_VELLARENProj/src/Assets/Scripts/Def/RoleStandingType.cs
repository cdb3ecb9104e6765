namespace ZalbeVik
{
	/// <summary>
	/// 角色站立方式，与旧版 RoleConfig.StandType 的取值一致
	/// </summary>
	public enum RoleStandingType
	{
		UpRight = 1,
		SemiUpRight = 2,
		Creep = 3,
	}
}
