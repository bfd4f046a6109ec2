using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using de.oblavio_ha.config_framework;
using de.oblavio_ha.config_net.data;
using de.oblavio_ha.config_net.data.type;
using de.oblavio_ha.config_net.utils;

namespace hs_config_solvavia
{
    /// <summary>
    /// Plugin instance with one IP address setting, shown on its own node, and an ordered list of
    /// child items that the child, link and drag-and-drop calls work on.
    /// </summary>
    public class ConfigSolvavia : IPlugin
    {
        private CGridFieldStandard ipAddressField;
       
        private List<CBaseItem> items = new List<CBaseItem>();

        /// <summary>
        /// Kept when LoadFromArray gets null data. A loaded root element without an ipAddress
        /// attribute sets it to null instead.
        /// </summary>
        private string ipAddress = "192.168.0.92";
        public string IPAddress
        {
            get { return ipAddress; }
            set { ipAddress = value; }
        }
        [COType(COFormatType.NONE)]
        [Validation(Validation.Level.NONE)]
        public CPluginLinkCObject ConfigChanged { get; set; }


        /// <summary>
        /// Wird einmalig beim Anlegen der Instanz m Configurator aufgerufen 
        /// </summary>
        /// <param name="defaultLang"></param>
        /// <param name="xml"></param>
        /// <param name="imageManager"></param>
        public void Init(string defaultLang, XmlReader xml, CPluginImageManager imageManager)
        {
            ConfigChanged = new CPluginLinkCObject();
            // The property is passed by its name, so renaming IPAddress requires changing this
            // string as well.
            ipAddressField = new CGridFieldStandard(1001, CQConfig.FW.Translate("#1-27.ipaddress"), CQConfig.FW.Translate("#1-27.ipaddress.info"), this, "IPAddress");
        }

        /// <summary>
        /// Wird beim Laden der zugehörigen Daten der Instanz im Configurator aufgerufen 
        /// </summary>
        /// <param name="data">Zu ladende Daten</param>
        public void LoadFromArray(byte[] data)
        {
            // Null data leaves the current IP address untouched.
            if (data == null)
            {
                return;
            }
            try
            {
                using (MemoryStream input = new MemoryStream(data))
                {
                    using (XmlReader reader = XmlReader.Create(input))
                    {
                        // MoveToContent skips the XML declaration, so GetAttribute reads the root
                        // element that SaveToArray writes. The root's name is not checked.
                        reader.MoveToContent();
                        IPAddress = reader.GetAttribute("ipAddress");
                        // Any child content is read and discarded. Only the root attribute is
                        // used.
                        if (!reader.IsEmptyElement)
                        {
                            while (reader.Read())
                            {
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Errors are logged and not rethrown. A failure before GetAttribute leaves the IP
                // address unchanged.
                CQConfig.FW.LogError("LoadFromArray: " + exception.Message);
            }
        }

        /// <summary>
        /// Wird beim Speichern der zugehörigen Daten der Instanz im Configurator aufgerufen 
        /// </summary>
        /// <param name="data">Datenarray in welches geschrieben werden kann</param>
        public void SaveToArray(out byte[] data)
        {

            try
            {
                using (MemoryStream output = new MemoryStream())
                {
                    // The writer's using block has to close before ToArray runs. Otherwise
                    // buffered output, including the end tag, could be missing from the array.
                    using (XmlWriter writer = XmlWriter.Create(output))
                    {
                        writer.WriteStartElement("project");
                        writer.WriteAttributeString("ipAddress", IPAddress);
                        writer.WriteEndElement(); //project
                        writer.Flush();
                    }
                    data = output.ToArray();
                }
            }
            catch (Exception exception)
            {
                CQConfig.FW.LogError("SaveToArray: " + exception.Message);
                // The caller gets null on failure. LoadFromArray ignores null, so a failed save
                // reloads with whatever IP address is set at that time.
                data = null;
            }
        }

        /// <summary>
        /// Wird aufgerufen wenn nach allen Links mit der entsprechenden Instanz-CHS-PATH-Identifikation gesucht wird. 
        /// </summary>
        /// <param name="links">Gefundene Links ergänzen</param>
        public void GetLinks(ref List<CPluginLink> links)
        {
            // ConfigChanged is null only before Init has run.
            if (ConfigChanged != null)
            {
                links.Add(ConfigChanged);
            }
            foreach (CBaseItem item in this.items)
            {
                item.GetLinks(ref links);
            }
        }

        /// <summary>
        /// Liste von Kindelementen, welche ein Tag (Objekt) und ein Subtag beinhalten
        /// </summary>
        /// <returns></returns>
        public CPluginListItems GetChilds()
        {
            CPluginListItems items = new CPluginListItems();
            // With sorting off, the displayed order matches the items list, so MoveChildUp and
            // MoveChildDown show their effect.
            items.Sort = false;
            for (int i = 0; i < this.items.Count; i++)
            {
                items.Items.Add(new CPluginListItem(i, this.items[i]));
            }
            return items;
        }

        /// <summary>
        /// Wird aufgerufen um die Detaileinstellungen für das Kindelement zu setzen. 
        /// </summary>
        /// <param name="child">Gewähltes Unterelement</param>
        /// <param name="fields">Anzeigeelement, welches Felder enthält</param>
        public void OnSelectChild(CPluginListItem child, CGridFields fields)
        {
            // Tags of any other type are ignored.
            if (child.Tag is CBaseItem)
            {
                (child.Tag as CBaseItem).AppendFields(fields);
            }
        }

        /// <summary>
        /// Wird aufgerufen um ein Kindelement hinzuzufügen.
        /// </summary>
        /// <returns>Neues Kindelement</returns>
        public CPluginListItem CreateChild()
        {
            return null;
        }

        /// <summary>
        /// Wird aufgerufen um ein Kindelement zu löschen.
        /// </summary>
        /// <param name="child">Zu löschendes Kindelement</param>
        /// <returns>Löschung erfolgreich</returns>
        public bool DeleteChild(CPluginListItem child)
        {
            if ((child == null) || (child.Tag == null))
            {
                return false;
            }
            // A tag that is not a CBaseItem becomes null here, and removing it finds nothing
            // unless the list holds null.
            CBaseItem item = child.Tag as CBaseItem;
            return items.Remove(item);
        }

        /// <summary>
        /// Wird aufgerufen um mitzuteilen, dass im Baum ein Element hinzugefügt wurde 
        /// </summary>
        /// <param name="item"></param>
        /// <param name="type"></param>
        public void OnItemChanged(CHsBase item, ItemChangedTypes type)
        {
        }

        /// <summary>
        /// Wird aufgerufen um alle Einstellungen auf Gültigkeit zu prüfen.
        /// </summary>
        /// <param name="errors">Liste der Fehler die bei der Validierung aufgetreten sind</param>
        /// <returns>Erfolgreich, bei fehlenden oder falschen Einstellungen nicht mehr true</returns>
        public bool Validate(ref List<CPluginErrorItem> errors)
        {
            return true;
        }

        /// <summary>
        /// Wird aufgerufen um Instanz freizugeben.
        /// </summary>
        public void Free()
        {
        }

        /// <summary>
        /// Wird aufgerufen wenn das gewählte Kindelement nach oben geschoben werden soll.
        /// </summary>
        /// <param name="child"></param>
        public void MoveChildUp(CPluginListItem child)
        {
            if (child.Tag is CBaseItem)
            {

                CBaseItem item = child.Tag as CBaseItem;
                int index = items.IndexOf(item);
                // The first item (index 0) and an item not in the list (-1) are not moved.
                if (index > 0)
                {
                    // Example: [A,B,C] with C at index 2. Removing gives [A,B], and inserting at 1
                    // gives [A,C,B].
                    items.Remove(item);
                    items.Insert(index - 1, item);
                }
            }
        }

        /// <summary>
        /// Wird aufgerufen wenn das gewählte Kindelement nach unten geschoben werden soll.
        /// </summary>
        /// <param name="child"></param>
        public void MoveChildDown(CPluginListItem child)
        {
            if (child.Tag is CBaseItem)
            {

                CBaseItem item = child.Tag as CBaseItem;
                int index = items.IndexOf(item);
                // The last item and an item not in the list are not moved.
                if (index >= 0 && index < items.Count - 1)
                {
                    items.Remove(item);
                    // Example: [A,B,C] with A at index 0. Removing gives [B,C], and inserting at 1
                    // gives [B,A,C].
                    items.Insert(index + 1, item);
                }
            }

        }

        /// <summary>
        /// OnSelectNode
        /// </summary>
        /// <param name="fields"></param>
        public void OnSelectNode(CGridFields fields)
        {
            fields.Fields.Add(ipAddressField);
            fields.HelpTopic = "/html/index.html";
        }

        public void OnGridChanged()
        {
        }

        public bool CanAddChilds()
        {
            return true;
        }

        public bool CanDeleteChilds()
        {
            // Deleting needs at least one child. Moving needs at least two.
            return items.Count > 0;
        }

        public bool CanMoveChilds()
        {
            return items.Count > 1;
        }

        /// <summary>
        /// Prüft ob Ziel das Einfügen zulässt
        /// </summary>
        /// <param name="destination">Ziel des Drag and Drop</param>
        /// <param name="item">Item welches eingefügt werden soll</param>
        /// <param name="fieldID">FieldID dessen Typ geprüft werden soll</param>
        /// <returns>Drag and Drop zulässig</returns>
        public bool CanDrop(DragDropDestination destination, CHsBase item, int fieldID)
        {
            // Only drops onto the grid are checked. Drops anywhere else are refused.
            if (destination != DragDropDestination.GRID)
            {
                return false;
            }
            return CheckDropTarget(item, fieldID);
        }

        public void DropOverGrid(CHsBase item, int fieldID)
        {
            if (item != null)
            {
                // Only these two item types are passed on. All others are ignored without notice.
                if ((item.ItemType == 11002) || (item.ItemType == 11001))
                {
                    DragDropUtils.DropOverGrid(items, item, fieldID);
                    return;
                }
            }
        }

        public CPluginListItem DropOverList(CHsBase item)
        {
            return null;
        }

        private bool CheckDropTarget(CHsBase item, int fieldID)
        {            
               return DragDropUtils.CheckDropTarget(items, item, fieldID);            
        }
    }
}
