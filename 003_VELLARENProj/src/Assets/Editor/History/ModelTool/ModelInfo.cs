/*
 * Holds one model's editor settings (mesh, skin-binding and animation paths, layer, rotation,
 * sound paths, far and near distances, a slot map, materials and effects) and moves them to and
 * from a binary stream and an XYModuleInfo XML element. Materials are the enumerable children: the
 * indexer, childCount, enumeration, validity check and WriteChildren all go through the materials
 * list, while effects sit in a separate list used only by the XML paths, comparison and cloning.
 * ReadXml and Create build a new instance from XML. Read instead patches transform fields onto
 * effects already in the list, so it needs a model whose effect order matches the file.
 */
using System;
using System.Xml;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace OldDef
{
	public class ModelInfo : ModelInfoItem, IEnumerable<MaterialInfo>
	{
		public const int MAX_POSITION = 17;

		string name_ = string.Empty;
		string resPath_ = string.Empty;
		string meshPath_ = string.Empty;
		string bonesInfoPath_ = string.Empty;
		string animationPath_ = string.Empty;
		string Attmusicpath_ = string.Empty;
		string Hitmusicpath_ = string.Empty;
		List<TXeffectInfo> TXeffect_ = new List<TXeffectInfo>();
		/// <summary>
		/// editRotation reaches this field by reflection using the exact name "rotation_", so
		/// renaming it or making it non-public leaves the property grid reading zeros.
		/// </summary>
		public Vector3 rotation_ = Vector3.zero;
		[System.ComponentModel.Browsable(false)]
		public string resPath {
			get { return resPath_; }
			set { resPath_ = value; }
		}

		float farDistance_ = 0.5f;
		float nearDistance_ = 0.5f;

		[System.ComponentModel.Category("刀光离刀柄最远距离")]
		public float farDistance {
			get { return farDistance_; }
			set { farDistance_ = value; }
		}
		[System.ComponentModel.Category("刀光离刀柄最近距离")]
		public float nearDistance {
			get { return nearDistance_; }
			set { nearDistance_ = value; }
		}

		[System.ComponentModel.Category("模型名称")]
		public string name {
			get { return name_; }
			// Stored lowercased, so HasSameContent's case-insensitive compare and the written
			// output agree; assigning null throws NullReferenceException from ToLower.
			set { name_ = value.ToLower(); }
		}
		[System.ComponentModel.Category("mesh文件路径，")]
		[System.ComponentModel.Description("将右侧资源列表里的.mesh文件名复制过来即可")]
		public string meshPath {
			get { return meshPath_; }
			// The same lowercasing applies to bonesInfoPath and animationPath below.
			set { meshPath_ = value.ToLower(); }
		}
		[System.ComponentModel.Description("将右侧资源列表里的.m2b文件名复制过来即可")]
		[System.ComponentModel.Category("蒙皮绑定数据文件，")]
		public string bonesInfoPath {
			get { return bonesInfoPath_; }
			set { bonesInfoPath_ = value.ToLower(); }
		}
		[System.ComponentModel.Description("将右侧资源列表里的.animation文件名复制过来即可")]
		[System.ComponentModel.Category("效果控制动画路径，")]
		public string animationPath {
			get { return animationPath_; }
			set { animationPath_ = value.ToLower(); }
		}
        [System.ComponentModel.Browsable(false)]
        public int layer {
			get;set;
	
		}

		/// <summary>
		/// Only the keys matter to ContainPos and HasSameContent; Clone also copies the values.
		/// WriteSelf and WriteXml do not store this map.
		/// </summary>
		Dictionary<int, bool> position_ = new Dictionary<int, bool>();

		[System.ComponentModel.Browsable(false)]
		public Dictionary<int, bool> position {
			get { return position_; }
			set { position_ = value; }
		}
		/// <summary>
		/// 编辑器专用
		/// </summary>
		XYVector3 editRotation_ = null;
		[System.ComponentModel.Category("旋转，")]
		[System.ComponentModel.Description("模型旋转角度，暂时只在编辑没有骨骼的角色时用到，一般是将x设为270即可")]
		public XYVector3 editRotation {
			get {
				// Built on first access and bound to this instance's rotation_ field, so edits
				// made through the property grid write straight into rotation_.
				if (editRotation_ == null) { editRotation_ = new XYVector3(this,"rotation_"); }
				return editRotation_;
			}
			set {
				editRotation_ = value;
			}
		}
		[System.ComponentModel.Category("武器挥舞音乐路劲，")]
		[System.ComponentModel.Description("将右侧资源列表里的.audio文件名复制过来即可")]
		public string Attmusicpath {
			get { return Attmusicpath_; }
			// Unlike the path setters, the sound paths keep their case, and HasSameContent
			// compares them case-sensitively.
			set { Attmusicpath_ = value; }
		}
		[System.ComponentModel.Category("命中挥舞音乐路劲，")]
		[System.ComponentModel.Description("将右侧资源列表里的.audio文件名复制过来即可")]
		public string Hitmusicpath {
			get { return Hitmusicpath_; }
			set { Hitmusicpath_ = value; }
		}
		[System.ComponentModel.TypeConverter(typeof(MaterialCollectionConverter))]
		[System.ComponentModel.Category("材质球列表，")]
		[System.ComponentModel.Description("将右侧资源列表里的.material文件名复制过来即可")]
		public List<MaterialInfo> materials
		{
			get { return materials_; }
			set { materials_ = value; }
		}
		[System.ComponentModel.Category("特效列表，")]
		[System.ComponentModel.TypeConverter(typeof(TXeffectCollectionConverter))]
		[System.ComponentModel.Description("将右侧effect文件夹资源列表里的.go文件名复制过来即可")]
		public List<TXeffectInfo> TXeffect
		{
			get { return TXeffect_; }
			set { TXeffect_ = value; }
		}
		/// <summary>
		/// Indexes materials only; an index outside 0..Count-1 throws ArgumentOutOfRangeException.
		/// </summary>
		public MaterialInfo this[int index] { get { return materials[index]; } }

		[System.ComponentModel.Browsable(false)]
		public override int childCount { get { return materials.Count; } }
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return materials.GetEnumerator();
		}
		IEnumerator<MaterialInfo> IEnumerable<MaterialInfo>.GetEnumerator()
		{
			return materials.GetEnumerator();
		}
		[System.ComponentModel.Browsable(false)]
		public override bool isValid
		{
			get
			{
				// Valid only when both mesh and skin-binding paths are non-empty and every
				// material reports valid; a model with no materials passes if both paths are set.
				if (meshPath.Length > 0 && bonesInfoPath.Length > 0)
				{
					foreach (MaterialInfo mat in materials)
					{
						if (!mat.isValid) return false;
					}
					return true;
				}
				else return false;
			}
		}
		/// <summary>
		/// Writes name, mesh path, binding path, layer and resource path in this order; a reader
		/// must consume them in the same order. Rotation, sounds, effects and distances are not
		/// part of the binary form.
		/// </summary>
		protected override void WriteSelf(BinaryWriter bw)
		{
			bw.Write(name);
			bw.Write(meshPath);
			bw.Write(bonesInfoPath);
			bw.Write(layer);
			bw.Write(resPath);
		}
		protected override void WriteChildren(BinaryWriter bw)
		{
			foreach (MaterialInfo mat in materials)
			{
				mat.Write(bw);
			}
		}
		public override void WriteXml(XmlElement xmlelem, XmlDocument xmldoc)
		{
			// ReadXml finds children by position: the first materials_count children are
			// materials, and the next TXeffect_count are effects. The two loops below must
			// therefore stay in this order, and the attribute names must match the keys ReadXml
			// looks up.
			XmlElement childele = xmldoc.CreateElement("", "XYModuleInfo", "");
			childele.SetAttribute("name", name);
			childele.SetAttribute("meshPath_", meshPath);
			childele.SetAttribute("bonesInfoPath_", bonesInfoPath);
			childele.SetAttribute("layer_", layer.ToString());
			childele.SetAttribute("resPath_", this.resPath_);
			childele.SetAttribute("rotation_x", rotation_.x.ToString());
			childele.SetAttribute("rotation_y", rotation_.y.ToString());
			childele.SetAttribute("rotation_z", rotation_.z.ToString());
			childele.SetAttribute("Attmusicpath", Attmusicpath);
			childele.SetAttribute("Hitmusicpath_", Hitmusicpath);
			childele.SetAttribute("materials_count", materials.Count.ToString());
			foreach (MaterialInfo mat in materials)
			{
				mat.WriteXml(childele, xmldoc);
			}
			childele.SetAttribute("TXeffect_count", TXeffect.Count.ToString());
			foreach (TXeffectInfo tx in TXeffect)
			{
				tx.WriteXml(childele, xmldoc);
			}
			childele.SetAttribute("farDistance_", farDistance.ToString());
			childele.SetAttribute("nearDistance_", nearDistance.ToString());
			xmlelem.AppendChild(childele);
		}
		/// <summary>
		/// Name, mesh and binding paths compare ignoring case; sound paths and the two distances
		/// must match exactly; rotation uses Unity's Vector3 equality, which allows a tiny
		/// tolerance. Materials and effects are compared pairwise by index, so the same items in a
		/// different order do not match. As a side effect, a null entry found in this instance's
		/// material or effect list is removed from that list.
		/// </summary>
		public bool HasSameContent(ModelInfo target)
		{
			if (target == null) return false;
			if (this.childCount != target.childCount) return false;
			if (string.Compare(this.name, target.name, true) != 0) return false;
			if (string.Compare(this.meshPath, target.meshPath, true) != 0) return false;
			if (string.Compare(this.bonesInfoPath, target.bonesInfoPath, true) != 0) return false;
			if (this.layer != target.layer) return false;
			if (target.rotation_ != this.rotation_) return false;
			if (target.Attmusicpath!=this.Attmusicpath) return false;
			if (target.Hitmusicpath != this.Hitmusicpath) return false;
			if (target.farDistance != this.farDistance) return false;
			if (target.nearDistance != this.nearDistance) return false;
			if (position.Count != target.position.Count) return false;
			if (materials.Count != target.materials.Count) return false;
			if (TXeffect.Count != target.TXeffect.Count) return false;
			bool isContain = false;
			// Only key presence is checked; the bool values in the two maps may differ and the
			// models still match.
			foreach (KeyValuePair<int, bool> pos in position)
			{
				if (!target.position.TryGetValue(pos.Key, out isContain))
				{
					return false;
				}
			}

			for (int i = 0; i < materials.Count; i++)
			{
				if (materials[i] == null)
				{
					materials.RemoveAt(i);
					continue;
				}
				if (!materials[i].HasSameContent(target.materials[i])) return false;
			}
			for (int i = 0; i < TXeffect.Count; i++)
			{
				if (TXeffect[i] == null)
				{
					TXeffect.RemoveAt(i);
					continue;
				}
				if (!TXeffect[i].HasSameContent(target.TXeffect[i])) return false;
			}

			return true;
		}
		/// <summary>
		/// Materials and effects are copied through their own Clone methods rather than shared. The
		/// editRotation proxy is not copied, so the clone builds its own, bound to its own
		/// rotation_. A null source throws NullReferenceException.
		/// </summary>
		public static ModelInfo Clone(ModelInfo source)
		{
			ModelInfo ret = new ModelInfo();
			ret.name = source.name;
			ret.meshPath = source.meshPath;
			ret.bonesInfoPath = source.bonesInfoPath;
			ret.layer = source.layer;
			ret.rotation_ = source.rotation_;
			ret.Attmusicpath = source.Attmusicpath;
			ret.Hitmusicpath = source.Hitmusicpath;
			foreach (KeyValuePair<int, bool> pos in source.position)
			{
				ret.position[pos.Key] = pos.Value;
			}
			ret.resPath = source.resPath;
			// Enumerating the model itself yields its materials.
			foreach (MaterialInfo mat in source)
			{
				ret.Add(MaterialInfo.Clone(mat));
			}
			foreach (TXeffectInfo tx in source.TXeffect)
			{
				ret.Add(TXeffectInfo.Clone(tx));
			}
			ret.farDistance = source.farDistance;
			ret.nearDistance = source.nearDistance;
			return ret;
		}
		public static ModelInfo ReadXml(string resName)
		{
            // Opens the file read-only and disposes it after parsing; a missing file throws from
            // the FileStream constructor.
            using (Stream input = new FileStream(resName, FileMode.Open, FileAccess.Read))
            {
                if (input != null)
                {
                    return ReadXml(input);
                }
            }
			return null;
		}
		public static ModelInfo ReadXml(Stream input)
		{
			ModelInfo model = new ModelInfo();
			XmlDocument xmldoc = new XmlDocument();
			// With no resolver, Load does not fetch external DTDs or entities that the document
			// references.
			xmldoc.XmlResolver = null;
			xmldoc.Load(input);
			// Accepts either an XYModuleInfoItem root wrapping XYModuleInfo or a bare XYModuleInfo
			// root; if neither is present, xmlnode is null and the next line throws.
			XmlNode xmlnode = xmldoc.SelectSingleNode("XYModuleInfoItem");
			if (xmlnode == null) { xmlnode = xmldoc.SelectSingleNode("XYModuleInfo"); }
			else { xmlnode = xmlnode.SelectSingleNode("XYModuleInfo"); }
			// name, meshPath_, bonesInfoPath_, layer_, resPath_ and materials_count are required.
			// The later attributes are optional and otherwise keep the defaults: zero rotation,
			// empty sound paths, 0.5 distances.
			model.name = xmlnode.Attributes["name"].Value;
			model.meshPath = xmlnode.Attributes["meshPath_"].Value;
			model.bonesInfoPath = xmlnode.Attributes["bonesInfoPath_"].Value;
			model.layer = int.Parse(xmlnode.Attributes["layer_"].Value);
			model.resPath = xmlnode.Attributes["resPath_"].Value;
			// Only rotation_x is tested; when it is present, rotation_y and rotation_z must also
			// be present or Value throws.
			if (xmlnode.Attributes["rotation_x"] != null)
			{
				model.rotation_.x = float.Parse(xmlnode.Attributes["rotation_x"].Value);
				model.rotation_.y = float.Parse(xmlnode.Attributes["rotation_y"].Value);
				model.rotation_.z = float.Parse(xmlnode.Attributes["rotation_z"].Value);
			}
			if (xmlnode.Attributes["Attmusicpath"] != null)
			{
				model.Attmusicpath = xmlnode.Attributes["Attmusicpath"].Value;
			}
			if (xmlnode.Attributes["Hitmusicpath_"] != null)
			{
				model.Hitmusicpath = xmlnode.Attributes["Hitmusicpath_"].Value;
			}
			int matsCount = int.Parse(xmlnode.Attributes["materials_count"].Value);
			for (int i = 0; i < matsCount; i++)
			{
				model.materials.Add(MaterialInfo.ReadXml(xmlnode.ChildNodes[i]));
			}
			if (xmlnode.Attributes["TXeffect_count"] != null)
			{
				int txCount = int.Parse(xmlnode.Attributes["TXeffect_count"].Value);
				for (int j = 0; j < txCount; j++)
				{
					// Effect j is the child at matsCount + j. With 2 materials and 3 effects, the
					// effects are children 2, 3 and 4. Effects with an empty TXpath are dropped,
					// so the model may end up with fewer than txCount effects.
					TXeffectInfo tx = TXeffectInfo.ReadXml(xmlnode.ChildNodes[j + matsCount]);
					if (tx.TXpath != string.Empty)
					{
						model.TXeffect.Add(tx);
					}
				}
				matsCount += txCount;
			}
			if (xmlnode.Attributes["farDistance_"] != null)
			{
				model.farDistance = float.Parse(xmlnode.Attributes["farDistance_"].Value);
			}
			if (xmlnode.Attributes["nearDistance_"] != null)
			{
				model.nearDistance = float.Parse(xmlnode.Attributes["nearDistance_"].Value);
			}
			return model;
		}
		/// <summary>
		/// Copies only the edit and stored position, scale and rotation of each effect onto
		/// TXeffect[j], leaving every other field as it is, and returns this. TXeffect must already
		/// hold at least TXeffect_count entries in file order, or the indexer throws. If ReadXml
		/// dropped any empty-path effects, the indexes no longer line up.
		/// </summary>
		public ModelInfo Read(Stream input)
		{
			XmlDocument xmldoc = new XmlDocument();
			xmldoc.XmlResolver = null;
			xmldoc.Load(input);
			XmlNode xmlnode = xmldoc.SelectSingleNode("XYModuleInfoItem");
			if (xmlnode == null) { xmlnode = xmldoc.SelectSingleNode("XYModuleInfo"); }
			else { xmlnode = xmlnode.SelectSingleNode("XYModuleInfo"); }
			int matsCount = int.Parse(xmlnode.Attributes["materials_count"].Value);
			if (xmlnode.Attributes["TXeffect_count"] != null)
			{
				int txCount = int.Parse(xmlnode.Attributes["TXeffect_count"].Value);
				for (int j = 0; j < txCount; j++)
				{
					TXeffect[j].editposition = TXeffectInfo.ReadXml(xmlnode.ChildNodes[j + matsCount]).editposition;
					TXeffect[j].editscale = TXeffectInfo.ReadXml(xmlnode.ChildNodes[j + matsCount]).editscale;
					TXeffect[j].editRotation = TXeffectInfo.ReadXml(xmlnode.ChildNodes[j + matsCount]).editRotation;
					TXeffect[j].TXposition_ = TXeffectInfo.ReadXml(xmlnode.ChildNodes[j + matsCount]).TXposition_;
					TXeffect[j].TXscale_ = TXeffectInfo.ReadXml(xmlnode.ChildNodes[j + matsCount]).TXscale_;
					TXeffect[j].TXRotation_ = TXeffectInfo.ReadXml(xmlnode.ChildNodes[j + matsCount]).TXRotation_;
				}
				matsCount += txCount;
			}
			return this;
		}
		public static ModelInfo Create(byte[] buffer, int start, int size)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				ms.Write(buffer, start, size);
				// Rewinds after the copy; otherwise Load would start at the end of the stream and
				// find no root element.
				ms.Position = 0;
				return ReadXml(ms);
			}
		}
		/// <summary>
		/// Parses the rest of the buffer: for a 100-byte buffer and start 10, it reads 90 bytes.
		/// </summary>
		public static ModelInfo Create(byte[] buffer, int start)
		{
			return Create(buffer, start, buffer.Length - start);
		}
		List<MaterialInfo> materials_ = new List<MaterialInfo>();
		public void Add(MaterialInfo mi)
		{
			materials.Add(mi);
		}
		public void Remove(MaterialInfo mi)
		{
			materials.Remove(mi);
		}

		/// <summary>
		/// Points every material at one of two shared material files, chosen by substring. A path
		/// containing "cutoff" gets the cutout variant. One containing "cutout" is left alone.
		/// Anything else gets the plain one. Then, for each material with exactly one texture, it
		/// adds a "_SpecularMap" texture when a sibling file with "_s" exists. It returns false if
		/// any such file is missing, but still processes every material.
		/// </summary>
		public bool ChangMaterialInfo()
		{
			bool result = true;
			foreach (MaterialInfo mat in materials)
			{
				if (mat.materialPath.Contains("cutoff"))
				{
					mat.materialPath = "res\\module\\material\\charactorspecularcutout.material";
				}
				else if (mat.materialPath.Contains("cutout"))
				{
				}
				else
				{
					mat.materialPath = "res\\module\\material\\charactorspecular.material";
				}
				if (mat.TextureCount == 1)
				{
					// Inserts "_s" before the last four characters, so "tex\\body.png" becomes
					// "tex\\body_s.png". A path shorter than four characters makes Insert throw.
					string Path = mat.textureInfo[0].texturePath.Insert(mat.textureInfo[0].texturePath.Length - 4, "_s");
					// A relative path is resolved against the process's current directory.
					if (File.Exists(Path))
					{
						TextureInfo textureInfo = new TextureInfo();
						textureInfo.settingName = "_SpecularMap";
						textureInfo.texturePath = Path;
						mat.Add(textureInfo);
					}
					else
					{
						result = false;
					}
				}
			}
			return result;
		}

		public void Add(TXeffectInfo ti)
		{
			TXeffect.Add(ti);
		}
		public void Remove(TXeffectInfo mi)
		{
			TXeffect.Remove(mi);
		}
		/// <summary>
		/// True when the slot key is present, whatever bool value is stored for it.
		/// </summary>
		public bool ContainPos(int pos)
		{
			return position.ContainsKey(pos);
		}
	}
}
