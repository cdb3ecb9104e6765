/// <summary>
/// 玩家已开启的地图（Player.maps、S2CMapState）。
/// </summary>
public class MapInfo
{
    public int ID;
    public bool Finished;           // 已通关
    public int Score;               // 最高星数
    public int Count;               // 今日已挑战次数
    public int ResetTimes;          // 今日已重置次数
    public proto.MapReference Reference;
    public Team EnemyTeam;          // 服务器给出的守方阵型，没有为 null
}
