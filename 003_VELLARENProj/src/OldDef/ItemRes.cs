/*
 * Saves an item's model resource list to binary or XML and loads it back from XML. ModelInfoItem
 * sets the output formats: the binary form is the subclass's own fields, then childCount as an
 * int, then the children. The XML form is an XYModuleInfoItem root that carries childCount, with
 * the subclass's element beneath it. ItemResInfo holds a lowercased name and a list of ModelInfo
 * entries, each with a resource path, a layer and a set of position keys. ReadXml turns each entry
 * into a ModelConfig with a bit mask in NewModels and leaves module empty, while ReadXmlEditor
 * loads each entry's own ModelInfo file into module, and of the two lists only module is written,
 * compared or cloned.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using System.Xml;
using GALREDEX.MapBase;
using UnityEngine;

namespace OldDef
{
    /// <summary>
    /// Base for items that can be written as binary or XML; subclasses supply their own fields,
    /// their children and the child count that sits between the two in the binary form.
    /// </summary>
    public abstract class ModelInfoItem
    {
        public abstract int childCount
        {
            get;
        }

        [System.ComponentModel.Browsable(false)]
        public abstract bool isValid
        {
            get;
        }

        protected abstract void WriteSelf(System.IO.BinaryWriter bw);

        protected abstract void WriteChildren(System.IO.BinaryWriter bw);

        public abstract void WriteXml(System.Xml.XmlElement xmlelem, System.Xml.XmlDocument xmldoc);

        /// <summary>
        /// Readers of the binary form depend on this order: own fields, then the child count as a
        /// 4-byte int, then that many children. For ItemResInfo the count is 0 and WriteChildren
        /// writes nothing, so the output ends with four zero bytes.
        /// </summary>
        public void Write(System.IO.BinaryWriter bw)
        {
            this.WriteSelf(bw);
            bw.Write(this.childCount);
            this.WriteChildren(bw);
        }

        public void Write(string filename)
        {
            this.Write(filename, System.IO.FileMode.Create);
        }

        /// <summary>
        /// The file is opened write-only and shared for reading; with FileMode.Create an existing
        /// file is truncated, and other modes follow FileStream's rules.
        /// </summary>
        public void Write(string filename, System.IO.FileMode fm)
        {
            using (System.IO.FileStream fs = new System.IO.FileStream(filename, fm, System.IO.FileAccess.Write, System.IO.FileShare.Read))
            {
                this.Write(fs);
            }
        }

        /// <summary>
        /// Disposing the BinaryWriter also closes the passed stream, so callers cannot keep writing
        /// to it afterwards.
        /// </summary>
        public void Write(System.IO.Stream output)
        {
            using (System.IO.BinaryWriter bw = new System.IO.BinaryWriter(output))
            {
                this.Write(bw);
            }
        }

        public void WriteXml(string filename)
        {
            using (System.IO.FileStream fs = new System.IO.FileStream(filename, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read))
            {
                this.WriteXml(fs);
            }
        }

        /// <summary>
        /// The root element gets childCount before the subclass appends its own element under it.
        /// The stream is left open, which ToBytesXml relies on to read the bytes back.
        /// </summary>
        public void WriteXml(System.IO.Stream sm)
        {
            System.Xml.XmlDocument xmldoc = new XmlDocument();
            System.Xml.XmlDeclaration xmldecl = xmldoc.CreateXmlDeclaration("1.0", "unicode", null);
            xmldoc.AppendChild(xmldecl);
            System.Xml.XmlElement xmlelem = xmldoc.CreateElement("", "XYModuleInfoItem", "");
            xmldoc.AppendChild(xmlelem);

            xmlelem.SetAttribute("childCount", this.childCount.ToString());
            this.WriteXml(xmlelem, xmldoc);
            xmldoc.Save(sm);
        }

        public byte[] ToBytes()
        {
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            using (System.IO.BinaryWriter writer = new System.IO.BinaryWriter(ms))
            {
                this.Write(writer);
                // MemoryStream.ToArray still returns the written bytes after the stream is closed,
                // so the copy below is complete.
                ms.Close();
                return ms.ToArray();
            }
        }

        public byte[] ToBytesXml()
        {
            MemoryStream ms = new MemoryStream();
            {
                this.WriteXml(ms);
                return ms.ToArray();
            }
        }

    }
    public class ItemResInfo : ModelInfoItem
    {
        /// <summary>
        /// No child items; all content is written by WriteSelf.
        /// </summary>
        public override int childCount
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// An empty module list counts as valid.
        /// </summary>
        public override bool isValid
        {
            get
            {
                foreach (ModelInfo s in this.module)
                {
                    if (!s.isValid)
                        return false;
                }
                return true;
            }
        }

        private string name_ = string.Empty;
        private string resourcePath_ = string.Empty;
        /// <summary>
        /// 装备名称
        /// </summary>
        public string name
        {
            get { return name_; }
            // Stored names are always lowercase; a null value throws here.
            set { name_ = value.ToLower(); }
        }

        public string resourcePath
        {
            get
            {
                // Set only by the path-based ReadXml and ReadXmlEditor, to the path that was read;
                // otherwise empty.
                return this.resourcePath_;
            }
        }

        private readonly List<ModelInfo> module_ = new List<ModelInfo>();
        public List<ModelInfo> module
        {
            get
            {
                return this.module_;
            }
        }

        /// <summary>
        /// Filled only by ReadXml(Stream); not written, compared or copied by Clone.
        /// </summary>
        public  List<ZalbeVik.Equip.ModelConfig> NewModels =new List<ZalbeVik.Equip.ModelConfig>();

        /// <summary>
        /// Per entry: resource path, layer, position count, then each position key; the bool values
        /// are not stored, only the keys.
        /// </summary>
        protected override void WriteSelf(System.IO.BinaryWriter bw)
        {
            bw.Write(this.name);
            bw.Write(this.module.Count);
            foreach (ModelInfo item in this.module)
            {
                bw.Write(item.resPath);
                bw.Write(item.layer);
                bw.Write(item.position.Count);
                foreach (KeyValuePair<int, bool> p in item.position)
                {
                    bw.Write(p.Key);
                }
            }
        }

        protected override void WriteChildren(System.IO.BinaryWriter bw)
        {
        }

        /// <summary>
        /// Element and attribute names here, including the "moudle_count" spelling, must match what
        /// the readers look up. Each position's value is written, but the readers use only its key.
        /// </summary>
        public override void WriteXml(System.Xml.XmlElement xmlelem, XmlDocument xmldoc)
        {
            System.Xml.XmlElement xmlel = xmldoc.CreateElement("", "XYItemResInfo", "");//子节点释放资源
            xmlelem.AppendChild(xmlel);
            xmlel.SetAttribute("name", this.name);
            xmlel.SetAttribute("moudle_count", this.module.Count.ToString());
            foreach (ModelInfo item in module)
            {
                System.Xml.XmlElement xmleItem = xmldoc.CreateElement("", "XYModuleInfo", "");
                xmlel.AppendChild(xmleItem);
                xmleItem.SetAttribute("resPath", item.resPath);
                xmleItem.SetAttribute("layer", item.layer.ToString());
                xmleItem.SetAttribute("positioncount", item.position.Count.ToString());
                foreach (KeyValuePair<int, bool> p in item.position)
                {
                    System.Xml.XmlElement xmlPosition = xmldoc.CreateElement("", "position", "");
                    xmleItem.AppendChild(xmlPosition);
                    xmlPosition.SetAttribute("key", p.Key.ToString());
                    xmlPosition.SetAttribute("value", p.Value.ToString());
                }
            }
        }

        /// <summary>
        /// Entries are compared pairwise by index, so the same entries in another order count as
        /// different. A null entry in this list is skipped, and the name comparison ignores case.
        /// </summary>
        public bool HasSameContent(ItemResInfo target)
        {
            if (target == null)
            {
                return false;
            }
            if (string.Compare(this.name, target.name, true) != 0)
            {
                return false;
            }
            if (target.module.Count != this.module.Count)
            {
                return false;
            }
            for (int i = 0; i < this.module.Count; ++i)
            {
                if (this.module[i] == null)
                {
                    continue;
                }
                if (this.module[i].layer != target.module[i].layer)
                {
                    return false;
                }
                if (!this.module[i].HasSameContent(target.module[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// NewModels and resourcePath are not copied; a null source throws.
        /// </summary>
        public static ItemResInfo Clone(ItemResInfo source)
        {
            ItemResInfo dir = new ItemResInfo();
            dir.name = source.name;
            for (int i = 0; i < source.module.Count; i++)
            {
                dir.module.Add(ModelInfo.Clone(source.module[i]));
            }
            return dir;
        }

        public static ItemResInfo ReadXmlInGame(string resName)
        {
            return ItemResInfo.ReadXml(resName);
        }


        public static ItemResInfo ReadXml(string resName)
        {
            using (System.IO.Stream input = new System.IO.FileStream(resName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                if (input != null)
                {
                    ItemResInfo info = ReadXml(input);
                    // resourcePath is set only when parsing returns an object.
                    if(info!=null)
                     info . resourcePath_ = resName;
                    return info;
                }
            }
            return null;
        }
        public static ItemResInfo ReadXmlEditor(string resName)
        {
            using (System.IO.Stream input = new System.IO.FileStream(resName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                if (input != null)
                {
                    ItemResInfo info = ReadXmlEditor(input);
                    if (info != null)
                        info.resourcePath_ = resName;
                    return info;
                }
            }
            return null;
        }

        public static ItemResInfo ReadXml(System.IO.Stream input)
        {
            ItemResInfo info = new ItemResInfo();
            XmlDocument xmldoc = new XmlDocument();
            // With no resolver, external entities and DTDs named by the document are not fetched.
            xmldoc.XmlResolver = null;
            xmldoc.Load(input);
            System.Xml.XmlNode xmlnode;
            //所属模型对像和其它对像
            XmlNode tempxmlnode = xmldoc.SelectSingleNode("XYModuleInfoItem");

            // Accepts both the wrapped layout written by WriteXml and a bare XYItemResInfo root.
            if (tempxmlnode == null)
            {
                xmlnode = xmldoc.SelectSingleNode("XYItemResInfo");
            }
            else
            {
                xmlnode = tempxmlnode.SelectSingleNode("XYItemResInfo");
            }

            info.name = xmlnode.Attributes["name"].Value;
            int moduleCount = int.Parse(xmlnode.Attributes["moudle_count"].Value);
            // Module elements are read by child index, so the i-th child node must be the i-th
            // module; a moudle_count larger than the number of children throws.
            for (int i = 0; i < moduleCount; i++)
            {
                 string strRes = xmlnode.ChildNodes[i].Attributes["resPath"].Value;
                 ZalbeVik.Equip.ModelConfig mmf = new ZalbeVik.Equip.ModelConfig();
                 mmf.ModelPath = strRes;
                mmf.Layer = int.Parse(xmlnode.ChildNodes[i].Attributes["layer"].Value);
                int posCount = int.Parse(xmlnode.ChildNodes[i].Attributes["positioncount"].Value);
                for (int j = 0; j < posCount; j++)
                {
                    int key = int.Parse(xmlnode.ChildNodes[i].ChildNodes[j].Attributes["key"].Value);
                    // Each key sets one bit: keys 0 and 3 give 1 | 8 = 9. C# keeps only the low
                    // five bits of an int shift count, so key 33 sets the same bit as key 1.
                    mmf.Mask |= 1 << key;
                }
                info.NewModels.Add(mmf);
            }

            return info;
        }

        public static ItemResInfo ReadXmlEditor(System.IO.Stream input)
        {
            ItemResInfo info = new ItemResInfo();
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            xmldoc.Load(input);
            System.Xml.XmlNode xmlnode;
            //所属模型对像和其它对像
            XmlNode tempxmlnode = xmldoc.SelectSingleNode("XYModuleInfoItem");

            if (tempxmlnode == null)
            {
                xmlnode = xmldoc.SelectSingleNode("XYItemResInfo");
            }
            else
            {
                xmlnode = tempxmlnode.SelectSingleNode("XYItemResInfo");
            }

            info.name = xmlnode.Attributes["name"].Value;
            int moduleCount = int.Parse(xmlnode.Attributes["moudle_count"].Value);
            for (int i = 0; i < moduleCount; i++)
            {
                string strRes = xmlnode.ChildNodes[i].Attributes["resPath"].Value;
                // resPath is itself a file path: the entry's own ModelInfo is loaded from it, and
                // the layer and position keys read here then overwrite what that file gave.
                ModelInfo mmf = ModelInfo.ReadXml(strRes);
                info.module.Add(mmf);
                info.module[i].layer = int.Parse(xmlnode.ChildNodes[i].Attributes["layer"].Value);
                int posCount = int.Parse(xmlnode.ChildNodes[i].Attributes["positioncount"].Value);
                for (int j = 0; j < posCount; j++)
                {
                    int key = int.Parse(xmlnode.ChildNodes[i].ChildNodes[j].Attributes["key"].Value);
                    // Positions are rebuilt as key to true, whatever value was written.
                    info.module[i].position[key] = true;
                }
            }

            return info;
        }



        /// <summary>
        /// Returns the first key enumerated from the single entry's positions; -1 when there is not
        /// exactly one entry or it has no positions.
        /// </summary>
        public int GetPositionKey()
        {
            if (this.module == null)
            {
                return -1;
            }
            if (this.module.Count != 1)
            {
                return -1;
            }
            if (this.module[0].position == null)
            {
                return -1;
            }
            foreach (KeyValuePair<int, bool> kvp in this.module[0].position)
            {
                return kvp.Key;
            }
            return -1;
        }

        public void Remove(int i)
        {
            // An index outside the list throws ArgumentOutOfRangeException.
            this.module.RemoveAt(i);
        }
    }
}
