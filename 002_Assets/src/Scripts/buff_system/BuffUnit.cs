/*
 * Schedules a buff as a fight unit. With no interval it fires once, after the full duration. With
 * an interval it fires every interval, DurationMsTime / intervaltime times, and the last firing
 * detaches the buff instead of applying its effect.
 */
using proto;

public class BuffUnit : FightUnit
{
	public Buff mBuff;
	private int mTimes = 0;
	private int mTotalExeTimes = 0;

	public BuffUnit(Buff buff)
	{
		ID = buff.ID;
		mBuff = buff;
		UnitType = FightUnitType.BUFF;
		mTimes = 0;
		BuffReference = buff.Reference;
		if (mBuff.Reference.intervaltime <= 0)
		{
			ActionTime = buff.DurationMsTime;
			RemainTime = buff.DurationMsTime;
			mTotalExeTimes = 1;
		}
		else
		{
			ActionTime = BuffReference.intervaltime;
			RemainTime = BuffReference.intervaltime;
			// Integer division: 5000 ms with a 2000 ms interval gives 2 firings, and a duration
			// shorter than the interval gives 0.
			mTotalExeTimes = buff.DurationMsTime / BuffReference.intervaltime;
		}
	}

	public int OwnerID
	{
		get { return mBuff.OwnerID; }
	}

	public BuffReference BuffReference { get; private set; }

	public int ExecuteBuff()
        {
		mTimes++;
		// With 2 firings, the first call applies the effect and the second detaches. With 0
		// firings, the very first call detaches.
		if (mTimes >= mTotalExeTimes)
		{
			return mBuff.Deattach();
		}
		else
		{
			return mBuff.DoBuffEffect();
		}
	}

	public bool IsDisable()
	{
		if (mTimes >= mTotalExeTimes)
		{
			return true;
		}
		return false;
	}
}
