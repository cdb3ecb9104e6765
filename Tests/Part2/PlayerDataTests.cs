using Xunit;

// The data models the jobs rest on, as the login snapshot and the reference data of the running city fill them.
[Collection("city")]
public class PlayerDataTests
{
    [Fact]
    public void LoginSnapshotFillsThePlayerHeroesAndBag()
    {
        Assert.Equal(10001, PlayerInfo.Instance.Sn);
        Assert.Equal(3, PlayerSys.GetRoleCount());
        ClientRole knight = PlayerSys.GetRole(0);
        Assert.Equal(101, knight.Id);
        Assert.Equal(1, knight.BattleIndex);
        Assert.Equal("剑士", knight.Name);
        Assert.Equal(2001, PackageSys.GetItem(0).Id);
    }

    [Fact]
    public void HeroStatsGrowWithLevelAndGrade()
    {
        ClientRole role = new ClientRole();
        role.ReadFromReference(GlobalConfig.GetRoleReference(101));
        Assert.Equal(1200, role.MaxHp);
        Assert.Equal(1200, role.Hp);

        role.Level = 11;
        Assert.Equal(2400, role.MaxHp);
        Assert.Equal(300, role.Attack);

        role.Grade = 1;
        Assert.Equal(2640, role.MaxHp);
    }

    [Fact]
    public void GradeUnlocksSkillsInOrder()
    {
        ClientRole role = new ClientRole();
        role.ReadFromReference(GlobalConfig.GetRoleReference(101));
        Assert.False(role.Skills[1].Lock);
        Assert.True(role.Skills[2].Lock);

        role.Grade = 2;
        Assert.False(role.Skills[3].Lock);
        Assert.True(role.Skills[4].Lock);
    }
}
