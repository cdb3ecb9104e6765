using System.IO;
using OldDef;
using UnityEngine;
using Xunit;
using ZalbeVik;

// The old definition files of OldDef (models, materials, roles, items), saved and read back
// through their own code, and turned into the new ZalbeVik configs by Convertor.
public class DefinitionFileTests
{
    static ModelInfo SampleModel()
    {
        ModelInfo model = new ModelInfo();
        model.name = "Hero_Knight";
        model.meshPath = "res\\module\\mesh\\knight.mesh";
        model.bonesInfoPath = "res\\module\\bone\\knight.m2b";
        model.resPath = "res\\module\\knight.module";
        model.layer = 2;
        model.rotation_ = new Vector3(270f, 0f, 0f);
        model.farDistance = 1.5f;
        model.nearDistance = 0.25f;

        OldDef.MaterialInfo mat = new OldDef.MaterialInfo();
        mat.materialPath = "res\\module\\material\\knight.material";
        TextureInfo tex = new TextureInfo();
        tex.settingName = "_MainTex";
        tex.texturePath = "res\\tex\\knight.tex";
        mat.Add(tex);
        TransInfo trans = new TransInfo();
        trans.settingName = "_Shininess";
        trans.trans = 0.5f;
        mat.Add(trans);
        ColorInfo color = new ColorInfo();
        color.settingName = "_Color";
        color.r = 1f;
        color.g = 0.5f;
        mat.Add(color);
        model.Add(mat);

        TXeffectInfo fx = new TXeffectInfo();
        fx.TXpath = "res\\effect\\glow.go";
        fx.boneName = "bn_handitemr";
        fx.TXposition_ = new Vector3(0f, 1f, 0f);
        model.Add(fx);
        return model;
    }

    [Fact]
    public void ModelSavedAsXmlReadsBackWithMaterialsAndEffects()
    {
        ModelInfo model = SampleModel();

        ModelInfo back = ModelInfo.Create(model.ToBytesXml(), 0);

        Assert.Equal("hero_knight", back.name);
        Assert.Equal(2, back.layer);
        Assert.Equal(270f, back.rotation_.x);
        Assert.Equal("_Shininess", back.materials[0].transInfo[0].settingName);
        Assert.Equal(0.5f, back.materials[0].colorInfo[0].g);
        Assert.Equal(new Vector3(0f, 1f, 0f), back.TXeffect[0].TXposition_);
        Assert.True(back.HasSameContent(model));
    }

    [Fact]
    public void ModelEffectsWithoutPathAreDroppedOnRead()
    {
        ModelInfo model = SampleModel();
        model.Add(new TXeffectInfo());

        ModelInfo back = ModelInfo.Create(model.ToBytesXml(), 0);

        Assert.Single(back.TXeffect);
    }

    [Fact]
    public void MaterialSavedAsBinaryReadsBackItsTextures()
    {
        OldDef.MaterialInfo mat = SampleModel().materials[0];

        OldDef.MaterialInfo back = OldDef.MaterialInfo.Read(new MemoryStream(mat.ToBytes()));

        Assert.Equal(mat.materialPath, back.materialPath);
        Assert.Equal("res\\tex\\knight.tex", back[0].texturePath);
        Assert.True(back.HasSameContent(mat));
    }

    [Fact]
    public void RoleSavedAsXmlReadsBackAndNamesSkillActions()
    {
        RoleConfig role = new RoleConfig();
        role.name = "knight";
        role.apprid = 1001;
        role.standType = RoleConfig.StandType.Creep;
        role.castingAttackSkill = "att3";
        role.baseAni.animations.Add("stand", "res\\ani\\stand.animation", 0);
        role.baseLook.baseLook.Add("res\\module\\knight.module");

        RoleConfig back = new RoleConfig(new MemoryStream(role.ToBytesXml()));

        Assert.Equal(1001, back.apprid);
        Assert.Equal(RoleConfig.StandType.Creep, back.standType);
        Assert.Equal("res\\ani\\stand.animation", back.baseAni.animations[0].path);
        Assert.Equal("res\\module\\knight.module", back.baseLook.baseLook[0]);
        Assert.Equal("att3", back.GetSkillActionBySkillType(4));
        Assert.Equal(string.Empty, back.GetSkillActionBySkillType(9));
    }

    [Fact]
    public void ItemResourceReadsItsModelsAndLayers()
    {
        ItemResInfo item = new ItemResInfo();
        item.name = "Sword";
        ModelInfo part = SampleModel();
        part.position[3] = true;
        item.module.Add(part);

        ItemResInfo back = ItemResInfo.ReadXml(new MemoryStream(item.ToBytesXml()));

        Assert.Equal("sword", back.name);
        Assert.Equal("res\\module\\knight.module", back.NewModels[0].ModelPath);
        Assert.Equal(2, back.NewModels[0].Layer);
        Assert.Equal(1 << 3, back.NewModels[0].Mask);     // the slot it takes
    }

    [Fact]
    public void ConvertorTurnsOldModelAndRoleIntoNewConfigs()
    {
        Model model = Convertor.ConvertModelAsset(SampleModel());

        Assert.Equal(new Vector2(0.25f, 1.5f), model.FlashLight);
        Assert.Equal("bn_handitemr", model.Effects[0].BindBone);
        Assert.Equal("_MainTex", model.Materials[0].Textures[0].SettingName);
        Assert.Equal(new Color(1f, 0.5f, 0f, 1f), model.Materials[0].Colors[0].ColorValue);

        RoleConfig old = new RoleConfig();
        old.standType = RoleConfig.StandType.SemiUpRight;
        old.baseAni.animations.Add("run", "res\\ani\\run.animation", 1);
        Role role = Convertor.ConvertRoleAsset(old);

        Assert.Equal(RoleStandingType.SemiUpRight, role.StandingType);
        Assert.Equal("res\\ani\\run.animation", role.Animations[0].ClipPath);
    }
}
