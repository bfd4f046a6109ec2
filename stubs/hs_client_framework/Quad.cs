// Stand-in fuer die Quad-Schnittstellen und die Quad-Umgebung des Client-Hosts (hs_client_framework):
// was der Host von einem Quad-Plug-in aufruft, Tags und Zoom auf halben oder ganzen Bildschirm.
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace hs_client_framework
{
    /// <summary>
    /// Plug-ins implement the content interface and may also take the half or full screen
    /// interfaces. The environment singleton keeps one combined handler per tag ID. Zoom records
    /// the display's size only while in normal mode, then doubles or restores that size, with the
    /// before and after actions called around the resize.
    /// </summary>
    public interface IQuadContent
    {
        int _id { get; set; }
        string _title { get; set; }

        void init(int id, string title);
        void onBroadcast(string msg, string value);
        void onAbortAction();
        void onHaltPlugin();
        void onSetConfigState(bool state);
        void onDesignData(byte[] data);
        void onProjectData(byte[] data);
        void onUserDefData(byte[] data);
        void run(Canvas display);
        void show(int position);
        void clear();
    }

    public interface IHalfExtendableQuadContent
    {
        void OnHalfScreenMode();
    }

    public interface IFullExtendableQuadContent
    {
        void OnFullScreenMode();
    }

    public enum Mode
    {
        Normal,
        HalfScreen,
        FullScreen
    }

    public class ZoomArgs
    {
        public ZoomArgs(Mode mode)
        {
            Mode = mode;
        }

        public Mode Mode { get; private set; }
    }

    public class ZoomActions
    {
        internal readonly Action<ZoomArgs> onBeforeExpand, onAfterExpand, onBeforeShrink, onAfterShrink;

        public ZoomActions(string title, Action<ZoomArgs> onBeforeExpand, Action<ZoomArgs> onAfterExpand, Action<ZoomArgs> onBeforeShrink, Action<ZoomArgs> onAfterShrink, bool modal)
        {
            this.onBeforeExpand = onBeforeExpand;
            this.onAfterExpand = onAfterExpand;
            this.onBeforeShrink = onBeforeShrink;
            this.onAfterShrink = onAfterShrink;
        }
    }

    public class CQuadEnvironment
    {
        public static readonly CQuadEnvironment _item = new CQuadEnvironment();

        public delegate void DelegateOnTagChanged(int tagID, double numValue, string textValue);

        private readonly Dictionary<int, DelegateOnTagChanged> tags = new Dictionary<int, DelegateOnTagChanged>();
        private Mode zoomMode = Mode.Normal;
        private double normalWidth, normalHeight;

        public void registerTag(int tagID, DelegateOnTagChanged onTagChanged)
        {
            DelegateOnTagChanged handlers;
            tags.TryGetValue(tagID, out handlers);
            tags[tagID] = handlers + onTagChanged;
        }

        public void releaseTag(int tagID, DelegateOnTagChanged onTagChanged)
        {
            DelegateOnTagChanged handlers;
            if (tags.TryGetValue(tagID, out handlers))
            {
                tags[tagID] = handlers - onTagChanged;
            }
        }

        // Halber Bildschirm: doppelte Breite, ganzer Bildschirm: doppelte Breite und Hoehe.
        // Derselbe Modus noch einmal geht zurueck auf die Groesse eines Quads.
        public void Zoom(Mode mode, Canvas container, Canvas display, ZoomActions actions)
        {
            if (zoomMode == Mode.Normal)
            {
                normalWidth = display.Width;
                normalHeight = display.Height;
            }
            if (mode == zoomMode)
            {
                ZoomArgs args = new ZoomArgs(Mode.Normal);
                actions.onBeforeShrink(args);
                Resize(Mode.Normal, container, display);
                actions.onAfterShrink(args);
            }
            else
            {
                ZoomArgs args = new ZoomArgs(mode);
                actions.onBeforeExpand(args);
                Resize(mode, container, display);
                actions.onAfterExpand(args);
            }
        }

        private void Resize(Mode mode, Canvas container, Canvas display)
        {
            zoomMode = mode;
            display.Width = mode == Mode.Normal ? normalWidth : normalWidth * 2;
            display.Height = mode == Mode.FullScreen ? normalHeight * 2 : normalHeight;
            container.Width = display.Width;
        }
    }
}
