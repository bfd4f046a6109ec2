/*
 * Draws a vertical scroll indicator on a Canvas: a background icon and a mark icon whose height
 * and top offset show which part of a longer list is visible. Layout and track values come as
 * strings from a Solvavia_PanelScrollData and are parsed into pixel fields. run() must be called
 * before calcSize() or _pos, because both position icoMark, which run() creates. calcSize() fixes
 * the mark size and travel from the view and data counts, and each later _pos assignment moves the
 * mark along that travel.
 */
using System;
using System.Windows.Controls;
using hs_client_framework;
using hs_client_framework.UI.Extension;

namespace hs_client_solvavia
{
    public class Solvavia_PanelScroll : Canvas
    {
        private int myLeft;
        private int myTop;
        private int myWidth;
        private int myHeight;

        /// <summary>
        /// scrollTop is the mark's top at position zero, scrollHeight its minimum height, and
        /// scrollRange the extra track length that is split between mark growth and sliding.
        /// </summary>
        private int scrollTop;
        private int scrollHeight;
        private int scrollRange;
        private int markSize;
        /// <summary>
        /// markSlide is the number of pixels the mark can move; it is 0 when all data fits in the
        /// view.
        /// </summary>
        private int markSlide;
        private int viewSize;
        private int dataSize;

        private CIconVector icoBg;
        private CIconVector icoMark;

        private CIconVectorData icoBgData;
        private CIconVectorData icoMarkData;

        public int ScrollRange { get => scrollRange; internal set => scrollRange = value; }

        public Solvavia_PanelScroll(Solvavia_PanelScrollData _data)
        {
            loadData(_data);
        }

        /// <summary>
        /// Fits the bar to a parent: height is the parent height minus both offsets. This overrides
        /// the height and top that loadData set from the design data.
        /// </summary>
        public Solvavia_PanelScroll(Canvas parent, double top_offset, double bottom_offset, Solvavia_PanelScrollData _data)
        {
            loadData(_data);

            myHeight = (int)(parent.Height - bottom_offset - top_offset);
            this.Height = myHeight;
            myTop = (int)top_offset;
            this.SetValue(Canvas.TopProperty, (double)myTop);

            // Keeps the designed margin (design height minus design range) and gives the rest of
            // the new height to the range. Example: design height 300 and range 200 leave a margin
            // of 100; a 500 parent with offsets 40 and 60 gives myHeight 400 and scrollRange 300.
            if (_data.icoMark != null)
            {
                this.scrollRange = myHeight - (int.Parse(_data.myHeight) - int.Parse(_data.scrollRange));
            }
        }

        /// <summary>
        /// Fields whose string is null keep their current value (0 on a new instance). A parse
        /// failure is logged, and the assignments after it are skipped.
        /// </summary>
        private void loadData(Solvavia_PanelScrollData _data)
        {
            try
            {
                if (_data.myLeft != null)
                {
                    myLeft = int.Parse(_data.myLeft);
                }
                if (_data.myTop != null)
                {
                    myTop = int.Parse(_data.myTop);
                }
                if (_data.myWidth != null)
                {
                    myWidth = int.Parse(_data.myWidth);
                }
                if (_data.myHeight != null)
                {
                    myHeight = int.Parse(_data.myHeight);
                }
                this.Width = myWidth;
                this.Height = myHeight;
                this.SetValue(Canvas.LeftProperty, (double)myLeft);
                this.SetValue(Canvas.TopProperty, (double)myTop);

                icoBgData = _data.icoBg;
                icoMarkData = _data.icoMark;
                // The track values are read only when mark icon data exists, so without a mark
                // they stay at their defaults.
                if (_data.icoMark != null)
                {
                    if (_data.scrollTop != null)
                    {
                        scrollTop = int.Parse(_data.scrollTop);
                    }
                    if (_data.scrollHeight != null)
                    {
                        scrollHeight = int.Parse(_data.scrollHeight);
                    }
                    if (_data.scrollRange != null)
                    {
                        scrollRange = int.Parse(_data.scrollRange);
                    }
                }
            }
            catch (Exception ex)
            {
                CLog.logError(GetType().FullName, ex);
            }
        }

        /// <summary>
        /// Both icons are added to this canvas. The mark's height and top are set later by calcSize
        /// and _pos.
        /// </summary>
        public void run()
        {
            try
            {
                icoBg = CIconVector.create(icoBgData, this);
                icoMark = CIconVector.create(icoMarkData, this);
            }
            catch (Exception ex)
            {
                CLog.logError(GetType().FullName, ex);
            }
        }

        public void clear()
        {
            try
            {
                if (icoBg != null)
                {
                    icoBg.clear();
                    icoBg = null;
                }
                if (icoMark != null)
                {
                    icoMark.clear();
                    icoMark = null;
                }
            }
            catch (Exception ex)
            {
                CLog.logError(GetType().FullName, ex);
            }
        }

        /// <summary>
        /// Example: scrollHeight 20, scrollRange 300, view 10, data 40 gives markSize 20 +
        /// 300*10/40 = 95 and markSlide 20 + 300 - 95 = 225. When the data fits in the view, the
        /// mark fills the whole track and cannot slide.
        /// </summary>
        public void calcSize(int _viewSize, int _dataSize)
        {
            try
            {
                viewSize = _viewSize;
                dataSize = _dataSize;
                if (dataSize > viewSize)
                {
                    markSize = scrollHeight + ((scrollRange * viewSize) / dataSize);
                    markSlide = (scrollHeight + scrollRange - markSize);
                }
                else
                {
                    markSize = scrollHeight + scrollRange;
                    markSlide = 0;
                }
                calcMarkPos();
            }
            catch (Exception ex)
            {
                CLog.logError(GetType().FullName, ex);
            }
        }

        /// <summary>
        /// Maps posItems from 0..(dataSize - viewSize) onto 0..markSlide. Example with the values
        /// above: posItems 15 gives round(15/30*225) = 113. A positive markSlide implies dataSize
        /// &gt; viewSize, so the divisor is never zero here.
        /// </summary>
        private void calcMarkPos()
        {
            icoMark._height = markSize;
            if (markSlide > 0)
            {
                int pos = (int)Math.Round((double)posItems / (dataSize - viewSize) * markSlide);
                // The offset is capped at markSlide, so an index past the last full page leaves
                // the mark at the bottom of its travel.
                if (pos > markSlide)
                {
                    pos = markSlide;
                }
                icoMark.SetValue(Canvas.TopProperty, (double)(scrollTop + pos));
            }
            else
            {
                icoMark.SetValue(Canvas.TopProperty, (double)scrollTop);
            }
        }

        private int posItems;

        /// <summary>
        /// Setting the position moves the mark at once, so it must follow calcSize; otherwise the
        /// mapping uses stale sizes.
        /// </summary>
        public int _pos
        {
            get
            {
                return posItems;
            }
            set
            {
                posItems = value;
                calcMarkPos();
            }
        }
    }
}
