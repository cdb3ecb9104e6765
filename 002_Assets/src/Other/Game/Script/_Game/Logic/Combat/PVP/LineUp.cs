/*
 * Picks which enemy slots a skill hits on a five-slot formation laid out as two pairs with one
 * slot behind (0 1 / 2 3 / 4). GetTarget switches on the skill type and takes one of four
 * approaches. It can walk a preference table indexed by the caster's BattleIndex, or expand a
 * first pick into its row, column or two rows. It can also rotate through the slots from a random
 * start, or scan all five slots for the lowest or highest stat. Apart from the self case, each
 * path reads enemyBattle.Roles by slot and keeps only non-null roles whose IsAlive is true, so
 * results hold indices 0 to 4 and are empty when no enemy qualifies.
 */
using System.Collections.Generic;

public static class LineUp
{
    /*
        0 1
        2 3
        4 
     */
    static int[] row1 = new int[] { 0, 1 };
    /// <summary>
    /// Slot groups used to build the public lookup tables below; each array lists slot indices on
    /// the 0 1 / 2 3 / 4 grid.
    /// </summary>
    static int[] row2 = new int[] { 2, 3 };
    static int[] row3 = new int[] { 4 }; 
    /// <summary>
    /// Column groups: each is a slot plus the slot directly below it, so col3 pairs slot 2 with the
    /// back slot 4, col4 pairs 3 with 4, and the back slot's own column is only itself.
    /// </summary>
    static int[] col1 = new int[] { 0,2 };
    static int[] col2 = new int[] { 1,3 };
    static int[] col3 = new int[] { 2,4 };
    static int[] col4 = new int[] { 3,4 };
    static int[] col5 = new int[] { 4 };
    /// <summary>
    /// Front-priority groups for GetDefMidRowTarget, tried in this order: the middle pair 2 and 3,
    /// then the pair 0 and 1, then slot 4.
    /// </summary>
    static int[] midrow1 = new int[] { 2, 3 };
    static int[] midrow2 = new int[] { 0, 1};
    static int[] midrow3 = new int[] { 4 };
    /// <summary>
    /// Back-priority groups for GetDefMidBackRowTarget: slots 2, 3 and 4 first, then 0 and 1.
    /// </summary>
    static int[] midbackrow1 = new int[] { 2, 3,4 };
    static int[] midbackrow2 = new int[] { 0, 1 };
    //目标判定
    public static int[,] single = new int[,]
                             {
                                { 0,1,2,3,4},
                                { 1,0,3,2,4},
                                { 0,1,2,3,4},
                                { 1,0,3,2,4},
                                { 0,1,2,3,4}
                             };
    /// <summary>
    /// Back-first order: every row starts at slot 4. Casters in slots 0 and 2 then try 2 before 3,
    /// while casters in 1, 3 and 4 try 3 before 2 and 1 before 0.
    /// </summary>
    public static int[,] backSingle = new int[,]
                             {
                                { 4,2,3,0,1},
                                { 4,3,2,1,0},
                                { 4,2,3,0,1},
                                { 4,3,2,1,0},
                                { 4,3,2,1,0}
                             };
    /// <summary>
    /// Indexed by a slot number, gives the row that slot sits in, so row[3] is {2,3} and row[4] is
    /// {4}. These composite arrays must stay below the fields they reference, because static
    /// initializers run in textual order and an earlier position would capture nulls.
    /// </summary>
    public static int[][] row = new int[][]{row1,row1,row2,row2,row3 };
    /// <summary>
    /// column[slot] is that slot plus the one below it; for example column[2] is {2,4}.
    /// </summary>
    public static int[][] column = new int[][] { col1 ,col2,col3,col4,col5};
    public static int[][] MidRow = new int[][] { midrow1, midrow2,midrow3 };
    public static int[][] MidBackRow= new int[][] { midbackrow1, midbackrow2 };
    //多目标索引
    static int[] twoRow1 = new int[] { 0, 1, 2, 3 };
    static int[] twoRow2 = new int[] { 0, 1, 2, 3 };
    static int[] twoRow3 = new int[] { 2, 3, 4 };
    public static int[] twoRow4 = new int[] { 2, 3, 4 };
    public static int[] twoRow5 = new int[] { 2, 3, 4 };
    /// <summary>
    /// twoRows[slot] widens a pick to two rows. A pick in slot 0 or 1 covers 0 to 3, and a pick in
    /// 2, 3 or 4 covers 2, 3 and 4.
    /// </summary>
    public static int[][] twoRows = new int[][] { twoRow1, twoRow2, twoRow3,twoRow4,twoRow5};
    //随机目标索引
    public static int[,] random = new int[,]
                             {
                                { 0,1,2,3,4},
                                { 1,2,3,4,0},
                                { 2,3,4,0,1},
                                { 3,4,0,1,2},
                                { 4,0,1,2,3},
                             };
    //全体单目标
    public static int[] allTarget = new int[]{0,1,2,3,4 };

    //得到默认单个目标
    public static int GetDefaultTarget(Team battle,ClientRole caster)
    {
        for (int i = 0; i < 5; i++ )
        {
            // caster.BattleIndex must be 0 to 4 because it selects the row of single. Casters in
            // 0, 2 or 4 scan 0,1,2,3,4 and casters in 1 or 3 scan 1,0,3,2,4, so the same-side
            // front slot is preferred. Example: a caster in slot 1 facing a dead enemy in 1 and a
            // living one in 0 gets 0.
            int index = single[caster.BattleIndex, i];
            ClientRole target = battle.Roles[index];
            if(target!=null&&target.IsAlive())
            {
                return index; 
            }
        }
        // -1 means no living enemy in any slot; callers must test for it before using the result
        // as an index.
        return -1;
    }
    //得到后排单个目标
    public static int GetBackTarget(Team battle, ClientRole caster)
    {
        for (int i = 0; i < 5; i++)
        {
            // Same scan as GetDefaultTarget but over backSingle, so the back slot 4 is chosen
            // whenever it holds a living role.
            int index = backSingle[caster.BattleIndex, i];
            ClientRole target = battle.Roles[index];
            if (target != null && target.IsAlive())
            {
                return index; 
            }
        }
        return -1;
    }
    //得到随机从begin开始的N个目标
    public static List<int> GetNextXTarget(Team battle, int begin,int max)
    {
        List<int> result = new List<int>();
        for (int i = 0; i < 5; i++)
        {
            // Row begin of random is the five slots rotated to start at begin, so begin 3 scans 3,
            // 4, 0, 1, 2; begin must be 0 to 4.
            int index = random[begin, i];
            ClientRole target = battle.Roles[index];
            if (target != null && target.IsAlive())
            {
                result.Add(index);
            }
            // The count check follows the add, so the loop stops once max living slots are found.
            // Example: begin 3, max 2, with 3 dead and 4 and 0 alive gives [4, 0]. Fewer than max
            // come back when fewer are alive.
            if(result.Count>=max)
            {
                break;
            }
        }
        return result;
    }
    /// <summary>
    /// 得到当前英雄(优先前排 前提)所在的行列的所有目标
    /// </summary>
    /// <param name="battle"></param>
    /// <returns></returns>
    public static List<int> GetDefMidRowTarget(Team battle)
    {
        List<int> result = new List<int>();
        bool have = false; 
        // Groups are tried in order and the loop stops after the first group that added anyone.
        // With slots 2 and 3 dead and 0 alive, the result is [0], plus 1 if it is alive, and slot
        // 4 is never reached.
        for (int i = 0; i<3;i++ )
        {
            foreach(int index in  MidRow[i])
            {
                if(battle.Roles[index]!=null&&battle.Roles[index].IsAlive())
                {
                    result.Add(index);
                    have = true;
                }
            }
            if(have)
            {
                break;
            }
        }
        return result;
    }
    /// <summary>
    /// 得到当前英雄(优先后排 )所在的行列的所有目标
    /// </summary>
    /// <param name="battle"></param>
    /// <returns></returns>
    public static List<int> GetDefMidBackRowTarget(Team battle)
    {
        List<int> result = new List<int>();
        bool have = false;
        // Same first-non-empty-group rule over MidBackRow; only when 2, 3 and 4 are all dead does
        // it fall through to 0 and 1.
        for (int i = 0; i < 2; i++)
        {
            foreach (int index in MidBackRow[i])
            {
                if (battle.Roles[index] != null && battle.Roles[index].IsAlive())
                {
                    result.Add(index);
                    have = true;
                }
            }
            if (have)
            {
                break;
            }
        }
        return result;
    }
    /// <summary>
    /// 得到所有目标
    /// </summary>
    /// <param name="skillType"></param>
    /// <param name="myBattle"></param>
    /// <param name="enemyBattle"></param>
    /// <param name="caster"></param>
    /// <returns></returns>
    public static List<int> GetTarget(int skillType, Team myBattle, Team enemyBattle, ClientRole caster)
    {
        // result stays empty for any skillType without a case, so callers get an empty list rather
        // than an error.
        List<int> result = new List<int>();
        switch (skillType)
        {
            case 0://攻击前排单体
            {
                int index = GetDefaultTarget(enemyBattle, caster);
                if (index != -1)
                {
                    result.Add(index);
                }
            }
            break;
            case 1://攻击后排单体
            {
                    int index = GetBackTarget(enemyBattle, caster);
                    if (index != -1)
                    {
                        result.Add(index);
                    }
            }
                break;
            case 2://攻击一行
                {
                    int target = GetDefaultTarget(enemyBattle, caster);
                    if (target == -1)
                    {
                        return result;
                    }
                    // The default pick is the anchor, and its whole row is returned after
                    // filtering for living roles; for example, anchor 3 yields 2 and 3 when both
                    // live.
                    foreach (int index in row[target])
                    {
                        ClientRole role = enemyBattle.Roles[index];
                        if (role != null && role.IsAlive())
                        {
                            result.Add(index);
                        }
                    }
                    return result;
     
                }
            case 3://攻击一列
                {
                    int target = GetDefaultTarget(enemyBattle, caster);
                    if (target == -1)
                    {
                        return result;
                    }
                    // The anchor's column is used, so an anchor in slot 2 expands to {2,4}.
                    foreach (int index in column[target])
                    {
                        ClientRole role = enemyBattle.Roles[index];
                        if (role != null && role.IsAlive())
                        {
                            result.Add(index);
                        }
                    }
                    return result;
                }
            case 4://攻击两排
                {
                    int target = GetDefaultTarget(enemyBattle, caster);
                    if (target == -1)
                    {
                        return result;
                    }
                    foreach (int index in twoRows[target])
                    {
                        ClientRole role = enemyBattle.Roles[index];
                        if (role != null && role.IsAlive())
                        {
                            result.Add(index);
                        }
                    }
                    return result;
                }
            case 5://随机单个目标
                {
                    // The int overload of Range excludes the upper bound, so begin is 0 to 4 and
                    // any slot can be the start of the rotation.
                    int begin = UnityEngine.Random.Range(0, 5);
                    List<int> results = GetNextXTarget(enemyBattle, begin, 1);
                    return results;
                }
            case 6://随机两个目标
                {
                    int begin = UnityEngine.Random.Range(0, 5);
                    List<int> results = GetNextXTarget(enemyBattle, begin, 2);
                    return results;
                }
            case 7://随机三个目标
                {
                    int begin = UnityEngine.Random.Range(0, 5);
                    List<int> results = GetNextXTarget(enemyBattle, begin, 3);
                    return results;
                }
            case 8://全体目标
                {
                    // Starting at 0 with max 5 collects every living enemy in slot order.
                    List<int> results = GetNextXTarget(enemyBattle, 0,5);
                    return results;
                }
            case 9://自身
                {
                    // This is the only case that ignores enemyBattle; the caster's own slot is
                    // added without an alive check.
                    result.Add(caster.BattleIndex);
                    return result;
                }
            case 10://优先前排的当前行列
                {
                    List<int> results = GetDefMidRowTarget(enemyBattle); 
                    return results;
                }
            case 11://优先后排的当前行列
                {
                    List<int> results = GetDefMidBackRowTarget(enemyBattle); 
                    return results;
                }
            case 12://攻击目标血量%值比例最低的[都存活]
                {
                    List<int> results = new List<int>();
                    int resultIndex = -1;
                    float minpercent = float.MaxValue;
                    for(int i=0;i<5;i++)
                    {
                        ClientRole role = enemyBattle.Roles[i];
                        if(role!=null&&role.IsAlive())
                        {
                            // Health is compared as a fraction of MaxHp, so 30 of 100 (0.3) beats
                            // 50 of 120 (about 0.42). The strict less-than keeps the lower slot
                            // index on ties.
                            float percent = role.Hp / (float)role.MaxHp;
                            if(percent<minpercent)
                            {
                                minpercent = percent;
                                resultIndex = i;
                            }
                        }
                    }
                    if(resultIndex!=-1)
                    {
                        results.Add(resultIndex);
                    }
                    return results;
                }
            case 13://选择目标自身血量百分比最低的两个目标选择一个目标造成伤害
                {
                    List<int> results = new List<int>();
                    int resultIndex1 = -1;
                    float minpercent1 = float.MaxValue;
                    int resultIndex2 = -1;
                    float minpercent2 = float.MaxValue;
                    
                    for (int i = 0; i < 5; i++)
                    {
                        ClientRole role = enemyBattle.Roles[i];
                        if (role != null && role.IsAlive())
                        {
                            float percent = role.Hp / (float)role.MaxHp;
                            // Keeps the two lowest fractions. A new minimum pushes the old first
                            // into second; otherwise the value may only replace second. Example:
                            // fractions 0.5, 0.2 and 0.8 in slots 0, 1 and 2 give first 0 after
                            // slot 0, then first 1 and second 0, then no change, so the result is
                            // [1, 0].
                            if (percent < minpercent1)
                            {
                                resultIndex2 = resultIndex1;
                                minpercent2 = minpercent1;

                                resultIndex1 = i;
                                minpercent1 = percent;
                            }
                            else if (percent < minpercent2)
                            {
                                resultIndex2 = i;
                                minpercent2 = percent;
                            }
                        }
                    }
                    if (resultIndex1 != -1)
                    {
                        results.Add(resultIndex1);
                    }
                    if (resultIndex2 != -1)
                    {
                        results.Add(resultIndex2);
                    }
                    return results;
                }
            case 14://攻击血量上限最高的
                {
                    List<int> results = new List<int>();
                    int resultIndex = -1;
                    // maxHp starts at 0 and the test is strict, so only a role with MaxHp above 0
                    // can be picked, and ties go to the lower slot.
                    int maxHp = 0;
                    for (int i = 0; i < 5; i++)
                    {
                        ClientRole role = enemyBattle.Roles[i];
                        if (role != null && role.IsAlive())
                        {
                            int hp = role.MaxHp;
                            if (hp > maxHp)
                            {
                                resultIndex = i;
                                maxHp = hp;
                            }
                        }
                    }
                    if (resultIndex != -1)
                    {
                        results.Add(resultIndex);
                    }
                    return results;
                }
            case 15://攻击行动值最大的
                {
                    List<int> results = new List<int>();
                    int resultIndex = -1;
                    int maxSpeed = int.MaxValue;
                    for (int i = 0; i < 5; i++)
                    {
                        ClientRole role = enemyBattle.Roles[i];
                        if (role != null && role.IsAlive())
                        {
                            // Picks the living role with the smallest GetActMSTime, starting from
                            // int.MaxValue; ties keep the lower slot.
                            if (role.GetActMSTime() < maxSpeed)
                            {
                                maxSpeed = role.GetActMSTime();
                                resultIndex = i;
                            }
                        }
                    }
                    if (resultIndex != -1)
                    {
                        results.Add(resultIndex);
                    }
                    return results;
                }
            case 16://攻击防御力最低的
                {
                    List<int> results = new List<int>();
                    int resultIndex = -1;
                    // Starting from int.MaxValue lets the first living role with any smaller
                    // Defense be taken; after that, only a strictly lower value replaces it.
                    int minDefence = int.MaxValue;
                    for (int i = 0; i < 5; i++)
                    {
                        ClientRole role = enemyBattle.Roles[i];
                        if (role != null && role.IsAlive())
                        {
                            if (role.Defense < minDefence)
                            {
                                resultIndex = i;
                                minDefence = role.Defense;
                            }
                        }
                    }
                    if (resultIndex != -1)
                    {
                        results.Add(resultIndex);
                    }
                    return results;
                }
            case 17://攻击魔抗最低的
                {
                    List<int> results = new List<int>();
                    int resultIndex = -1;
                    // Same scan as the Defense case but over MDefense.
                    int minMDefence = int.MaxValue;
                    for (int i = 0; i < 5; i++)
                    {
                        ClientRole role = enemyBattle.Roles[i];
                        if (role != null && role.IsAlive())
                        {
                            if (role.MDefense < minMDefence)
                            {
                                resultIndex = i;
                                minMDefence = role.MDefense;
                            }
                        }
                    }
                    if (resultIndex != -1)
                    {
                        results.Add(resultIndex);
                    }
                    return results;
                }
            case 18://选择目标自身血量百分比最低的三个目标
                {
                    List<int> results = new List<int>();
                    int resultIndex1 = -1;
                    float minpercent1 = float.MaxValue;

                    int resultIndex2 = -1;
                    float minpercent2 = float.MaxValue;

                    int resultIndex3 = -1;
                    float minpercent3 = float.MaxValue;
                    for (int i = 0; i < 5; i++)
                    {
                        ClientRole role = enemyBattle.Roles[i];
                        if (role != null && role.IsAlive())
                        {
                            float percent = role.Hp / (float)role.MaxHp;
                            // A three-place insertion: the new value lands at the first place
                            // whose threshold it beats, and the entries below shift down one.
                            // Results come out lowest fraction first, with fewer than three when
                            // fewer enemies are alive.
                            if (percent < minpercent1)
                            {
                                resultIndex3 = resultIndex2;
                                minpercent3 = minpercent2;

                                resultIndex2 = resultIndex1;
                                minpercent2 = minpercent1;
                                
                                resultIndex1 = i;
                                minpercent1 = percent;
                                
                            }
                            else if (percent < minpercent2)
                            {
                                resultIndex3 = resultIndex2;
                                minpercent3 = minpercent2;

                                resultIndex2 = i;
                                minpercent2 = percent;
                            }
                            else if (percent < minpercent3)
                            {
                                resultIndex3 = i;
                                minpercent3 = percent;
                            }
                        }
                    }
                    if (resultIndex1 != -1)
                    {
                        results.Add(resultIndex1);
                    }
                    if (resultIndex2 != -1)
                    {
                        results.Add(resultIndex2);
                    }
                    if (resultIndex3 != -1)
                    {
                        results.Add(resultIndex3);
                    }
                    return results;
                }
        }
        // Reached only by cases 0 and 1, which break instead of returning, and by unknown skill
        // types.
        return result;
    }
  



}
