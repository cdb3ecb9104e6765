using System;
using System.ComponentModel;
using System.Globalization;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace OldDef
{
	/// <summary>
	/// 模型上挂的特效：特效路径、绑定骨骼和相对位置、缩放、旋转
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class TXeffectInfo
	{
		public string TXpath = string.Empty;
		public bool Active = true;
		public string boneName = string.Empty;
		public Vector3 TXposition_ = Vector3.zero;
		public Vector3 TXscale_ = Vector3.one;
		public Vector3 TXRotation_ = Vector3.zero;

		XYVector3 editposition_;
		XYVector3 editscale_;
		XYVector3 editRotation_;

		public XYVector3 editposition
		{
			get
			{
				if (editposition_ == null) { editposition_ = new XYVector3(this, "TXposition_"); }
				return editposition_;
			}
			set { editposition_ = value; }
		}

		public XYVector3 editscale
		{
			get
			{
				if (editscale_ == null) { editscale_ = new XYVector3(this, "TXscale_"); }
				return editscale_;
			}
			set { editscale_ = value; }
		}

		public XYVector3 editRotation
		{
			get
			{
				if (editRotation_ == null) { editRotation_ = new XYVector3(this, "TXRotation_"); }
				return editRotation_;
			}
			set { editRotation_ = value; }
		}

		public void WriteXml(XmlElement xmlelem, XmlDocument xmldoc)
		{
			XmlElement el = xmldoc.CreateElement("", "TXeffectInfo", "");
			el.SetAttribute("TXpath", TXpath);
			el.SetAttribute("Active", Active.ToString());
			el.SetAttribute("boneName", boneName);
			WriteVector(el, "TXposition_", TXposition_);
			WriteVector(el, "TXscale_", TXscale_);
			WriteVector(el, "TXRotation_", TXRotation_);
			xmlelem.AppendChild(el);
		}

		static void WriteVector(XmlElement el, string name, Vector3 v)
		{
			el.SetAttribute(name + "x", v.x.ToString());
			el.SetAttribute(name + "y", v.y.ToString());
			el.SetAttribute(name + "z", v.z.ToString());
		}

		static Vector3 ReadVector(XmlNode node, string name)
		{
			return new Vector3(float.Parse(node.Attributes[name + "x"].Value), float.Parse(node.Attributes[name + "y"].Value), float.Parse(node.Attributes[name + "z"].Value));
		}

		public bool HasSameContent(TXeffectInfo target)
		{
			return target != null && TXpath == target.TXpath && Active == target.Active && boneName == target.boneName
				&& TXposition_ == target.TXposition_ && TXscale_ == target.TXscale_ && TXRotation_ == target.TXRotation_;
		}

		public static TXeffectInfo Clone(TXeffectInfo source)
		{
			TXeffectInfo tx = new TXeffectInfo();
			tx.TXpath = source.TXpath;
			tx.Active = source.Active;
			tx.boneName = source.boneName;
			tx.TXposition_ = source.TXposition_;
			tx.TXscale_ = source.TXscale_;
			tx.TXRotation_ = source.TXRotation_;
			return tx;
		}

		public static TXeffectInfo ReadXml(XmlNode xmlnode)
		{
			TXeffectInfo tx = new TXeffectInfo();
			tx.TXpath = xmlnode.Attributes["TXpath"].Value;
			tx.Active = bool.Parse(xmlnode.Attributes["Active"].Value);
			tx.boneName = xmlnode.Attributes["boneName"].Value;
			tx.TXposition_ = ReadVector(xmlnode, "TXposition_");
			tx.TXscale_ = ReadVector(xmlnode, "TXscale_");
			tx.TXRotation_ = ReadVector(xmlnode, "TXRotation_");
			return tx;
		}
	}

	internal class TXeffectCollectionConverter : ExpandableObjectConverter
	{
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType)
		{
			if (destType == typeof(string) && value is List<TXeffectInfo>)
			{
				return string.Format("total effect:{0}", (value as List<TXeffectInfo>).Count);
			}

			return base.ConvertTo(context, culture, value, destType);
		}
	}
}
