using System.IO;
using System.Xml;

namespace OldDef
{
	/// <summary>
	/// 材质中的一张贴图：着色器参数名和贴图路径
	/// </summary>
	public class TextureInfo : ModelInfoItem
	{
		private string settingName_ = string.Empty;
		private string texturePath_ = string.Empty;

		public string settingName
		{
			get { return settingName_; }
			set { settingName_ = value; }
		}

		public string texturePath
		{
			get { return texturePath_; }
			set { texturePath_ = value.ToLower(); }
		}

		public override int childCount
		{
			get { return 0; }
		}

		public override bool isValid
		{
			get { return settingName.Length > 0 && texturePath.Length > 0; }
		}

		protected override void WriteSelf(BinaryWriter bw)
		{
			bw.Write(settingName);
			bw.Write(texturePath);
		}

		protected override void WriteChildren(BinaryWriter bw)
		{
		}

		public override void WriteXml(XmlElement xmlelem, XmlDocument xmldoc)
		{
			XmlElement el = xmldoc.CreateElement("", "XYTextureInfo", "");
			el.SetAttribute("settingName_", settingName);
			el.SetAttribute("texturePath_", texturePath);
			xmlelem.AppendChild(el);
		}

		public bool HasSameContent(TextureInfo target)
		{
			return target != null && settingName == target.settingName && string.Compare(texturePath, target.texturePath, true) == 0;
		}

		public static TextureInfo Clone(TextureInfo source)
		{
			TextureInfo ti = new TextureInfo();
			ti.settingName = source.settingName;
			ti.texturePath = source.texturePath;
			return ti;
		}

		public static TextureInfo Read(BinaryReader br)
		{
			TextureInfo ti = new TextureInfo();
			ti.settingName = br.ReadString();
			ti.texturePath = br.ReadString();
			br.ReadInt32();
			return ti;
		}

		public static TextureInfo ReadXml(XmlNode xmlnode)
		{
			TextureInfo ti = new TextureInfo();
			ti.settingName = xmlnode.Attributes["settingName_"].Value;
			ti.texturePath = xmlnode.Attributes["texturePath_"].Value;
			return ti;
		}
	}

	/// <summary>
	/// 材质中的一个浮点参数
	/// </summary>
	public class TransInfo
	{
		public string settingName = string.Empty;
		public float trans;

		public void WriteXml(XmlElement xmlelem, XmlDocument xmldoc)
		{
			XmlElement el = xmldoc.CreateElement("", "XYTransInfo", "");
			el.SetAttribute("settingName_", settingName);
			el.SetAttribute("trans_", trans.ToString());
			xmlelem.AppendChild(el);
		}

		public static TransInfo Clone(TransInfo source)
		{
			TransInfo ti = new TransInfo();
			ti.settingName = source.settingName;
			ti.trans = source.trans;
			return ti;
		}

		public static TransInfo ReadXml(XmlNode xmlnode)
		{
			TransInfo ti = new TransInfo();
			ti.settingName = xmlnode.Attributes["settingName_"].Value;
			ti.trans = float.Parse(xmlnode.Attributes["trans_"].Value);
			return ti;
		}
	}

	/// <summary>
	/// 材质中的一个颜色参数
	/// </summary>
	public class ColorInfo
	{
		public string settingName = string.Empty;
		public float r, g, b, a = 1f;

		public void WriteXml(XmlElement xmlelem, XmlDocument xmldoc)
		{
			XmlElement el = xmldoc.CreateElement("", "XYColorInfo", "");
			el.SetAttribute("settingName_", settingName);
			el.SetAttribute("r", r.ToString());
			el.SetAttribute("g", g.ToString());
			el.SetAttribute("b", b.ToString());
			el.SetAttribute("a", a.ToString());
			xmlelem.AppendChild(el);
		}

		public static ColorInfo Clone(ColorInfo source)
		{
			ColorInfo ci = new ColorInfo();
			ci.settingName = source.settingName;
			ci.r = source.r;
			ci.g = source.g;
			ci.b = source.b;
			ci.a = source.a;
			return ci;
		}

		public static ColorInfo ReadXml(XmlNode xmlnode)
		{
			ColorInfo ci = new ColorInfo();
			ci.settingName = xmlnode.Attributes["settingName_"].Value;
			ci.r = float.Parse(xmlnode.Attributes["r"].Value);
			ci.g = float.Parse(xmlnode.Attributes["g"].Value);
			ci.b = float.Parse(xmlnode.Attributes["b"].Value);
			ci.a = float.Parse(xmlnode.Attributes["a"].Value);
			return ci;
		}
	}
}
