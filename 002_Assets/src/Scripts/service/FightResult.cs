/// <summary>
/// Holds an HP value and three flags, Miss, Critical and Imu, for one fight outcome.
/// </summary>
internal struct FightResult
{
	public int Hp;
	public bool Miss;
    public bool Critical;
    public bool Imu;

	public FightResult(int hp, bool miss, bool critical, bool imu)
	{
		Hp = hp;
		Miss = miss;
		Critical = critical;
		Imu = imu;
	}
}
