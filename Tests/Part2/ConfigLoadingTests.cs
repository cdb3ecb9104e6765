using System.Linq;
using Xunit;

// Reference data (the proto ReferenceManager) loaded through GlobalConfig.InitBin/AnalyzeBin and read back
// through its getters, and the wire format of a large message.
public class ConfigLoadingTests
{
    static readonly object Loaded_ = LoadOnce();

    static byte[] Encode(ProtoMessage msg)
    {
        byte[] buf = new byte[msg.ByteSize()];
        msg.Serialize(buf, 0);
        return buf;
    }

    static object LoadOnce()
    {
        proto.ReferenceManager refs = new proto.ReferenceManager();
        refs.add_item_res(new proto.ItemReference { id = 5001, name = "Knight soul", item_type = (int)proto.ItemType.ItemRoleFragment, effect1_value = 101 });
        refs.add_item_res(new proto.ItemReference { id = 6001, name = "Rune shard", item_type = (int)proto.ItemType.ItemRuneFragment, effect1_value = 7 });
        refs.add_map_res(new proto.MapReference { id = 1, name = "Town", map_type = proto.MapType.NormalTown });
        refs.add_map_res(new proto.MapReference { id = 1001, name = "Forest", section = 10 });
        refs.add_map_res(new proto.MapReference { id = 1002, name = "Forest", section = 10 });
        refs.add_map_res(new proto.MapReference { id = 1003, name = "Cave", section = 11 });
        refs.add_section_res(new proto.SectionReference { id = 10, name = "Chapter 1" });
        refs.add_section_res(new proto.SectionReference { id = 11, name = "Chapter 2" });
        refs.add_award_res(new proto.AwardReference { id = 1, ptype = (int)proto.PrizeType.LoginDailyPrize, level = 5 });
        GlobalConfig.InitBin();
        GlobalConfig.AnalyzeBin(Encode(refs));
        return refs;
    }

    [Fact]
    public void ReferenceDataIsReadBackByIdAndThroughItsIndexes()
    {
        Assert.Equal("Knight soul", GlobalConfig.GetItemReference(5001).name);
        Assert.Equal(5001, GlobalConfig.GetRoleFragment(101).id);
        Assert.Equal(6001, GlobalConfig.GetRuneFragment(7).id);
        Assert.Null(GlobalConfig.GetRoleFragment(7));
        Assert.Equal(1, proto.MapReference.MainTown.id);
        Assert.Equal(new[] { 1001, 1002 }, GlobalConfig.GetMapReferencesBySectionId(10).Select(m => m.id));
        Assert.Equal(2, GlobalConfig.GetMapReferenceByName("Forest").Count);
        Assert.Equal(1, GlobalConfig.GetLoginDailyPrize(5).id);
        Assert.Null(GlobalConfig.GetLoginDailyPrize(6));
        Assert.Null(GlobalConfig.GetMapReference(999));
    }

    [Fact]
    public void LoginSnapshotSurvivesTheWireFieldForField()
    {
        proto.S2CLogin login = new proto.S2CLogin();
        login.player = new proto.Player { name = "Aria", level = 12, gold = 5000 };
        login.player.add_roles(new proto.Role { id = 101, level = 9, battle_index = 1 });
        login.player.add_roles(new proto.Role { id = 102, level = 3 });
        login.player.add_bag_indexes(4);
        login.player.add_bag_items(new proto.Item { refid = 5001, count = 3 });

        byte[] buf = new byte[login.ByteSize() + 5];
        login.Serialize(buf, 5);
        proto.S2CLogin back = new proto.S2CLogin();
        back.Parse(buf, 5, buf.Length - 5);

        Assert.Equal("Aria", back.player.name);
        Assert.Equal(5000, back.player.gold);
        Assert.Equal(2, back.player.roles_size());
        Assert.Equal(9, back.player.roles(0).level);
        Assert.Equal(4, back.player.bag_indexes(0));
        Assert.Equal(3, back.player.bag_items(0).count);
        Assert.Equal(proto.S2CLogin.ErrorCode.OK, back.error_code);
    }
}
