using System.Collections.Generic;
using System.Linq;
using Xunit;

// The rules of the local fight (FightService with FightUnitMgr, RoleUnit, Buff/BuffUnit/BuffEffect, LineUp targets,
// AISkillSelector) on small teams built from the reference data the running city loaded: heroes 剑士 (101, attack 150,
// def 80), 法师 (103, attack 220 with two stars, magic), 弓手 (102, speed 120); monsters 哥布林 (201, hp 700, def 40, mdef 30,
// 毒刃 with poison), 哥布林萨满 (202, heals the weakest ally), 哥布林首领 (203), 沼泽巨怪 (204); all at level 1.
[Collection("city")]
public class FightRulesTests
{
    // A level 1 role of the reference data at a battle position, with no critical strikes unless a test gives them.
    static ClientRole Role(int refId, int battleIndex)
    {
        ClientRole role = new ClientRole();
        role.ReadFromReference(GlobalConfig.GetRoleReference(refId));
        role.BattleIndex = battleIndex;
        role.BattleProperty.Critical = -role.Reference.critical;
        return role;
    }

    static Team TeamOf(params ClientRole[] roles)
    {
        Team team = new Team();
        foreach (ClientRole role in roles)
        {
            team.AddRole(role.BattleIndex, role);
        }
        return team;
    }

    // The fight's unit ids: the player's team on BattleSys' own prefix, the enemies on the next one.
    static int Mine(int battleIndex)
    {
        return BattleSys.MyTeamPrefix + battleIndex;
    }

    static int Theirs(int battleIndex)
    {
        return BattleSys.MyTeamPrefix + 10 + battleIndex;
    }

    // Begins the fight and plays its first round (the on-stage skills, then the actions up to the player's first
    // choice); the events of that round.
    static List<proto.FightEvent> Begin(Team mine, Team enemies)
    {
        FightService.Instance.BeginFight(mine, enemies, Mine(0), Theirs(0), 80);
        FightService.Instance.ToNextRound(-1, 0);
        return Next(-1, 0);
    }

    // The next round, with the player's choice for the hero in control.
    static List<proto.FightEvent> Next(int unitId, int skillId)
    {
        FightService.Instance.ToNextRound(unitId, skillId);
        return new List<proto.FightEvent>(BattleSys.GetFightEvents());
    }

    static List<proto.UseSkill> Skills(List<proto.FightEvent> events, int caster)
    {
        return events.Where(e => e.has_use_skill() && e.use_skill.caster == caster).Select(e => e.use_skill).ToList();
    }

    [Fact]
    public void APhysicalHitIsAttackLessDefenseAndFillsRage()
    {
        ClientRole knight = Role(101, 0);
        ClientRole goblin = Role(201, 0);
        proto.UseSkill hit = Skills(Begin(TeamOf(knight), TeamOf(goblin)), Mine(0))[0];

        Assert.Equal(1001, hit.skill_id);
        Assert.Equal(150, hit.caster_rage);                 // +150 for attacking
        proto.SkillEffect effect = hit.effect(0);
        Assert.Equal(Theirs(0), effect.target);
        Assert.Equal(-(knight.Attack - goblin.Defense), effect.val);
        Assert.Equal(-110, effect.val);                     // 150 - 40
        Assert.Equal(700 - 110, effect.hp);
        Assert.Equal(50, effect.target_rage);              // +50 for being hit
        Assert.False(effect.miss || effect.critical || effect.imu);
    }

    [Fact]
    public void MagicHitsMagicDefenseAndAHitNeverFallsBelowATwentiethOfAttack()
    {
        ClientRole mage = Role(103, 0);
        ClientRole shaman = Role(202, 0);
        shaman.BattleProperty.Dodge = 0;
        List<proto.FightEvent> events = Begin(TeamOf(mage), TeamOf(shaman));

        // 法师 (magic; attack 220 with its second star) on the shaman's magic defense 60
        Assert.Equal(-(mage.Attack - shaman.MDefense), Skills(events, Mine(0))[0].effect(0).val);
        Assert.Equal(-(220 - 60), Skills(events, Mine(0))[0].effect(0).val);
        // the shaman's magic (attack 90) on the mage's magic defense 90: 0, raised to 5% of the attack
        Assert.Equal(-(int)(90 * 0.05f), Skills(events, Theirs(0))[0].effect(0).val);
    }

    [Fact]
    public void ACriticalHitDoesHalfAgainAndAMissDoesNothing()
    {
        ClientRole knight = Role(101, 0);
        knight.BattleProperty.Critical = 10000;             // certain critical strike
        ClientRole goblin = Role(201, 0);
        proto.SkillEffect critical = Skills(Begin(TeamOf(knight), TeamOf(goblin)), Mine(0))[0].effect(0);
        Assert.True(critical.critical);
        Assert.Equal(-110 * 3 / 2, critical.val);

        knight = Role(101, 0);
        goblin = Role(201, 0);
        goblin.BattleProperty.Dodge = knight.HitRate;       // hit rate less dodge: 0
        proto.SkillEffect miss = Skills(Begin(TeamOf(knight), TeamOf(goblin)), Mine(0))[0].effect(0);
        Assert.True(miss.miss);
        Assert.Equal(0, miss.val);
        Assert.Equal(700, miss.hp);
        Assert.Equal(0, miss.target_rage);
    }

    [Fact]
    public void PhysicalImmunityStopsTheSwordButNotTheSpell()
    {
        ClientRole knight = Role(101, 0);
        ClientRole mage = Role(103, 1);
        ClientRole goblin = Role(201, 0);
        Buff stoneSkin = new Buff(GlobalConfig.GetBuffReference(9003), 1);   // 石肤: physical immunity
        stoneSkin.Attach(goblin);
        stoneSkin.DoBuffEffect();
        List<proto.FightEvent> events = Begin(TeamOf(knight, mage), TeamOf(goblin));

        proto.SkillEffect sword = Skills(events, Mine(0))[0].effect(0);
        Assert.True(sword.imu);
        Assert.Equal(0, sword.val);
        proto.SkillEffect spell = Skills(events, Mine(1))[0].effect(0);
        Assert.False(spell.imu);
        Assert.Equal(-(mage.Attack - goblin.MDefense), spell.val);

        stoneSkin.Deattach();
        Assert.False(goblin.CheckStatus((int)BattleStatus.Stand));
    }

    [Fact]
    public void AShieldKeepsItsShareOfTheHitOff()
    {
        ClientRole knight = Role(101, 0);
        ClientRole goblin = Role(201, 0);
        proto.BuffReference half = new proto.BuffReference();
        half.bufftype = (int)BUFF_TYPE.BT_ADD_SHIELD;       // 护盾: the hit taken at effect1 / 10000
        half.effect1 = 5000;
        Buff shield = new Buff(half, 1);
        shield.Attach(goblin);
        shield.DoBuffEffect();
        proto.SkillEffect hit = Skills(Begin(TeamOf(knight), TeamOf(goblin)), Mine(0))[0].effect(0);
        Assert.Equal(-110 / 2, hit.val);
        Assert.Equal(700 - 110 / 2, hit.hp);
    }

    [Fact]
    public void APoisonTicksOnItsIntervalThenExpires()
    {
        ClientRole knight = Role(101, 0);
        ClientRole goblin = Role(201, 0);
        goblin.Rage = 300;                                  // full: the goblin opens with 毒刃
        goblin.BattleProperty.HurtAdjust = -9000;           // and takes a tenth of the damage: it outlasts the poison,
        goblin.BattleProperty.AttackAddRage = -150;         // and its rage refills from hits only: no second poison yet
        List<proto.FightEvent> events = Begin(TeamOf(knight), TeamOf(goblin));
        for (int round = 0; round < 20 && !events.Any(e => e.has_buff_timers() && e.buff_timers.timetype == proto.BuffOnTimer.TimerType.buff_remove); round++)
        {
            events.AddRange(Next(BattleSys.NextControlUnitId, -1));
        }

        proto.UseSkill blade = Skills(events, Theirs(0))[0];
        Assert.Equal(2101, blade.skill_id);
        proto.BuffEffect poison = blade.buffeffect(0);
        Assert.Equal(9002, poison.refid);
        Assert.Equal(Mine(0), poison.ownerid);

        List<proto.BuffOnTimer> ticks = events.Where(e => e.has_buff_timers() && e.unitid == poison.unitid).Select(e => e.buff_timers).ToList();
        Assert.Equal(3, ticks.Count);                       // 3000 ms every 1000 ms: two ticks, then the end
        Assert.Equal(proto.BuffOnTimer.TimerType.buff_update, ticks[0].timetype);
        Assert.Equal(-60, ticks[0].value);
        Assert.Equal(-60, ticks[1].value);
        Assert.Equal(proto.BuffOnTimer.TimerType.buff_remove, ticks[2].timetype);
        int[] tickTimes = events.Where(e => e.has_buff_timers() && e.unitid == poison.unitid).Select(e => e.tick).ToArray();
        Assert.Equal(1000, tickTimes[1] - tickTimes[0]);
        Assert.Null(BuffProcessor.Instance.GetRoleBuffByID(knight, 9002));
    }

    [Fact]
    public void TheFastestActsFirstAndTiesGoToTheLowerId()
    {
        ClientRole knight = Role(101, 0);                   // speed 100: every 1000 ms
        ClientRole archer = Role(102, 1);                   // speed 120: every 833 ms
        ClientRole goblin = Role(201, 0);                   // speed 100
        ClientRole shaman = Role(202, 1);                   // speed 90: every 1111 ms
        List<proto.FightEvent> events = Begin(TeamOf(knight, archer), TeamOf(goblin, shaman));

        List<proto.FightEvent> actions = events.Where(e => e.has_use_skill()).Take(4).ToList();
        Assert.Equal(new[] { Mine(1), Mine(0), Theirs(0), Theirs(1) }, actions.Select(e => e.use_skill.caster).ToArray());
        Assert.Equal(new[] { 833, 1000, 1000, 1111 }, actions.Select(e => e.tick).ToArray());
    }

    // An enemy line-up of five, caster in the second column:  0 1 / 2 3 / 4, hp 100%, 50%, 20%, 80%, 10%.
    static Team Enemies()
    {
        Team team = TeamOf(Role(201, 0), Role(201, 1), Role(202, 2), Role(203, 3), Role(204, 4));
        team.Roles[1].Hp = 350;
        team.Roles[2].Hp = 100;
        team.Roles[3].Hp = 2000;
        team.Roles[4].Hp = 400;
        return team;
    }

    [Theory]
    [InlineData(0, new[] { 1 })]                // front single, the caster's mirror first
    [InlineData(1, new[] { 4 })]                // back single
    [InlineData(2, new[] { 0, 1 })]             // the front target's row
    [InlineData(3, new[] { 1, 3 })]             // the front target's column
    [InlineData(4, new[] { 0, 1, 2, 3 })]       // two rows
    [InlineData(8, new[] { 0, 1, 2, 3, 4 })]    // all
    [InlineData(9, new[] { 1 })]                // the caster itself
    [InlineData(10, new[] { 2, 3 })]            // middle row first
    [InlineData(11, new[] { 2, 3, 4 })]         // back rows first
    [InlineData(12, new[] { 4 })]               // lowest hp %
    [InlineData(13, new[] { 4, 2 })]            // two lowest hp %
    [InlineData(14, new[] { 4 })]               // highest max hp (沼泽巨怪)
    [InlineData(15, new[] { 0 })]               // fastest (shortest action time, first found)
    [InlineData(16, new[] { 2 })]               // lowest defense (萨满)
    [InlineData(17, new[] { 0 })]               // lowest magic defense
    [InlineData(18, new[] { 4, 2, 1 })]         // three lowest hp %
    public void EachLineUpKindPicksItsTargets(int kind, int[] expected)
    {
        ClientRole caster = Role(101, 1);
        Assert.Equal(expected, LineUp.GetTarget(kind, TeamOf(caster), Enemies(), caster).ToArray());
    }

    [Fact]
    public void LineUpSkipsTheDeadAndRandomKindsPickDistinctLivingTargets()
    {
        ClientRole caster = Role(101, 1);
        Team enemies = Enemies();
        enemies.Roles[1].Hp = 0;
        Assert.Equal(new[] { 0 }, LineUp.GetTarget(0, TeamOf(caster), enemies, caster).ToArray());
        Assert.Equal(new[] { 0 }, LineUp.GetTarget(2, TeamOf(caster), enemies, caster).ToArray());
        Assert.Equal(new[] { 4 }, LineUp.GetTarget(12, TeamOf(caster), enemies, caster).ToArray());   // not the dead one at 0%
        for (int kind = 5; kind <= 7; kind++)
        {
            List<int> picked = LineUp.GetTarget(kind, TeamOf(caster), enemies, caster);
            Assert.Equal(kind - 4, picked.Distinct().Count());
            Assert.DoesNotContain(1, picked);
        }
    }

    [Fact]
    public void TheAIPrefersTheStrongerSkillWhenItsRageIsFull()
    {
        ClientRole goblin = Role(201, 0);
        goblin.Rage = 300;
        ClientSkill chosen = AISkillSelector.Instance.SelectSkill(goblin, TeamOf(goblin), TeamOf(Role(101, 0)));
        Assert.Equal(2101, chosen.Id);                     // 毒刃 (180%) over 抓挠 (100%)
    }

    [Fact]
    public void TheAIHealsADyingAllyAndOtherwiseAttacks()
    {
        ClientRole shaman = Role(202, 1);
        ClientRole goblin = Role(201, 0);
        ClientRole knight = Role(101, 0);
        Assert.Equal(2002, AISkillSelector.Instance.SelectSkill(shaman, TeamOf(goblin, shaman), TeamOf(knight)).Id);

        goblin.Hp = 70;                                     // 10% left
        Assert.Equal(2102, AISkillSelector.Instance.SelectSkill(shaman, TeamOf(goblin, shaman), TeamOf(knight)).Id);
    }
}
