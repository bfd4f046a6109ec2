/*
 * Parses an XML design into layout data and uses it to build a paged list on a Canvas.
 * Solvavia_QuadListeData holds four header variants (full or sub list, single or double line),
 * each with row, separator and scroll bar data, plus the data for the navigation buttons.
 * loadListeDataDefault stores one static design that every Solvavia_QuadListe takes at
 * construction. The calls go in this order: show or show_scaled builds a fixed number of row
 * controls, separators, buttons and an optional scroll bar; setDataList attaches the items and
 * callbacks; clear tears everything down. Scrolling works by moving dataTopPos and refilling the
 * same rows with the window of items that starts there. Row and button clicks reach the caller as
 * absolute item indices or as negative codes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using hs_client_framework;
using hs_client_framework.UI.Extension;

namespace hs_client_solvavia
{
    /// <summary>
    /// Geometry of the horizontal separator lines. Each numeric attribute is required: int.Parse
    /// throws when GetAttribute returns null for a missing one.
    /// </summary>
    internal class Solvavia_ListeLineData
    {
        internal int myLeft;
        internal int myTop;
        internal int myWidth;
        internal int myHeight;
        internal int myOffset;
        internal int myCount;

        internal void onDesignData(XmlReader _xml)
        {
            myTop = int.Parse(_xml.GetAttribute("top"));
            myLeft = int.Parse(_xml.GetAttribute("left"));
            myWidth = int.Parse(_xml.GetAttribute("width"));
            myHeight = int.Parse(_xml.GetAttribute("height"));
            myOffset = int.Parse(_xml.GetAttribute("offset"));
            myCount = int.Parse(_xml.GetAttribute("count"));
            // ico_bg is optional; when absent, GetAttribute returns null, which replaces the empty
            // default.
            myIcoBgName = _xml.GetAttribute("ico_bg");
        }

        internal string myIcoBgName = "";
    }

    /// <summary>
    /// One list entry. Rows read its texts, icons and highlight flag, and Tag travels with the
    /// entry.
    /// </summary>
    public class Solvavia_ListeDataItem
    {
        public string myText1, myText2, myIcon, myActionIcon, myImageName;
        public bool isHighlighted;
        public Object Tag;
    }

    /// <summary>
    /// Design of one text field in a row. It holds two color sets: the plain attributes and the
    /// ones with a "w." prefix, which fill the Day fields. It also holds a short and a long width.
    /// </summary>
    internal class Solvavia_ListeRowDataText
    {
        internal CTextData txtData;
        internal int txtWidthShort;
        internal int txtWidthLong;

        /// <summary>
        /// Each color or width attribute replaces its default only when present. The CTextData is
        /// then built from the same element, so both read one set of attributes.
        /// </summary>
        internal void onDesignData(XmlReader _xml)
        {
            string s = _xml.GetAttribute("color");
            if (s != null)
                txtColorActive = CTools.String2Color(s);
            s = _xml.GetAttribute("color_inactive");
            if (s != null)
                txtColorInactive = CTools.String2Color(s);
            s = _xml.GetAttribute("color_highlighted");
            if (s != null)
                txtColorHighlighted = CTools.String2Color(s);

            string db = _xml.GetAttribute("w.color");
            if (db != null)
                txtColorActiveDay = CTools.String2Color(db);
            db = _xml.GetAttribute("w.color_inactive");
            if (db != null)
                txtColorInactiveDay = CTools.String2Color(db);
            db = _xml.GetAttribute("w.color_highlighted");
            if (db != null)
                txtColorHighlightedDay = CTools.String2Color(db);

            s = _xml.GetAttribute("width_short");
            if (s != null)
                txtWidthShort = int.Parse(s);
            s = _xml.GetAttribute("width");
            if (s != null)
                txtWidthLong = int.Parse(s);

            txtData = new CTextData(_xml);
        }

        internal System.Windows.Media.Color txtColorActive = System.Windows.Media.Color.FromRgb(255, 255, 255);
        internal System.Windows.Media.Color txtColorInactive = System.Windows.Media.Color.FromRgb(255, 255, 255);
        internal System.Windows.Media.Color txtColorHighlighted = System.Windows.Media.Color.FromRgb(0, 255, 0);

        internal System.Windows.Media.Color txtColorActiveDay = System.Windows.Media.Color.FromRgb(0, 0, 0);
        internal System.Windows.Media.Color txtColorInactiveDay = System.Windows.Media.Color.FromRgb(0, 0, 0);
        internal System.Windows.Media.Color txtColorHighlightedDay = System.Windows.Media.Color.FromRgb(255, 0, 255);

        /// <summary>
        /// A short text gets width_short. Otherwise the width stays as CTextData defines it, and
        /// txtWidthLong is not applied here.
        /// </summary>
        internal CText createText(bool _short)
        {
            var c = new CText(this.txtData);
            if (_short)
            {
                c._width = this.txtWidthShort;
            }
            return c;
        }
    }

    /// <summary>
    /// Design of a row: geometry, two optional text fields and two optional icons, read from the
    /// children of a row element.
    /// </summary>
    internal class Solvavia_ListeRowData
    {
        internal int myLeft;
        internal int myTop;
        internal int myWidth;
        internal int myHeight;
        internal int myOffset;
        internal int myCount;
        internal Solvavia_ListeRowDataText myText1Data;
        internal Solvavia_ListeRowDataText myText2Data;
        internal CIconVectorData myIconStatusData;
        internal CIconVectorData myIconActionData;

        internal void onDesignData(XmlReader _xml)
        {
            myTop = int.Parse(_xml.GetAttribute("top"));
            myLeft = int.Parse(_xml.GetAttribute("left"));
            myWidth = int.Parse(_xml.GetAttribute("width"));
            myHeight = int.Parse(_xml.GetAttribute("height"));
            myOffset = int.Parse(_xml.GetAttribute("offset"));
            myCount = int.Parse(_xml.GetAttribute("count"));
            myIconDownName = _xml.GetAttribute("ico_down");
            // An empty element has no end tag, so reading on would consume the elements that
            // follow it.
            if (!_xml.IsEmptyElement)
            {
                while (_xml.Read())
                {
                    // Reading stops at the closing row tag. Unknown child elements are skipped,
                    // and a repeated child replaces the earlier one.
                    if ((_xml.NodeType == XmlNodeType.EndElement) && (_xml.Name == "row"))
                    {
                        break;
                    }
                    if (_xml.NodeType == XmlNodeType.Element)
                    {
                        switch (_xml.Name)
                        {
                            case "txt_1":
                                myText1Data = new Solvavia_ListeRowDataText();
                                myText1Data.onDesignData(_xml);
                                break;
                            case "txt_2":
                                myText2Data = new Solvavia_ListeRowDataText();
                                myText2Data.onDesignData(_xml);
                                break;
                            case "ico_status":
                                myIconStatusData = new CIconVectorData(_xml);
                                break;
                            case "ico_action":
                                myIconActionData = new CIconVectorData(_xml);
                                break;
                        }
                    }
                }
            }
        }

        internal string myIconDownName = "";
    }

    /// <summary>
    /// One header variant. The loop ends at the end tag whose name was recorded on entry, so this
    /// class can parse any of the four header elements.
    /// </summary>
    internal class Solvavia_QuadListeHeader
    {
        internal Solvavia_ListeRowData rowData;
        internal Solvavia_ListeLineData lineData;
        internal Solvavia_PanelScrollData dataScrollBar;

        internal void onDesignData(XmlReader _xml)
        {
            string sXml = _xml.Name;
            if (!_xml.IsEmptyElement)
            {
                while (_xml.Read())
                {
                    if ((_xml.NodeType == XmlNodeType.EndElement) && (_xml.Name == sXml))
                    {
                        break;
                    }
                    if (_xml.NodeType == XmlNodeType.Element)
                    {
                        switch (_xml.Name)
                        {
                            case "row":
                                rowData = new Solvavia_ListeRowData();
                                rowData.onDesignData(_xml);
                                break;
                            case "scroll":
                                dataScrollBar = new Solvavia_PanelScrollData(_xml);
                                break;
                            case "line_hor":
                                lineData = new Solvavia_ListeLineData();
                                lineData.onDesignData(_xml);
                                break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// The complete list design: four header variants and seven button designs. A field stays null
    /// when its element is missing from the XML.
    /// </summary>
    internal class Solvavia_QuadListeData
    {
        internal Solvavia_QuadListeHeader dataHeaderFullSingle;
        internal Solvavia_QuadListeHeader dataHeaderFullDouble;
        internal Solvavia_QuadListeHeader dataHeaderSubSingle;
        internal Solvavia_QuadListeHeader dataHeaderSubDouble;

        internal CButtonData dataBtnBack;
        internal CButtonData dataBtnPrevPage;
        internal CButtonData dataBtnNextPage;
        internal CButtonData dataBtnPrevLine;
        internal CButtonData dataBtnNextLine;
        internal CButtonData dataBtnTreeTop;
        internal CButtonData dataBtnTreeBack;

        internal void onDesignData(XmlReader _xml)
        {
            if (!_xml.IsEmptyElement)
            {
                string sXml = _xml.Name;
                while (_xml.Read())
                {
                    if ((_xml.NodeType == XmlNodeType.EndElement) && (_xml.Name == sXml))
                    {
                        break;
                    }
                    if (_xml.NodeType == XmlNodeType.Element)
                    {
                        switch (_xml.Name)
                        {
                            case "header_full_single":
                                dataHeaderFullSingle = new Solvavia_QuadListeHeader();
                                dataHeaderFullSingle.onDesignData(_xml);
                                break;

                            case "header_full_double":
                                dataHeaderFullDouble = new Solvavia_QuadListeHeader();
                                dataHeaderFullDouble.onDesignData(_xml);
                                break;

                            case "header_sub_single":
                                dataHeaderSubSingle = new Solvavia_QuadListeHeader();
                                dataHeaderSubSingle.onDesignData(_xml);
                                break;

                            case "header_sub_double":
                                dataHeaderSubDouble = new Solvavia_QuadListeHeader();
                                dataHeaderSubDouble.onDesignData(_xml);
                                break;

                            case "btn_back":
                                dataBtnBack = new CButtonData(_xml);
                                break;

                            case "btn_prev_page":
                                dataBtnPrevPage = new CButtonData(_xml);
                                break;

                            case "btn_next_page":
                                dataBtnNextPage = new CButtonData(_xml);
                                break;

                            case "btn_prev_line":
                                dataBtnPrevLine = new CButtonData(_xml);
                                break;

                            case "btn_next_line":
                                dataBtnNextLine = new CButtonData(_xml);
                                break;

                            case "btn_tree_top":
                                dataBtnTreeTop = new CButtonData(_xml);
                                break;

                            case "btn_tree_back":
                                dataBtnTreeBack = new CButtonData(_xml);
                                break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds a list view with a fixed number of rows on a Canvas and pages through a larger item
    /// list by reusing those rows.
    /// </summary>
    public class Solvavia_QuadListe
    {
        public string IconAction { get; set; }
        public string IconActionActive { get; set; }

        private CSkinItem mySkinItem;
        private CIconVector[] aLines;

        private CButton btnBack;
        private CButton btnPrevPage, btnNextPage;
        private CButton btnPrevLine, btnNextLine;
        private CButton btnTreeTop, btnTreeBack;

        private Solvavia_PanelScroll scrollBar;

        private List<Solvavia_ListeDataItem> dataList;
        private List<Solvavia_QuadListeLine> rowList;

        /// <summary>
        /// _topLine is the index of the first visible item. _clickLine is an absolute item index,
        /// or -1 for back and -2 for tree top.
        /// </summary>
        public delegate void DelegateOnClickCallback(int _topLine, int _clickLine);

        private DelegateOnClickCallback onLineClickCallback;
        private DelegateOnClickCallback onActionClickCallback;

        /// <summary>
        /// Sets whether the back and tree buttons are active, applied on each scrollTo.
        /// </summary>
        private bool canBack = false;

        /// <summary>
        /// Index of the item shown in row 0. scrollTo keeps it between 0 and the last full page.
        /// </summary>
        private int dataTopPos = 0;

        /// <summary>
        /// Shared by all instances. The constructor copies this reference, so loadListeDataDefault
        /// must run before any list is created.
        /// </summary>
        private static Solvavia_QuadListeData listeDataDefault;
        private Solvavia_QuadListeData listeData;

        public static void loadListeDataDefault(XmlReader _xml)
        {
            listeDataDefault = new Solvavia_QuadListeData();
            listeDataDefault.onDesignData(_xml);
        }

        public int _topLine => dataTopPos;

        /// <summary>
        /// Height reserved at the bottom of the display for the button bar.
        /// </summary>
        private double btnHeight = 40;

        public Solvavia_QuadListe()
        {
            listeData = listeDataDefault;
        }

        /// <summary>
        /// Builds the visible parts for the chosen header variant. The separators are spaced by
        /// lineData.myOffset and the rows by rowData.myOffset, both starting at top. The buttons
        /// sit on one bar at display height minus btnHeight. Any exception is logged, and the parts
        /// built before it remain on the display.
        /// </summary>
        private void show_list(Canvas _display, Boolean _isTree, CButtonData _dataBtnAction, Boolean _isFullList, Boolean _isDoubleLine, int lines, double top)
        {
            try
            {
                Solvavia_QuadListeHeader header = null;
                if (_isFullList)
                {
                    if (_isDoubleLine)
                    {
                        header = listeData.dataHeaderFullDouble;
                    }
                    else
                    {
                        header = listeData.dataHeaderFullSingle;
                    }
                }
                else
                {
                    if (_isDoubleLine)
                    {
                        header = listeData.dataHeaderSubDouble;
                    }
                    else
                    {
                        header = listeData.dataHeaderSubSingle;
                    }
                }
                // A fresh row list per call. mySkinItem later supplies a background icon name for
                // each item position.
                rowList = new List<Solvavia_QuadListeLine>();
                mySkinItem = CSkins.getSkin(2);
                if (header?.lineData != null)
                {
                    aLines = new CIconVector[lines];
                    for (int i = 0; i < lines; i++)
                    {
                        aLines[i] = new CIconVector(header.lineData.myIcoBgName, header.lineData.myLeft, (int)top + (i * header.lineData.myOffset), header.lineData.myWidth, header.lineData.myHeight);
                        aLines[i].run(_display);
                    }
                }
                if (header?.rowData != null)
                {
                    for (int i = 0; i < lines; i++)
                    {
                        Solvavia_QuadListeLine item = new Solvavia_QuadListeLine(header.rowData, i, _dataBtnAction);
                        item.Top(top + (i * header.rowData.myOffset));
                        rowList.Add(item);
                        _display.Children.Add(item);
                        // The row index i is the click key; onLineClick and onActionClick add
                        // dataTopPos to it.
                        item.setLineClick(new Solvavia_QuadListeLine.DelegateOnClick(onLineClick), i);
                        item.setActionClick(new Solvavia_QuadListeLine.DelegateOnClick(onActionClick), i);
                        item.run();
                    }
                }

                double y = _display.Height - btnHeight;
                // In tree mode there are separate top and back buttons and no plain back button,
                // so btnBack stays null.
                if (_isTree)
                {
                    btnTreeTop = CButton.create(listeData.dataBtnTreeTop, _display, onTop);
                    btnTreeTop.Top(y);
                    btnTreeBack = CButton.create(listeData.dataBtnTreeBack, _display, onBack);
                    btnTreeBack.Top(y);
                }
                else
                {
                    btnBack = CButton.create(listeData.dataBtnBack, _display, onBack);
                    btnBack.Top(y);
                }
                btnPrevPage = CButton.create(listeData.dataBtnPrevPage, _display, onPagePrev);
                btnPrevPage.Top(y);
                btnNextPage = CButton.create(listeData.dataBtnNextPage, _display, onPageNext);
                btnNextPage.Top(y);
                btnPrevLine = CButton.create(listeData.dataBtnPrevLine, _display, onLinePrev);
                btnPrevLine.Top(y);
                btnNextLine = CButton.create(listeData.dataBtnNextLine, _display, onLineNext);
                btnNextLine.Top(y);

                // Created after the buttons because its bottom offset is btnNextLine.Height. The
                // bar spans from top down to the button bar.
                if (header?.dataScrollBar != null)
                {
                    scrollBar = new Solvavia_PanelScroll(_display, top, btnNextLine.Height, header.dataScrollBar);
                    _display.Children.Add(scrollBar);
                    scrollBar.run();
                }
            }
            catch (Exception ex)
            {
                CLog.logError(ex.ToString());
            }

        }

        /// <summary>
        /// Uses the designed line count and the row's own top. The chosen header needs both
        /// lineData and rowData; otherwise the null access is caught and logged, and nothing is
        /// built.
        /// </summary>
        public void show(Canvas _display, Boolean _isTree, CButtonData _dataBtnAction, Boolean _isFullList, Boolean _isDoubleLine)
        {
            try
            {
                Solvavia_QuadListeHeader header = null;
                if (_isFullList)
                {
                    if (_isDoubleLine)
                    {
                        header = listeData.dataHeaderFullDouble;
                    }
                    else
                    {
                        header = listeData.dataHeaderFullSingle;
                    }
                }
                else
                {
                    if (_isDoubleLine)
                    {
                        header = listeData.dataHeaderSubDouble;
                    }
                    else
                    {
                        header = listeData.dataHeaderSubSingle;
                    }
                }
                show_list(_display, _isTree, _dataBtnAction, _isFullList, _isDoubleLine, header.lineData.myCount, header.rowData.myTop);
            }
            catch (Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }

        /// <summary>
        /// Fills the display height above the button bar with as many rows as fit, starting at top
        /// 0. Example: display 520, btnHeight 40, line height 48 gives 480/48 = 10 rows.
        /// </summary>
        public void show_scaled(Canvas _display, Boolean _isTree, CButtonData _dataBtnAction, Boolean _isFullList, Boolean _isDoubleLine)
        {
            try
            {
                Solvavia_QuadListeHeader header = null;
                if (_isFullList)
                {
                    if (_isDoubleLine)
                    {
                        header = listeData.dataHeaderFullDouble;
                    }
                    else
                    {
                        header = listeData.dataHeaderFullSingle;
                    }
                }
                else
                {
                    if (_isDoubleLine)
                    {
                        header = listeData.dataHeaderSubDouble;
                    }
                    else
                    {
                        header = listeData.dataHeaderSubSingle;
                    }
                }
                var cnt = (int)((_display.Height - btnHeight) / header.lineData.myHeight);
                show_list(_display, _isTree, _dataBtnAction, _isFullList, _isDoubleLine, cnt, 0);
            }
            catch (Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }

        /// <summary>
        /// Removes every element that show added and drops both callbacks. dataList.Clear() empties
        /// the same List instance that was passed to setDataList.
        /// </summary>
        public void clear(Canvas _display)
        {
            try
            {
                if (rowList != null)
                {
                    if (dataList != null)
                    {
                        dataList.Clear();
                        dataList = null;
                    }
                    // The count is taken first because each step removes the front row, which
                    // shrinks rowList.
                    var cnt = rowList.Count;
                    for (int i = 0; i < cnt; i++)
                    {
                        Solvavia_QuadListeLine item = rowList[0];
                        rowList.RemoveAt(0);
                        _display.Children.Remove(item);
                        item.clear();
                    }
                    rowList.Clear();
                    rowList = null;
                }
                if (aLines != null)
                {
                    int cnt = aLines.Length;
                    for (int i = 0; i < cnt; i++)
                    {
                        if (aLines[i] != null)
                        {
                            aLines[i].clear();
                            aLines[i] = null;
                        }
                    }
                    aLines = null;
                }
                if (btnBack != null)
                {
                    btnBack.clear();
                    btnBack = null;
                }
                if (btnPrevPage != null)
                {
                    btnPrevPage.clear();
                    btnPrevPage = null;
                }
                if (btnNextPage != null)
                {
                    btnNextPage.clear();
                    btnNextPage = null;
                }
                if (btnPrevLine != null)
                {
                    btnPrevLine.clear();
                    btnPrevLine = null;
                }
                if (btnNextLine != null)
                {
                    btnNextLine.clear();
                    btnNextLine = null;
                }
                if (dataList != null)
                {
                    dataList.Clear();
                    dataList = null;
                }
                if (btnTreeTop != null)
                {
                    btnTreeTop.clear();
                    btnTreeTop = null;
                }
                if (btnTreeBack != null)
                {
                    btnTreeBack.clear();
                    btnTreeBack = null;
                }
                if (scrollBar != null)
                {
                    scrollBar.clear();
                    _display.Children.Remove(scrollBar);
                    scrollBar = null;
                }

                // Clearing the callbacks stops any later click from reaching the previous owner.
                onLineClickCallback = null;
                onActionClickCallback = null;
            }
            catch (Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }

        /// <summary>
        /// Must follow show or show_scaled, because scrolling uses rowList.Count. A different list
        /// replaces the old one, which is first emptied. A negative _pos keeps the current top
        /// position.
        /// </summary>
        public void setDataList(List<Solvavia_ListeDataItem> _dataList, int _pos, DelegateOnClickCallback _onLineClickCallback, DelegateOnClickCallback _onActionClickCallback, bool _canBack)
        {
            try
            {
                canBack = _canBack;
                if (dataList != null && dataList != _dataList)
                {
                    dataList.Clear();
                    dataList = null;
                }
                dataList = _dataList;
                if (_pos >= 0)
                {
                    dataTopPos = _pos;
                }
                onLineClickCallback = _onLineClickCallback;
                onActionClickCallback = _onActionClickCallback;
                if (dataList != null)
                {
                    // The scroll bar gets the row count as its view size and the item count as its
                    // data size.
                    scrollBar?.calcSize(rowList.Count, dataList.Count);
                    scrollTo();
                }
            }
            catch (Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }

        /// <summary>
        /// Returns null when index is at or past the end of the list.
        /// </summary>
        public Solvavia_ListeDataItem ItemAtIndex(int index) {
            if(dataList.Count > index) {
                return dataList[index];
            }
            return null;
        }

        /// <summary>
        /// Works only in the non-tree layout, where btnBack exists. A disabled button also loses
        /// its text.
        /// </summary>
        public void EnableBackButton(bool enable) {
            btnBack._active = enable;
            btnBack.IsEnabled = enable;
            btnBack._text = enable ? CTranslate.translate("#back") : string.Empty;
        }

        [Obsolete("Do not use this method, it might be removed!")]
        public void SetBackButtonIcon(string icon) {
            if (icon != null) {
                btnBack._text = string.Empty;
                btnBack.SetIcons(icon);
            }
        }

        /// <summary>
        /// Converts a row index to an item index. Example: dataTopPos 20 and row 3 give 23. Clicks
        /// on rows below the last item are ignored.
        /// </summary>
        private void onLineClick(int _clickKey)
        {
            int _posLine = dataTopPos + _clickKey;
            if (_posLine < dataList.Count)
            {
                if (onLineClickCallback != null)
                {
                    onLineClickCallback(dataTopPos, _posLine);
                }
            }
        }

        private void onActionClick(int _clickKey)
        {
            int _posLine = dataTopPos + _clickKey;
            if (_posLine < dataList.Count)
            {
                if (onActionClickCallback != null)
                {
                    onActionClickCallback(dataTopPos, _posLine);
                }
            }
        }

        /// <summary>
        /// Reports tree top as (0, -2) through the line callback; onBack below reports (0, -1).
        /// </summary>
        private void onTop()
        {
            if (onLineClickCallback != null)
            {
                onLineClickCallback(0, -2);
            }
        }

        private void onBack()
        {
            if (onLineClickCallback != null)
            {
                onLineClickCallback(0, -1);
            }
        }

        /// <summary>
        /// Moves back one visible page, stopping at the first item.
        /// </summary>
        private void onPagePrev()
        {
            dataTopPos -= rowList.Count;
            if (dataTopPos < 0)
            {
                dataTopPos = 0;
            }

            scrollTo();

        }

        private void onLinePrev()
        {
            dataTopPos -= 1;
            if (dataTopPos < 0)
            {
                dataTopPos = 0;
            }

            scrollTo();
        }

        /// <summary>
        /// The next-page and next-line steps are not bounded here; scrollTo pulls the position back
        /// to the last full page. Example: 25 items, 10 rows, top 10, next page gives 20, which
        /// becomes 15.
        /// </summary>
        private void onPageNext()
        {
            dataTopPos += rowList.Count;
            scrollTo();
        }

        private void onLineNext()
        {
            dataTopPos += 1;
            scrollTo();
        }

        /// <summary>
        /// Clamps dataTopPos, then refills every row from the item window. Rows past the end are
        /// cleared but still get their skin icon. If there are fewer items than rows, the first
        /// clamp makes the position negative and the second sets it to 0.
        /// </summary>
        private void scrollTo()
        {
            try
            {
                if (dataTopPos + rowList.Count > dataList.Count)
                {
                    dataTopPos = dataList.Count - rowList.Count;
                }
                if (dataTopPos < 0)
                {
                    dataTopPos = 0;
                }

                for (int i = 0; i < rowList.Count; i++)
                {
                    int pos = dataTopPos + i;
                    string skin = null;
                    if (mySkinItem != null)
                    {
                        // The skin icon is chosen by absolute item position, so a given item keeps
                        // the same background while scrolling.
                        skin = mySkinItem.getIconName(pos);
                    }
                    if (pos < dataList.Count)
                    {
                        rowList[i].setData(true, dataList[pos], skin);
                    }
                    else
                    {
                        rowList[i].clearData(skin);
                    }
                }
                // Previous is possible when the top is above 0, and next when items remain below
                // the last row. Both page and line buttons of each direction share the flag.
                bool canNext, canPrev;
                canNext = (dataTopPos + rowList.Count < dataList.Count);
                canPrev = (dataTopPos > 0);
                btnPrevPage._active = canPrev;
                btnPrevLine._active = canPrev;
                btnNextPage._active = canNext;
                btnNextLine._active = canNext;
                if (btnBack != null)
                {
                    btnBack._active = canBack;
                }
                if (btnTreeTop != null)
                {
                    btnTreeTop._active = canBack;
                }
                if (btnTreeBack != null)
                {
                    btnTreeBack._active = canBack;
                }

                // Moves the scroll mark to the new top position; calcSize in setDataList must have
                // run first.
                if (scrollBar != null)
                {
                    scrollBar._pos = dataTopPos;
                }
            }
            catch (Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }

    }
}
