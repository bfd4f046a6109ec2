// Stand-in fuer das Framework des Konfigurators (de.oblavio_ha.*), das der Konfigurator mitbringt
// und das hier nicht zu haben ist: Plug-in-Schnittstelle, Eingabefelder, Links, Kindelemente,
// Drag and Drop. Nur die Teile, die das Plug-in aufruft.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using de.oblavio_ha.config_net.data;

namespace de.oblavio_ha.config_framework
{
    public interface IPlugin
    {
        void Init(string defaultLang, XmlReader xml, CPluginImageManager imageManager);
        void LoadFromArray(byte[] data);
        void SaveToArray(out byte[] data);
        void GetLinks(ref List<CPluginLink> links);
        CPluginListItems GetChilds();
        void OnSelectChild(CPluginListItem child, CGridFields fields);
        CPluginListItem CreateChild();
        bool DeleteChild(CPluginListItem child);
        void OnItemChanged(CHsBase item, ItemChangedTypes type);
        bool Validate(ref List<CPluginErrorItem> errors);
        void Free();
        void MoveChildUp(CPluginListItem child);
        void MoveChildDown(CPluginListItem child);
        void OnSelectNode(CGridFields fields);
        void OnGridChanged();
        bool CanAddChilds();
        bool CanDeleteChilds();
        bool CanMoveChilds();
        bool CanDrop(DragDropDestination destination, CHsBase item, int fieldID);
        void DropOverGrid(CHsBase item, int fieldID);
        CPluginListItem DropOverList(CHsBase item);
    }

    public class CPluginImageManager
    {
    }

    public class CPluginErrorItem
    {
    }

    public enum ItemChangedTypes
    {
        ADDED
    }

    public enum DragDropDestination
    {
        GRID,
        LIST
    }

    // Die Sprachtabellen des Konfigurators gibt es hier nicht: der Schluessel ohne '#' ist der Text.
    public class CQConfigFramework
    {
        public string Translate(string key)
        {
            return key == null ? null : key.TrimStart('#');
        }

        public void LogError(string text)
        {
            Console.Error.WriteLine("ERROR " + text);
        }
    }

    public static class CQConfig
    {
        public static readonly CQConfigFramework FW = new CQConfigFramework();
    }

    // Eingabefeld im Grid, gebunden an die Eigenschaft 'propertyName' seines Besitzers
    public class CGridFieldStandard
    {
        private readonly object owner;
        private readonly PropertyInfo property;

        public CGridFieldStandard(int id, string caption, string info, object owner, string propertyName)
        {
            Caption = caption;
            this.owner = owner;
            property = owner.GetType().GetProperty(propertyName);
        }

        public string Caption { get; private set; }

        public string Value
        {
            get { return (string)property.GetValue(owner); }
            set { property.SetValue(owner, value); }
        }
    }

    public class CGridFields
    {
        public List<CGridFieldStandard> Fields { get; } = new List<CGridFieldStandard>();
        public string HelpTopic { get; set; }
    }

    public class CPluginLink
    {
    }

    // Link auf ein Objekt des Konfigurators
    public class CPluginLinkCObject : CPluginLink
    {
    }

    public class CPluginListItem
    {
        public CPluginListItem(int index, object tag)
        {
            Tag = tag;
        }

        public object Tag { get; private set; }
    }

    public class CPluginListItems
    {
        public bool Sort { get; set; }
        public List<CPluginListItem> Items { get; } = new List<CPluginListItem>();
    }
}

namespace de.oblavio_ha.config_net.data
{
    using de.oblavio_ha.config_framework;

    // Objekt aus dem Baum des Konfigurators
    public class CHsBase
    {
        public CHsBase(int itemType, string name)
        {
            ItemType = itemType;
            Name = name;
        }

        public int ItemType { get; private set; }
        public string Name { get; private set; }
    }

    // Kindelement eines Plug-ins: verweist auf das Objekt, das auf das Grid gezogen wurde
    public class CBaseItem
    {
        private readonly CHsBase item;
        private readonly CPluginLinkCObject link = new CPluginLinkCObject();

        public CBaseItem(CHsBase item)
        {
            this.item = item;
        }

        public void GetLinks(ref List<CPluginLink> links)
        {
            links.Add(link);
        }

        public void AppendFields(CGridFields fields)
        {
            fields.Fields.Add(new CGridFieldStandard(0, CQConfig.FW.Translate("#name"), "", item, "Name"));
        }
    }
}

namespace de.oblavio_ha.config_net.data.type
{
    public enum COFormatType
    {
        NONE
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class COType : Attribute
    {
        public COType(COFormatType format)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class Validation : Attribute
    {
        public enum Level
        {
            NONE
        }

        public Validation(Level level)
        {
        }
    }
}

namespace de.oblavio_ha.config_net.utils
{
    using de.oblavio_ha.config_net.data;

    public static class DragDropUtils
    {
        public static bool CheckDropTarget(List<CBaseItem> items, CHsBase item, int fieldID)
        {
            return item != null;
        }

        public static void DropOverGrid(List<CBaseItem> items, CHsBase item, int fieldID)
        {
            if (CheckDropTarget(items, item, fieldID))
            {
                items.Add(new CBaseItem(item));
            }
        }
    }
}
