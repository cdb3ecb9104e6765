/*
 * Describes an enchantment volume, a centre, a rotation and three extents, for editing in a
 * property grid and saving as XML. The centre and rotation live in plain Vector3 fields that the
 * XML methods read and write, while the grid shows them through XYVector3 wrappers built lazily
 * from this object and the field's name. WriteXml emits one FMeffectInfo element with nine
 * attributes and ReadXml parses the same names back.
 */
using System.ComponentModel;

namespace OldDef
{
    /// <summary>
    /// ExpandableObjectConverter lets a property grid expand this object and show its properties.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class FMeffectInfo
    {
        /// <summary>
        /// Read and written directly by the XML methods; editcenter is the editing view onto it.
        /// </summary>
        public UnityEngine.Vector3 FMcenter_ = UnityEngine.Vector3.zero;
        private XYVector3 editcenter_;
        [CategoryAttribute("附魔中心点")]
        [DescriptionAttribute("直接修改即可")]
        public XYVector3 editcenter
        {
            get
            {
                // Built on first read; a setter call replaces it, and setting null makes the next
                // read build a fresh one.
                if (editcenter_ == null)
                    editcenter_ = new XYVector3(this, "FMcenter_");
                return editcenter_;
            }
            set
            {
                editcenter_ = value;
            }
        }
        public UnityEngine.Vector3 FMRotation_ = UnityEngine.Vector3.zero;
        private XYVector3 editRotation_;
        [CategoryAttribute("附魔的旋转角度")]
        [DescriptionAttribute("相对装备旋转，直接修改即可")]
        public XYVector3 editRotation
        {
            get
            {
                if (editRotation_ == null)
                    editRotation_ = new XYVector3(this, "FMRotation_");
                return editRotation_;
            }
            set
            {
                editRotation_ = value;
            }
        }

        private float length_;
        /// <summary>
        /// 以editcenter_为中心的z方向偏移半径
        /// </summary>
        [CategoryAttribute("附魔范围的长度值")]
        [DescriptionAttribute("以editcenter_为中心的z方向偏移半径，直接修改即可")]
        public float length
        {
            get { return length_; }
            set { length_ = value; }
        }
        private float width_;
        /// <summary>
        /// 以editcenter_为中心的x方向偏移半径
        /// </summary>
        [CategoryAttribute("附魔范围的宽度值")]
        [DescriptionAttribute("以editcenter_为中心的x方向偏移半径，直接修改即可")]
        public float width
        {
            get { return width_; }
            set { width_ = value; }
        }
        private float high_;
        /// <summary>
        /// 以editcenter_为中心的Y方向偏移半径
        /// </summary>
        [CategoryAttribute("附魔范围的高度值")]
        [DescriptionAttribute("以editcenter_为中心的Y方向偏移半径，直接修改即可")]
        public float high
        {
            get { return high_; }
            set { high_ = value; }
        }

        public void WriteXml(System.Xml.XmlElement xmlelem, System.Xml.XmlDocument xmldoc)
        {
            // The attribute names here must match those ReadXml looks up.
            System.Xml.XmlElement xmlel = xmldoc.CreateElement("", "FMeffectInfo", "");//子节点释放资源
            // Numbers use ToString and are read back with float.Parse, both following the current
            // culture, so writer and reader need matching decimal separators.
            xmlel.SetAttribute("FMcenter_x", this.FMcenter_.x.ToString());
            xmlel.SetAttribute("FMcenter_y", this.FMcenter_.y.ToString());
            xmlel.SetAttribute("FMcenter_z", this.FMcenter_.z.ToString());
            xmlel.SetAttribute("FMRotation_x", this.FMRotation_.x.ToString());
            xmlel.SetAttribute("FMRotation_y", this.FMRotation_.y.ToString());
            xmlel.SetAttribute("FMRotation_z", this.FMRotation_.z.ToString());
            xmlel.SetAttribute("length_", this.length_.ToString());
            xmlel.SetAttribute("width_", this.width_.ToString());
            xmlel.SetAttribute("high_", this.high_.ToString());
            xmlelem.AppendChild(xmlel);
        }

        public static FMeffectInfo ReadXml(System.Xml.XmlNode xmlnode, System.Xml.XmlDocument xmldoc)
        {
            FMeffectInfo info = new FMeffectInfo();

            // With no node the search starts at the document, expecting FMeffectInfo as root; with
            // a node only a direct child is taken, and a missing child yields an all-zero default.
            if (xmlnode == null) xmlnode = xmldoc.SelectSingleNode("FMeffectInfo");
            else
            {
                xmlnode = xmlnode.SelectSingleNode("FMeffectInfo");
                if (xmlnode == null) return info;
            }

            // Only the x attribute is tested; its y and z partners are read without a check, so
            // each group is expected whole.
            if (xmlnode.Attributes["FMcenter_x"] != null)
            {
                info.FMcenter_.x = float.Parse(xmlnode.Attributes["FMcenter_x"].Value);
                info.FMcenter_.y = float.Parse(xmlnode.Attributes["FMcenter_y"].Value);
                info.FMcenter_.z = float.Parse(xmlnode.Attributes["FMcenter_z"].Value);
            }

            if (xmlnode.Attributes["FMRotation_x"] != null)
            {
                info.FMRotation_.x = float.Parse(xmlnode.Attributes["FMRotation_x"].Value);
                info.FMRotation_.y = float.Parse(xmlnode.Attributes["FMRotation_y"].Value);
                info.FMRotation_.z = float.Parse(xmlnode.Attributes["FMRotation_z"].Value);
            }

            if (xmlnode.Attributes["length_"] != null)
            {
                info.length_ = float.Parse(xmlnode.Attributes["length_"].Value);
                info.width_ = float.Parse(xmlnode.Attributes["width_"].Value);
                info.high_ = float.Parse(xmlnode.Attributes["high_"].Value);
            }

            return info;
        }
    }
}
