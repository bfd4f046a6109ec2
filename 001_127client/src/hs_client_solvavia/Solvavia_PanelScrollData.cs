/*
 * Loads a scroll panel's layout from one XML element: left, top, width and height from the element
 * itself, a background icon from an ico_bg child, and from a mark child its top, height and range
 * plus a marker icon. Every value is kept as the raw attribute string, and any missing attribute
 * is left null.
 */
using system         = System;

namespace hs_client_solvavia
{
    public class Solvavia_PanelScrollData
    {   
        internal string  myLeft;
        internal string  myTop;
        internal string  myWidth;
        internal string  myHeight;

        internal hs_client_framework.CIconVectorData icoBg;

        internal hs_client_framework.CIconVectorData icoMark;   
        internal string scrollTop;
        internal string scrollHeight;
        internal string scrollRange;

        // --- Construktor ---
        public Solvavia_PanelScrollData( system.Xml.XmlReader _xml )
        {
            // --- load data ---
            load_data( _xml );
        }   // erg Solvavia_PanelScrollData( 
 
        private void load_data(system.Xml.XmlReader _xml)
        {
           // Reading through a subtree reader keeps the loop inside this element, and disposing it
           // leaves the outer reader on the element's end tag.
           using (system.Xml.XmlReader subtree = _xml.ReadSubtree())
            {
                subtree.MoveToContent();
                if ( subtree.HasAttributes )
                {
                    myLeft   = subtree.GetAttribute("left");
                    myTop    = subtree.GetAttribute("top");
                    myWidth  = subtree.GetAttribute("width");
                    myHeight = subtree.GetAttribute("height");
                }
                // An empty element has no children, so only its attributes are read.
                if ( !subtree.IsEmptyElement )
                {          
                    while (subtree.Read())
                    {
                        system.Xml.XmlNodeType nType = subtree.NodeType;
                        if (nType == system.Xml.XmlNodeType.Element)
                        {
                           // Elements with other names are skipped, and a repeated ico_bg or mark
                           // replaces the earlier values.
                           switch (subtree.Name)
                            {
                                case "ico_bg":
                                    icoBg = new hs_client_framework.CIconVectorData(subtree);
                                    break;

                                case "mark":
                                    // These attributes are read while the reader is still on the
                                    // mark element, before it is passed on to build the icon.
                                    scrollTop    = subtree.GetAttribute("top");
                                    scrollHeight = subtree.GetAttribute("height");
                                    scrollRange  = subtree.GetAttribute("range");
                                    icoMark     = new hs_client_framework.CIconVectorData(subtree);
                                    break;
                            }   // erg switch
                        }   // erg if
                    } // erg while
                }   // erg if
            }   // erg using
        }   // erg load_data
    }   // erg class Solvavia_PanelScrollData
}   // erg namespace
