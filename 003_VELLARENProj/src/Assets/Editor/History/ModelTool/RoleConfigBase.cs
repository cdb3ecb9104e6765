/*
 * Base for role configuration parts stored as XML, plus the animation list types they use.
 * Subclasses supply the element-level WriteXml and ReadXml. The stream and file overloads here
 * wrap them in a RoleReferenceItem root when writing and pass that root to the subclass when
 * reading, so each subclass finds its own child element under it. Animation keeps an ordered list
 * of AnimationData entries (name, path, index) and writes an explicit count that its ReadXml uses
 * to read the children by position.
 */
using System;
using System.Xml;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

namespace OldDef
{
public abstract class RoleConfigBase {
	public string FilePath;

	public abstract void WriteXml(XmlElement xmlelemt,XmlDocument xmldoc);

	public void WriteXml(string filename){
		// FileMode.Create overwrites an existing file; FileShare.Read lets other readers open it
		// while it is being written.
		using (FileStream fs=new FileStream(filename,FileMode.Create,FileAccess.Write,FileShare.Read)) {
			WriteXml(fs);
		}
	}
	public void WriteXml(Stream sm){
		XmlDocument xmldoc=new XmlDocument();
		// Save takes its output encoding from this declaration.
		XmlDeclaration declaration=xmldoc.CreateXmlDeclaration("1.0","unicode",null);
		xmldoc.AppendChild(declaration);
		XmlElement xmlelem=xmldoc.CreateElement("","RoleReferenceItem","");
		xmldoc.AppendChild(xmlelem);
		WriteXml(xmlelem,xmldoc);
		xmldoc.Save(sm);
	}

	public abstract void ReadXml(XmlNode xmlnode);

	public void ReadXml(Stream stream){
		XmlDocument xmldoc=new XmlDocument();
		xmldoc.XmlResolver=null;
		xmldoc.Load(stream);
		// If the root is not RoleReferenceItem, null reaches the subclass, whose SelectSingleNode
		// call then throws.
		XmlNode xmlnode=xmldoc.SelectSingleNode("RoleReferenceItem");
		ReadXml(xmlnode);
	}
	public class AnimationData{
		public string name=string.Empty;
		public string path=string.Empty;
		public int index;

		public AnimationData(string aniName,string aniPath,int aniIndex){
			name=aniName;
			path=aniPath;
			index=aniIndex;
		}
		public AnimationData(AnimationData sources){
			name=sources.name;
			path=sources.path;
			index=sources.index;
		}

		public void WriteXml(XmlElement xmlelemt,XmlDocument xmldoc){
			XmlElement chlde=xmldoc.CreateElement("","AnimationData","");
			chlde.SetAttribute("name",name);
			chlde.SetAttribute("path",path);
			chlde.SetAttribute("index",index.ToString());
			xmlelemt.AppendChild(chlde);
		}
		/// <summary>
		/// All three attributes are required; a missing one throws NullReferenceException, and a
		/// non-numeric index throws FormatException.
		/// </summary>
		public void ReadXml(XmlNode xmlnode){
			name=xmlnode.Attributes["name"].Value;
			path=xmlnode.Attributes["path"].Value;
			index=int.Parse(xmlnode.Attributes["index"].Value);
		}
		public bool Same(AnimationData other){
			return name==other.name
				&&path==other.path
				&&index==other.index;
		}
	}
	public class Animation:IEnumerable<AnimationData>{
		readonly List<AnimationData> data_=new List<AnimationData>();

		public Animation(){}
		public Animation(Animation sour){
			foreach (AnimationData item in sour.data_) {
				data_.Add(new AnimationData(item));
			}
		}

		public List<AnimationData> data{
			get{return data_;}
		}

		public AnimationData this[int index]{
			get{return data_[index];}
		}

		IEnumerator IEnumerable.GetEnumerator () {
			return data_.GetEnumerator();
		}
		IEnumerator<AnimationData> IEnumerable<AnimationData>.GetEnumerator () {
			return data_.GetEnumerator();
		}

		public void WriteXml(XmlElement xmlelemt,XmlDocument xmldoc){
			XmlElement chlde=xmldoc.CreateElement("","Animation","");
			chlde.SetAttribute("data_Count",data_.Count.ToString());
			foreach (AnimationData itemdata in data_) {
				itemdata.WriteXml(chlde,xmldoc);
			}
			xmlelemt.AppendChild(chlde);
		}
		/// <summary>
		/// Clears first, so existing entries are lost even if parsing later throws. Exactly
		/// data_Count children are read, in document order.
		/// </summary>
		public void ReadXml(XmlNode xmlnode){
			data_.Clear();
			xmlnode=xmlnode.SelectSingleNode("Animation");
			int count=int.Parse(xmlnode.Attributes["data_Count"].Value);
			for (int i=0;i<count;i++) {
				AnimationData anidata=new AnimationData(string.Empty,string.Empty,0);
				anidata.ReadXml(xmlnode.ChildNodes[i]);
				data_.Add(anidata);
			}
		}
		public bool Same(Animation other){
			if (other.data_.Count!=data_.Count) {
				return false;
			}
			for (int i=0;i<other.data_.Count;i++) {
				// Pairwise by index; a null entry in other counts as matching whatever is at that
				// index here.
				if(other.data_[i]!=null&&!other.data_[i].Same(data_[i])){
					return false;
				}
			}
			return true;
		}
		public void Add(string name,string path,int index){
			data_.Add(new AnimationData(name,path,index));
		}

		/// <summary>
		/// dest gets the same AnimationData instances, not copies, so editing an item through one
		/// list changes it in both.
		/// </summary>
		public void CopyTo(Animation dest){
			dest.data_.Clear();
			foreach (AnimationData item in data_) {
				dest.data_.Add(item);
			}
		}
		public void CopyFrom(Animation sour){
			sour.CopyTo(this);
		}
	}
}
}
