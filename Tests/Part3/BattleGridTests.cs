using UnityEngine;
using Xunit;
using ZalbeVik.Moblie;

// Slot positions of the battle formations, as Global.Awake and the battle test bench set them.
public class BattleGridTests
{
    static void Setup(BattleGrid.BattleFormation formation)
    {
        BattleGrid.Formation = formation;
        BattleGrid.Radius = 2.4f;
        BattleGrid.SideDistance = 4.0f;
        BattleGrid.ColumnSpace = 2.0f;
        BattleGrid.ColumnSpaceAdjust = 0f;
        BattleGrid.RowSpace = 4.0f;
        BattleGrid.UpdatePositions(Vector3.zero);
    }

    [Fact]
    public void SixGridMirrorsTheTeamsInThreeRows()
    {
        Setup(BattleGrid.BattleFormation.TIGHT_SQUARE);

        Assert.Equal(new Vector3(-2f, 0f, 4f), BattleGrid.GetLeftPosition(1));
        Assert.Equal(new Vector3(4f, 0f, -4f), BattleGrid.GetRightPosition(6));
        Assert.Equal(new[] { 1, 2, 3 }, BattleGrid.GetRow(2));
        Assert.Equal(new[] { 3, 6 }, BattleGrid.GetColumn(6));
    }

    [Fact]
    public void FiveStarsPutsEachSlotOnTheCircleAroundTheTeamCentre()
    {
        Setup(BattleGrid.BattleFormation.FiveStars);

        for (int i = 1; i <= 5; i++)
        {
            Assert.Equal(2.4f, Vector3.Distance(BattleGrid.GetLeftPosition(i), BattleGrid.GetLeftCenter()), 3);
        }
        Assert.Equal(-4.4f, BattleGrid.GetLeftCenter().x, 3);
    }

    [Fact]
    public void StandardFormationPlacesFrontPairBackPairAndRear()
    {
        Setup(BattleGrid.BattleFormation.STANDARD);

        Assert.Equal(new Vector3(2f, 0f, 2f), BattleGrid.GetRightPosition(1));
        Assert.Equal(new Vector3(4f, 0f, -2f), BattleGrid.GetRightPosition(4));
        Assert.Equal(new Vector3(-6f, 0f, 0f), BattleGrid.GetLeftPosition(5));
        Assert.Equal(new[] { 5 }, BattleGrid.GetRow(5));
        Assert.Equal(new[] { 4, 5 }, BattleGrid.GetColumn(4));
    }
}
