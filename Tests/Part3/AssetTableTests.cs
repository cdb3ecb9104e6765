using UnityEngine;
using Xunit;
using ZalbeVik;

// Resource list look-ups, the asset type -> extension table and bone mappings of ZalbeVik.
public class AssetTableTests
{
    [Fact]
    public void ResourceListFindsItemsIgnoringCase()
    {
        ResourceList list = ScriptableObject.CreateInstance<ResourceList>();
        ResourceList.Item item = new ResourceList.Item();
        item.Path = "UI/MainUI.ui";
        item.Version = 3;
        list.Items = new ResourceList.Item[] { item };
        list.InitItemDir();

        Assert.Equal(3, list.GetItem("ui/mainui.UI").Version);
        Assert.Null(list.GetItem("ui/other.ui"));
    }

    [Fact]
    public void AssetExtensionFollowsTheAssetType()
    {
        Assert.Equal("char", Defines.GetAssetExt(typeof(ZalbeVik.Moblie.Character)));
        Assert.Equal("m2b", Defines.GetAssetExt(ScriptableObject.CreateInstance<MeshToBoneMapping>()));
        Assert.Equal("ta", Defines.GetAssetExt(typeof(TextAsset)));
    }

    [Fact]
    public void MeshToBoneMappingRecordsTheSkinnedMeshBones()
    {
        GameObject go = new GameObject("knight");
        SkinnedMeshRenderer smr = go.AddComponent<SkinnedMeshRenderer>();
        smr.bones = new Transform[] { new GameObject("cs_root").transform, new GameObject("cs_neck").transform };

        Assert.Equal(new[] { "cs_root", "cs_neck" }, MeshToBoneMapping.Create(go).BonePath);
        Assert.Null(MeshToBoneMapping.Create(new GameObject("no mesh")));
    }
}
