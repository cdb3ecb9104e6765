using System.Collections.Generic;
using System.IO;
using System.Xml;

/// <summary>
/// 资源列表（远端列表、包内列表、本地 res/fileinfo.xml）：每个资源文件的路径、版本、是否已删除。
/// XML 形如 &lt;ResourceList&gt;&lt;Item Path="res/ui/FrontAsset.ui" Version="3" Deleted="false" /&gt;...&lt;/ResourceList&gt;。
/// </summary>
public class XmlResourceList
{
    public class Item
    {
        public string Path;
        public int Version;
        public bool Deleted;
    }

    private readonly List<Item> Items_ = new List<Item>();
    private readonly Dictionary<string, Item> ItemDir_ = new Dictionary<string, Item>();

    public int GetCount()
    {
        return Items_.Count;
    }

    public Item[] GetAllItems()
    {
        return Items_.ToArray();
    }

    // 按路径取（不分大小写），没有为 null
    public Item GetItem(string path)
    {
        Item item = null;
        ItemDir_.TryGetValue(path.ToLower(), out item);
        return item;
    }

    // 某一类资源：扩展名为 ext 的全部资源（如 "ui"）
    public Item[] FindItem(string ext)
    {
        List<Item> result = new List<Item>();
        string suffix = "." + ext.ToLower();
        foreach (Item item in Items_)
        {
            if (item.Path.ToLower().EndsWith(suffix))
                result.Add(item);
        }
        return result.ToArray();
    }

    // 加入或替换同路径的一项
    public void AddToItems(Item item)
    {
        Item exists = GetItem(item.Path);
        if (exists != null)
            Items_.Remove(exists);
        Items_.Add(item);
        ItemDir_[item.Path.ToLower()] = item;
    }

    public void ReadFromXml(string xml)
    {
        Items_.Clear();
        ItemDir_.Clear();
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(xml);
        foreach (XmlNode node in doc.DocumentElement.ChildNodes)
        {
            if (node.Name != "Item")
                continue;
            Item item = new Item();
            item.Path = node.Attributes["Path"].Value;
            item.Version = node.Attributes["Version"] != null ? int.Parse(node.Attributes["Version"].Value) : 0;
            item.Deleted = node.Attributes["Deleted"] != null && bool.Parse(node.Attributes["Deleted"].Value);
            AddToItems(item);
        }
    }

    public void Save(string path)
    {
        XmlDocument doc = new XmlDocument();
        XmlElement root = doc.CreateElement("ResourceList");
        doc.AppendChild(root);
        foreach (Item item in Items_)
        {
            XmlElement node = doc.CreateElement("Item");
            node.SetAttribute("Path", item.Path);
            node.SetAttribute("Version", item.Version.ToString());
            node.SetAttribute("Deleted", item.Deleted ? "true" : "false");
            root.AppendChild(node);
        }
        File.WriteAllText(path, doc.OuterXml);
    }
}
