// Stand-in for GH_IO.dll, Grasshopper's archive format: named, indexed items and chunks, kept as XML.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace GH_IO.Serialization
{
    public interface GH_IWriter
    {
        void SetInt32(string itemName, int itemValue);
        void SetString(string itemName, int itemIndex, string itemValue);
        GH_IWriter CreateChunk(string name, int index);
    }

    public interface GH_IReader
    {
        bool ItemExists(string itemName);
        int GetInt32(string itemName);
        string GetString(string itemName, int itemIndex);
        GH_IReader FindChunk(string name, int index);
    }

    /// <summary>One chunk of an archive; an item or child chunk without an index has index -1.</summary>
    public class GH_Chunk : GH_IWriter, GH_IReader
    {
        private readonly Dictionary<(string Name, int Index), string> items = new Dictionary<(string, int), string>();
        private readonly Dictionary<(string Name, int Index), GH_Chunk> chunks = new Dictionary<(string, int), GH_Chunk>();

        public GH_Chunk(string name, int index = -1)
        {
            Name = name;
            Index = index;
        }

        public string Name { get; }
        public int Index { get; }

        public void SetInt32(string itemName, int itemValue) => items[(itemName, -1)] = itemValue.ToString(CultureInfo.InvariantCulture);
        public void SetString(string itemName, int itemIndex, string itemValue) => items[(itemName, itemIndex)] = itemValue;
        public GH_IWriter CreateChunk(string name, int index) => chunks[(name, index)] = new GH_Chunk(name, index);

        public bool ItemExists(string itemName) => items.ContainsKey((itemName, -1));
        public int GetInt32(string itemName) => int.Parse(items[(itemName, -1)], CultureInfo.InvariantCulture);
        public string GetString(string itemName, int itemIndex) => items[(itemName, itemIndex)];
        public GH_IReader FindChunk(string name, int index) => chunks.TryGetValue((name, index), out var chunk) ? chunk : null;

        internal XElement ToXml() => new XElement("chunk", new XAttribute("name", Name), new XAttribute("index", Index),
            items.Select(i => new XElement("item", new XAttribute("name", i.Key.Name), new XAttribute("index", i.Key.Index), i.Value)),
            chunks.Values.Select(c => c.ToXml()));

        internal static GH_Chunk FromXml(XElement xml)
        {
            var chunk = new GH_Chunk((string)xml.Attribute("name"), (int)xml.Attribute("index"));
            foreach (var item in xml.Elements("item"))
                chunk.items[((string)item.Attribute("name"), (int)item.Attribute("index"))] = item.Value;
            foreach (var child in xml.Elements("chunk").Select(FromXml))
                chunk.chunks[(child.Name, child.Index)] = child;
            return chunk;
        }
    }

    /// <summary>A document file: one top-level chunk, written to and read from XML.</summary>
    public class GH_Archive
    {
        public GH_Chunk GetRootNode { get; private set; }

        public GH_Chunk CreateTopLevelNode(string name) => GetRootNode = new GH_Chunk(name);

        public bool WriteToFile(string path, bool overwrite, bool createBackup)
        {
            // The overwrite and createBackup flags are ignored here and an existing file is always
            // replaced, whereas Grasshopper's archive honours both; the XML is this stub's own
            // layout, not Grasshopper's file format.
            GetRootNode.ToXml().Save(path);
            return true;
        }

        public bool ReadFromFile(string path)
        {
            // Only XML in this stub's own layout can be read here.
            GetRootNode = GH_Chunk.FromXml(XElement.Load(path));
            return true;
        }
    }
}
