/*
 * Holds one buff on a role: its reference data, its level, and an id from a static counter that
 * starts at 100 and grows with each new buff. Attach must set Owner before OwnerID, Deattach or
 * DoBuffEffect are used, since all three read it.
 */
using proto;

public class Buff
{
    private static int mGUID = 100;

    public ClientRole Owner;
    private BuffReference Reference_;
    public Buff(BuffReference buffRef, int level)
    {
        this.Reference_ = buffRef;
        this.Level = level;

        ID = NewGUID();
    }

    public BuffReference Reference
    {
        get { return Reference_; }
    }
    public int ID
    {
        get; set;
    }
    public int OwnerID
    {
        get { return Owner.inFightId; }
    }
    public int Level
    {
        get; set;
    }

    // 获得buff持续时间，单位为ms
    public int DurationMsTime
    {
        get
        {
            // Growth scales with level and is truncated: time 1000, growth 150.5 and level 2 give
            // 1301.
            return Reference_.time + (int)(Reference_.time_grow * Level);
        }
    }
    public int Effect1
    {
        get
        {
            return Reference_.effect1 + (int)(Reference_.effect1_grow * Level);
        }
    }
    public int Effect2
    {
        get
        {
            return Reference_.effect2 + (int)(Reference_.effect2_grow * Level);
        }
    }

    public void Attach(ClientRole Owner)
    {
        this.Owner = Owner;
    }

    public int Deattach()
    {
        var value = BuffEffect.Instance.CalcBuffEffect(Owner, this, false);

        return value;
    }

    public int DoBuffEffect()
    {
        int hurt = BuffEffect.Instance.CalcBuffEffect(Owner, this, true);

        return hurt;
    }

    private int NewGUID()
    {
        return mGUID++;
    }
}
