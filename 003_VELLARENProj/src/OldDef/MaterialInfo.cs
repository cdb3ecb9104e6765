/*
 * Models one material as a lowercased material path plus three lists of texture, trans and color
 * entries, and shows it in a property grid. The binary form holds the path and the textures. The
 * XML form holds all three lists as child elements in a fixed order that the readers locate by
 * position. The descriptor and converter classes expand each list in a property grid into one
 * read-only row per item, and they label a collapsed list with its item count. The TypeConverter
 * attributes on the list properties make each converter create the matching descriptor for every
 * item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Xml;

namespace OldDef
{

	#region 模型信息中的材质信息
	/// <summary>
	/// 一个材质由材质球路径和贴图信息组成
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class MaterialInfo : ModelInfoItem, IEnumerable<TextureInfo>
	{
		/// <summary>
		/// The three lists are created once and never replaced. The public list properties return
		/// these same instances, so callers and property-grid editors change the material directly.
		/// </summary>
		private readonly List<ColorInfo> colorInfo_ = new List<ColorInfo>();

		/// <summary>
		/// Starts empty, so isValid stays false until a path is assigned.
		/// </summary>
		private string materialPath_ = string.Empty;
		private readonly List<TextureInfo> textureInfo_ = new List<TextureInfo>();
		private readonly List<TransInfo> transInfo_ = new List<TransInfo>();

		[Browsable(true)]
		public string materialPath
		{
			get { return materialPath_; }
			// Every path is lowercased here, including those assigned by Clone, Read and ReadXml.
			// Later writes and comparisons therefore see lowercase text. A null value throws.
			set { materialPath_ = value.ToLower(); }
		}


		/// <summary>
		/// Browsable(false) keeps this property, childCount and isValid out of a property grid.
		/// </summary>
		[Browsable(false)]
		public int TextureCount
		{
			get { return textureInfo_.Count; }
		}

		[Browsable(false)]
		public override int childCount
		{
			// Counts textures only, not trans or color entries. HasSameContent and
			// MaterialInfoPropertyDescriptor.Description both use this count.
			get { return textureInfo.Count; }
		}

		[Browsable(false)]
		public override bool isValid
		{
			get
			{
				// A non-empty path is required, then every texture must be valid. With path
				// "a.mat" and no textures the result is true. With an empty path it is false
				// whatever the textures hold.
				if (materialPath.Length > 0)
				{
					foreach (TextureInfo ti in textureInfo)
					{
						if (!ti.isValid)
						{
							return false;
						}
					}

					return true;
				}

				return false;
			}
		}

		/// <summary>
		/// Routes the grid display of this list through TextureCollectionConverter, which gives one
		/// expandable row per texture. The two properties below do the same with the trans and
		/// color converters.
		/// </summary>
		[TypeConverter(typeof(TextureCollectionConverter))]
		public List<TextureInfo> textureInfo
		{
			get { return textureInfo_; }
		}

		[TypeConverter(typeof(TransCollectionConverter))]
		public List<TransInfo> transInfo
		{
			get { return transInfo_; }
		}

		[TypeConverter(typeof(ColorCollectionConverter))]
		public List<ColorInfo> colorInfo
		{
			get { return colorInfo_; }
		}

		#region IEnumerable 成员

		/// <summary>
		/// Both enumerators walk the texture list only. Clone's first loop relies on this when it
		/// iterates the source directly.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return textureInfo.GetEnumerator();
		}

		#endregion

		#region IEnumerable<TextureInfo> 成员

		IEnumerator<TextureInfo> IEnumerable<TextureInfo>.GetEnumerator()
		{
			return textureInfo.GetEnumerator();
		}

		#endregion

		/// <summary>
		/// 获取第index个贴图信息
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public TextureInfo this[int index]
		{
			// The index must lie in 0 to TextureCount-1; otherwise List throws
			// ArgumentOutOfRangeException.
			get { return textureInfo[index]; }
		}

		protected override void WriteSelf(BinaryWriter bw)
		{
			// Only the path is written here; the textures follow through WriteChildren. Read
			// expects the path string, an Int32 texture count, then the textures. Trans and color
			// entries have no place in this binary form.
			bw.Write(materialPath);
		}

		protected override void WriteChildren(BinaryWriter bw)
		{
			// Textures are written in list order, which is the order Read rebuilds them in.
			foreach (TextureInfo ti in textureInfo)
			{
				ti.Write(bw);
			}
		}

		public override string ToString()
		{
			// Shows just the file name in the grid, so a path of "tex/stone.mat" displays as
			// "stone.mat".
			return Path.GetFileName(materialPath);
		}

		#region IXmlPersistable 成员

		public override void WriteXml(XmlElement xmlelem, XmlDocument xmldoc)
		{
			XmlElement el = xmldoc.CreateElement("", "XYMaterialInfo", "");
			el.SetAttribute("materialPath_", materialPath);

			// Children are appended in the order textures, trans, colors, each group preceded by
			// its count attribute. ReadXml finds each group only by position from these counts, so
			// this order must match the readers.
			el.SetAttribute("textureInfo_count", textureInfo.Count.ToString());
			foreach (TextureInfo ti in textureInfo)
			{
				ti.WriteXml(el, xmldoc);
			}

			el.SetAttribute("TransInfo_count", transInfo.Count.ToString());
			foreach (TransInfo ti in transInfo)
			{
				ti.WriteXml(el, xmldoc);
			}

			el.SetAttribute("ColorInfo_count", colorInfo.Count.ToString());
			foreach (ColorInfo ti in colorInfo)
			{
				ti.WriteXml(el, xmldoc);
			}

			xmlelem.AppendChild(el);
		}

		#endregion

		public bool HasSameContent(MaterialInfo target)
		{
			// A null target never matches.
			if (target == null)
			{
				return false;
			}

			// Compares texture counts first, so the pairwise loop below cannot index past the
			// target's list.
			if (childCount != target.childCount)
			{
				return false;
			}

			// The path comparison ignores case (ignoreCase is true).
			if (string.Compare(materialPath, target.materialPath, true) != 0)
			{
				return false;
			}

			// Textures are compared pairwise in order, so the same textures in a different order
			// do not match. Trans and color lists are not consulted.
			for (int i = 0; i < textureInfo.Count; i++)
			{
				if (!textureInfo[i].HasSameContent(target.textureInfo[i]))
				{
					return false;
				}
			}

			return true;
		}

		public static MaterialInfo Clone(MaterialInfo source)
		{
			// The source must not be null. Each item goes through its own type's Clone and is
			// added by the matching Add overload, so the copy keeps the source's list order.
			MaterialInfo mi = new MaterialInfo();
			mi.materialPath = source.materialPath;

			// Iterating the source directly uses the IEnumerable<TextureInfo> implementation, so
			// this loop visits the textures.
			foreach (TextureInfo ti in source)
			{
				mi.Add(TextureInfo.Clone(ti));
			}
			foreach (TransInfo ti in source.transInfo_)
			{
				mi.Add(TransInfo.Clone(ti));
			}
			foreach (ColorInfo ti in source.colorInfo_)
			{
				mi.Add(ColorInfo.Clone(ti));
			}

			return mi;
		}

		public static MaterialInfo Read(BinaryReader br)
		{
			MaterialInfo mi = new MaterialInfo();

			// ReadString reads the length-prefixed string that BinaryWriter.Write(string) produces
			// in WriteSelf.
			mi.materialPath = br.ReadString();
			// With a zero or negative count no textures are read.
			int cnt = br.ReadInt32();
			for (int i = 0; i < cnt; i++)
			{
				mi.Add(TextureInfo.Read(br));
			}

			return mi;
		}

		public static MaterialInfo Read(Stream input)
		{
			try
			{
				// Disposing the BinaryReader also disposes the input stream, so the caller cannot
				// use the stream after this call.
				using (BinaryReader br = new BinaryReader(input))
				{
					return Read(br);
				}
			}
			catch (Exception)
			{
				// Any failure while reading, such as a truncated stream, gives null instead of an
				// exception, so callers must check for null.
				return null;
			}
		}

		public static MaterialInfo ReadXml(Stream input)
		{
			MaterialInfo mi = new MaterialInfo();
			XmlDocument xdoc = new XmlDocument();
			// With no resolver, external DTDs and entities are not fetched while the document
			// loads.
			xdoc.XmlResolver = null;
			xdoc.Load(input);

			// Two layouts are accepted: XYMaterialInfo under an XYModuleInfoItem root, or
			// XYMaterialInfo as the document root. From the document node, SelectSingleNode
			// matches only the top-level element.
			XmlNode root = xdoc.SelectSingleNode("XYModuleInfoItem");
			if (root == null)
			{
				root = xdoc.SelectSingleNode("XYMaterialInfo");
			}
			else
			{
				root = root.SelectSingleNode("XYMaterialInfo");
			}

			// The materialPath_ and textureInfo_count attributes must be present, and the count
			// must parse as an integer.
			mi.materialPath = root.Attributes["materialPath_"].Value;
			int cnt = int.Parse(root.Attributes["textureInfo_count"].Value);

			for (int i = 0; i < cnt; i++)
			{
				// Children are taken by position, with textures first. With textureInfo_count=2,
				// TransInfo_count=1 and ColorInfo_count=1, the textures are at positions 0 and 1,
				// the trans entry at 2 and the color entry at 3.
				mi.Add(TextureInfo.ReadXml(root.ChildNodes[i]));
			}

			// When this attribute is absent, no trans entries are read and the colors start right
			// after the textures.
			if (root.Attributes["TransInfo_count"] != null)
			{
				int transCount = int.Parse(root.Attributes["TransInfo_count"].Value);
				for (int i = 0; i < transCount; i++)
				{
					// The offset cnt skips the textures already consumed.
					mi.Add(TransInfo.ReadXml(root.ChildNodes[i + cnt]));
				}

				cnt += transCount;
			}

			if (root.Attributes["ColorInfo_count"] != null)
			{
				int transCount = int.Parse(root.Attributes["ColorInfo_count"].Value);
				for (int i = 0; i < transCount; i++)
				{
					mi.Add(ColorInfo.ReadXml(root.ChildNodes[i + cnt]));
				}

				cnt += transCount;
			}

			return mi;
		}

		/// <summary>
		/// Reads an element that has already been located, using the same positional layout as the
		/// stream overload.
		/// </summary>
		public static MaterialInfo ReadXml(XmlNode xmlnode)
		{
			MaterialInfo mi = new MaterialInfo();

			mi.materialPath = xmlnode.Attributes["materialPath_"].Value;
			int cnt = int.Parse(xmlnode.Attributes["textureInfo_count"].Value);

			for (int i = 0; i < cnt; i++)
			{
				mi.Add(TextureInfo.ReadXml(xmlnode.ChildNodes[i]));
			}

			if (xmlnode.Attributes["TransInfo_count"] != null)
			{
				int transCount = int.Parse(xmlnode.Attributes["TransInfo_count"].Value);
				for (int i = 0; i < transCount; i++)
				{
					mi.Add(TransInfo.ReadXml(xmlnode.ChildNodes[i + cnt]));
				}

				cnt += transCount;
			}

			if (xmlnode.Attributes["ColorInfo_count"] != null)
			{
				int transCount = int.Parse(xmlnode.Attributes["ColorInfo_count"].Value);
				for (int i = 0; i < transCount; i++)
				{
					mi.Add(ColorInfo.ReadXml(xmlnode.ChildNodes[i + cnt]));
				}

				cnt += transCount;
			}

			return mi;
		}

		/// <summary>
		/// Each overload appends to the list matching its argument type.
		/// </summary>
		public void Add(TextureInfo ti)
		{
			textureInfo.Add(ti);
		}

		public void Add(TransInfo ti)
		{
			transInfo.Add(ti);
		}

		public void Add(ColorInfo ci)
		{
			colorInfo.Add(ci);
		}

		/// <summary>
		/// Each overload uses List.Remove, which drops the first equal item and does nothing when
		/// the item is absent.
		/// </summary>
		public void Remove(TextureInfo ti)
		{
			textureInfo.Remove(ti);
		}

		public void Remove(TransInfo ti)
		{
			transInfo.Remove(ti);
		}

		public void Remove(ColorInfo ti)
		{
			colorInfo.Remove(ti);
		}
	}

	#endregion

	#region 用来显示MaterialInfo属性的PropertyDescriptor

	/// <summary>
	/// Exposes one MaterialInfo of a list as a read-only grid row. MaterialCollectionConverter
	/// creates one descriptor per item and passes the item's list index.
	/// </summary>
	public class MaterialInfoPropertyDescriptor : PropertyDescriptor
	{
		/// <summary>
		/// 索引
		/// </summary>
		private readonly int index_;

		private MaterialInfo mi_;

		/// <summary>
		/// The base receives "mi"+index, but the Name override below replaces it.
		/// </summary>
		public MaterialInfoPropertyDescriptor(MaterialInfo value, int vIndex) : base("mi" + vIndex.ToString(), null)
		{
			mi_ = value;
			index_ = vIndex;
		}

		#region PropertyDescriptor 成员

		public override AttributeCollection Attributes
		{
			get { return new AttributeCollection(null); }
		}

		public override Type ComponentType
		{
			get { return typeof (List<MaterialInfo>); }
		}

		public override string DisplayName
		{
			get { return "material_" + index_.ToString(); }
		}

		public override string Description
		{
			get
			{
				// The description shows the wrapped material's texture count, for example
				// "totalTexture:2".
				return "totalTexture:" + mi_.childCount.ToString();
			}
		}

		public override bool IsReadOnly
		{
			get { return true; }
		}

		public override string Name
		{
			// For index 3, Name is "#3" and DisplayName is "material_3".
			get { return "#" + index_.ToString(); }
		}

		public override Type PropertyType
		{
			// Reports the runtime type of the wrapped item, so a descriptor built around null
			// throws here.
			get { return mi_.GetType(); }
		}

		public override bool CanResetValue(object component)
		{
			return true;
		}

		public override object GetValue(object component)
		{
			// The component argument is ignored; the wrapped instance is returned as is.
			return mi_;
		}

		public override void ResetValue(object component)
		{
		}

		public override bool ShouldSerializeValue(object component)
		{
			return true;
		}

		public override void SetValue(object component, object value)
		{
			// Only the descriptor's own reference changes, and the list it came from is untouched.
			// A value that is not a MaterialInfo leaves null.
			mi_ = value as MaterialInfo;
		}

		#endregion
	}

	/// <summary>
	/// Same pattern for one TextureInfo, created by TextureCollectionConverter. For index 0, Name
	/// is "#0" and DisplayName is "texture_0".
	/// </summary>
	public class TextureInfoPropertyDescriptor : PropertyDescriptor
	{
		/// <summary>
		/// 索引
		/// </summary>
		private readonly int index_;

		private TextureInfo ti_;

		public TextureInfoPropertyDescriptor(TextureInfo value, int vIndex) : base("ti" + vIndex.ToString(), null)
		{
			ti_ = value;
			index_ = vIndex;
		}

		#region PropertyDescriptor 成员

		public override AttributeCollection Attributes
		{
			get { return new AttributeCollection(null); }
		}

		public override Type ComponentType
		{
			get { return typeof (List<TextureInfo>); }
		}

		public override string DisplayName
		{
			get { return "texture_" + index_.ToString(); }
		}

		public override string Description
		{
			// The description shows the wrapped texture's path.
			get { return string.Format("Texture:{0}", ti_.texturePath); }
		}

		public override bool IsReadOnly
		{
			get { return true; }
		}

		public override string Name
		{
			get { return "#" + index_.ToString(); }
		}

		public override Type PropertyType
		{
			get { return ti_.GetType(); }
		}

		public override bool CanResetValue(object component)
		{
			return true;
		}

		public override object GetValue(object component)
		{
			return ti_;
		}

		public override void ResetValue(object component)
		{
		}


		public override bool ShouldSerializeValue(object component)
		{
			return true;
		}

		public override void SetValue(object component, object value)
		{
			ti_ = value as TextureInfo;
		}

		#endregion
	}

	/// <summary>
	/// Same pattern for one ColorInfo. Name is not overridden, so it stays the "ti"+index given to
	/// the base constructor, for example "ti0". Description is null.
	/// </summary>
	public class ColorInfoPropertyDescriptor : PropertyDescriptor
	{
		/// <summary>
		/// 索引
		/// </summary>
		private readonly int index_;

		private ColorInfo ti_;

		public ColorInfoPropertyDescriptor(ColorInfo value, int vIndex) : base("ti" + vIndex.ToString(), null)
		{
			ti_ = value;
			index_ = vIndex;
		}

		#region PropertyDescriptor 成员

		public override AttributeCollection Attributes
		{
			get { return new AttributeCollection(null); }
		}

		public override Type ComponentType
		{
			get { return typeof (List<ColorInfo>); }
		}

		public override string DisplayName
		{
			get { return "Color_" + index_.ToString(); }
		}

		public override string Description
		{
			get { return null; }
		}

		public override bool IsReadOnly
		{
			get { return true; }
		}

		public override Type PropertyType
		{
			get { return ti_.GetType(); }
		}

		public override bool CanResetValue(object component)
		{
			return true;
		}

		public override object GetValue(object component)
		{
			return ti_;
		}

		public override void ResetValue(object component)
		{
		}


		public override bool ShouldSerializeValue(object component)
		{
			return true;
		}

		public override void SetValue(object component, object value)
		{
			ti_ = value as ColorInfo;
		}

		#endregion
	}

	/// <summary>
	/// Same pattern for one TransInfo. As with the color descriptor, Name stays "ti"+index and
	/// Description is null.
	/// </summary>
	public class TransInfoPropertyDescriptor : PropertyDescriptor
	{
		/// <summary>
		/// 索引
		/// </summary>
		private readonly int index_;

		private TransInfo ti_;

		public TransInfoPropertyDescriptor(TransInfo value, int vIndex) : base("ti" + vIndex.ToString(), null)
		{
			ti_ = value;
			index_ = vIndex;
		}

		#region PropertyDescriptor 成员

		public override AttributeCollection Attributes
		{
			get { return new AttributeCollection(null); }
		}

		public override Type ComponentType
		{
			get { return typeof (List<TransInfo>); }
		}

		public override string DisplayName
		{
			get { return "Trans_" + index_.ToString(); }
		}

		public override string Description
		{
			get { return null; }
		}

		public override bool IsReadOnly
		{
			get { return true; }
		}

		public override Type PropertyType
		{
			get { return ti_.GetType(); }
		}

		public override bool CanResetValue(object component)
		{
			return true;
		}

		public override object GetValue(object component)
		{
			return ti_;
		}

		public override void ResetValue(object component)
		{
		}


		public override bool ShouldSerializeValue(object component)
		{
			return true;
		}

		public override void SetValue(object component, object value)
		{
			ti_ = value as TransInfo;
		}

		#endregion
	}

	#endregion

	#region 用来显示matreial,TextureInfo属性的TypeConverter

	/// <summary>
	/// Shows a List&lt;MaterialInfo&gt; as a count summary that expands into one
	/// MaterialInfoPropertyDescriptor per item.
	/// </summary>
	internal class MaterialCollectionConverter : ExpandableObjectConverter
	{
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType)
		{
			if (destType == typeof (string))
			{
				if (value is List<MaterialInfo>)
				{
					List<MaterialInfo> mil = value as List<MaterialInfo>;
					// A list of 3 materials is shown as "total material:3".
					return string.Format("total material:{0}", mil.Count);
				}
			}

			return base.ConvertTo(context, culture, value, destType);
		}

		/// <summary>
		/// This one-argument method hides the inherited non-virtual method rather than overriding
		/// it. The virtual three-argument override below funnels property-grid calls into it.
		/// </summary>
		public PropertyDescriptorCollection GetProperties(object value)
		{
			if (value is List<MaterialInfo>)
			{
				List<MaterialInfo> mil = value as List<MaterialInfo>;
				PropertyDescriptorCollection pdc = new PropertyDescriptorCollection(null);
				for (int i = 0; i < mil.Count; i++)
				{
					pdc.Add(new MaterialInfoPropertyDescriptor(mil[i], i));
				}

				return pdc;
			}

			// Values that are not a List<MaterialInfo> are handed to the inherited GetProperties.
			return base.GetProperties(value);
		}

		public PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value)
		{
			return GetProperties(value);
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context,
			object value, Attribute[] attributes)
		{
			return GetProperties(value);
		}
	}

	/// <summary>
	/// Same scheme for texture lists, shown for example as "Total Texture:4".
	/// </summary>
	internal class TextureCollectionConverter : ExpandableObjectConverter
	{
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType)
		{
			if (destType == typeof (string))
			{
				if (value is List<TextureInfo>)
				{
					List<TextureInfo> til = value as List<TextureInfo>;
					return string.Format("Total Texture:{0}", til.Count);
				}
			}

			return base.ConvertTo(context, culture, value, destType);
		}

		public PropertyDescriptorCollection GetProperties(object value)
		{
			if (value is List<TextureInfo>)
			{
				List<TextureInfo> til = value as List<TextureInfo>;
				PropertyDescriptorCollection pdc = new PropertyDescriptorCollection(null);
				for (int i = 0; i < til.Count; i++)
				{
					pdc.Add(new TextureInfoPropertyDescriptor(til[i], i));
				}

				return pdc;
			}

			return base.GetProperties(value);
		}

		public PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value)
		{
			return GetProperties(value);
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context,
			object value, Attribute[] attributes)
		{
			return GetProperties(value);
		}
	}


	/// <summary>
	/// Same scheme for trans lists, with the summary "Total trans:N" and one
	/// TransInfoPropertyDescriptor per item.
	/// </summary>
	internal class TransCollectionConverter : ExpandableObjectConverter
	{
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType)
		{
			if (destType == typeof (string))
			{
				if (value is List<TransInfo>)
				{
					List<TransInfo> til = value as List<TransInfo>;
					return string.Format("Total trans:{0}", til.Count);
				}
			}

			return base.ConvertTo(context, culture, value, destType);
		}

		public PropertyDescriptorCollection GetProperties(object value)
		{
			if (value is List<TransInfo>)
			{
				List<TransInfo> til = value as List<TransInfo>;
				PropertyDescriptorCollection pdc = new PropertyDescriptorCollection(null);
				for (int i = 0; i < til.Count; i++)
				{
					pdc.Add(new TransInfoPropertyDescriptor(til[i], i));
				}

				return pdc;
			}

			return base.GetProperties(value);
		}

		public PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value)
		{
			return GetProperties(value);
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context,
			object value, Attribute[] attributes)
		{
			return GetProperties(value);
		}
	}


	/// <summary>
	/// Same scheme for color lists. There is no two-argument overload here, so such a call goes
	/// through the inherited TypeConverter method, which reaches the three-argument override below.
	/// </summary>
	internal class ColorCollectionConverter : ExpandableObjectConverter
	{
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType)
		{
			if (destType == typeof (string))
			{
				if (value is List<ColorInfo>)
				{
					List<ColorInfo> til = value as List<ColorInfo>;
					return string.Format("Total Color:{0}", til.Count);
				}
			}

			return base.ConvertTo(context, culture, value, destType);
		}

		public PropertyDescriptorCollection GetProperties(object value)
		{
			if (value is List<ColorInfo>)
			{
				List<ColorInfo> til = value as List<ColorInfo>;
				PropertyDescriptorCollection pdc = new PropertyDescriptorCollection(null);
				for (int i = 0; i < til.Count; i++)
				{
					pdc.Add(new ColorInfoPropertyDescriptor(til[i], i));
				}

				return pdc;
			}

			return base.GetProperties(value);
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context,
			object value, Attribute[] attributes)
		{
			return GetProperties(value);
		}
	}

	#endregion
}
