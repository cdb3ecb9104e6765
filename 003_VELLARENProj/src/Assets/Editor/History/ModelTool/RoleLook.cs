/*
 * Keeps a role's base look as an ordered list of strings and stores it under an XYRoleLook
 * element. Writing uses a baselook element with a Length count and item children that hold value
 * attributes. Reading also accepts a FixedStringArray element whose children carry the text in
 * string attributes. In both cases empty entries are dropped.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;

namespace OldDef
{
	public class RoleLook : RoleConfigBase
	{
		public List<string> baseLook = new List<string>();
		public RoleLook()
		{
		}

		public RoleLook(RoleLook other)
		{
			for (int i = 0; i < other.baseLook.Count; i++)
			{
				baseLook.Add(other.baseLook[i]);
			}
		}
		public bool Same(RoleLook other)
		{
			if (this == other) { return true; }
			else if (baseLook.Count == other.baseLook.Count)
			{
				for (int i = 0; i < other.baseLook.Count; i++)
				{
					// Order matters, and a null entry in other counts as a match at that index.
					if (other.baseLook[i] != null && baseLook[i] != other.baseLook[i]) { return false; }
				}
				return true;
			}
			return false;
		}
		public override void WriteXml(XmlElement xmlelemt, XmlDocument xmldoc)
		{
			XmlElement xmlele = xmldoc.CreateElement("", "XYRoleLook", "");
			XmlElement xmlele_baselook = xmldoc.CreateElement("", "baselook", "");
			xmlele_baselook.SetAttribute("Length", baseLook.Count.ToString());
			for (int i = 0; i < baseLook.Count; i++)
			{
				XmlElement xmlele_item = xmldoc.CreateElement("", "item", "");
				xmlele_item.SetAttribute("value", baseLook[i]);
				xmlele_baselook.AppendChild(xmlele_item);
			}
			xmlele.AppendChild(xmlele_baselook);
			xmlelemt.AppendChild(xmlele);
		}
		public override void ReadXml(XmlNode xmlnode)
		{
			baseLook.Clear();
			xmlnode = xmlnode.SelectSingleNode("XYRoleLook");
			// FixedStringArray takes priority when present; otherwise the baselook layout written
			// by WriteXml is read.
			XmlNode xmlnode_base = xmlnode.SelectSingleNode("FixedStringArray");
			if (xmlnode_base == null)
			{
				XmlNode xmlnode_baselook = xmlnode.SelectSingleNode("baselook");
				int lock0 = int.Parse(xmlnode_baselook.Attributes["Length"].Value);
				for (int i = 0; i < lock0; i++)
				{
					string str = xmlnode_baselook.ChildNodes[i].Attributes["value"].Value;
					// Empty entries are skipped, so a list written as ["a", "", "b"] reads back as
					// ["a", "b"], and Same against the original then fails on count.
					if (str != string.Empty)
					{
						baseLook.Add(str);
					}
				}
			}
			else
			{
				int lock0 = int.Parse(xmlnode_base.Attributes["Length"].Value);
				for (int i = 0; i < lock0; i++)
				{
					string str = xmlnode_base.ChildNodes[i].Attributes["string"].Value;
					if (str != string.Empty)
					{
						baseLook.Add(str);
					}
				}
			}
		}
		public void CopyTo(RoleLook dest)
		{
			dest.baseLook.Clear();
			for (int i = 0; i < baseLook.Count; i++)
			{
				dest.baseLook.Add(baseLook[i]);
			}
		}
		public void CopyFrom(RoleLook sour)
		{
			sour.CopyTo(this);
		}
	}
}
