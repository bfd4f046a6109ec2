// Stand-in fuer die Steuerelemente des Client-Frameworks (hs_client_framework): Icon, Knopf, Text
// und ihre Design-Daten. Die Icons (*.xaml) sind Grafiken des Hosts, die es hier nicht gibt:
// jedes Icon wird als leerer Platzhalter-Rahmen gezeichnet.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using hs_client_framework.UI.Extension;

namespace hs_client_framework
{
    /// <summary>
    /// Data classes read an element's position, size, text and icon names from the current XML
    /// element's attributes through DesignXml. Each control's static create builds itself from such
    /// data, adds itself to a parent Canvas and returns it, or returns null when the data is null.
    /// A button shows its down icon while the left mouse button is pressed over it. On release it
    /// calls its action only if it was pressed and is active, and leaving the button cancels the
    /// press.
    /// </summary>
    public class CIconVectorData
    {
        internal readonly string icon;
        internal readonly int left, top, width, height;

        public CIconVectorData(XmlReader xml)
        {
            icon = xml.GetAttribute("icon");
            left = DesignXml.Int(xml, "left");
            top = DesignXml.Int(xml, "top");
            width = DesignXml.Int(xml, "width");
            height = DesignXml.Int(xml, "height");
        }
    }

    public class CIconVector : Border
    {
        public CIconVector(string icoName, int left, int top, int width, int height)
        {
            DesignXml.Place(this, left, top, width, height);
            Background = Brushes.Transparent;
            BorderBrush = Brushes.Gray;
            _icon = icoName;
        }

        public static CIconVector create(CIconVectorData data, Canvas parent)
        {
            if (data == null)
            {
                return null;
            }
            CIconVector icon = new CIconVector(data.icon, data.left, data.top, data.width, data.height);
            icon.run(parent);
            return icon;
        }

        public static CIconVector create(string icoName, int width, int height, Canvas parent)
        {
            CIconVector icon = new CIconVector(icoName, 0, 0, width, height);
            icon.run(parent);
            return icon;
        }

        public void run(Canvas parent)
        {
            parent.Children.Add(this);
        }

        public void clear()
        {
            (Parent as Panel)?.Children.Remove(this);
        }

        public int _left { get { return (int)this.Left(); } }
        public int _top { get { return (int)this.Top(); } }
        public int _height { set { Height = value; } }

        // Platzhalter: Rahmen mit dem Icon-Namen als Tooltip, ohne Icon nichts
        public string _icon
        {
            set
            {
                ToolTip = value;
                BorderThickness = new Thickness(string.IsNullOrEmpty(value) ? 0 : 1);
            }
        }

        // zeigt nur den linken Teil des Icons (z.B. Lautstaerke-Balken), Wert in Prozent, auf 0..100 begrenzt
        public double _percentFromLeft
        {
            set { Clip = new RectangleGeometry(new Rect(0, 0, Width * Math.Max(0, Math.Min(100, value)) / 100, Height)); }
        }
    }

    public class CButtonData
    {
        internal readonly string icoUp, icoDown, text;
        internal readonly int left, top, width, height;

        public CButtonData(XmlReader xml)
        {
            icoUp = xml.GetAttribute("ico_up");
            icoDown = xml.GetAttribute("ico_down");
            text = xml.GetAttribute("text");
            left = DesignXml.Int(xml, "left");
            top = DesignXml.Int(xml, "top");
            width = DesignXml.Int(xml, "width");
            height = DesignXml.Int(xml, "height");
        }
    }

    public class CButton : Canvas
    {
        private readonly CIconVector icon;
        private readonly TextBlock caption = new TextBlock();
        private readonly Action onClick;
        private string upIcon, downIcon;
        private bool isDown, active = true;

        private CButton(CButtonData data, Action onClick)
        {
            DesignXml.Place(this, data.left, data.top, data.width, data.height);
            Background = Brushes.Transparent;
            this.onClick = onClick;
            upIcon = data.icoUp;
            downIcon = data.icoDown;
            icon = new CIconVector(upIcon, 0, 0, data.width, data.height);
            Children.Add(icon);
            caption.Width = data.width;
            caption.TextAlignment = TextAlignment.Center;
            caption.Foreground = Brushes.White;
            caption.Text = data.text;
            Canvas.SetTop(caption, data.height / 2 - 8);
            Children.Add(caption);
        }

        public static CButton create(CButtonData data, Canvas parent, Action onClick)
        {
            if (data == null)
            {
                return null;
            }
            CButton button = new CButton(data, onClick);
            parent.Children.Add(button);
            return button;
        }

        public string Icon { set { upIcon = value; icon._icon = isDown ? downIcon : upIcon; } }
        public string DownIcon { set { downIcon = value; icon._icon = isDown ? downIcon : upIcon; } }

        public void SetIcons(string iconName)
        {
            Icon = iconName;
            DownIcon = iconName;
        }

        public string _text { set { caption.Text = value; } }
        public bool _enabled { set { IsEnabled = value; } }

        // ein inaktiver Knopf ist abgeblendet und loest nichts aus
        public bool _active
        {
            set { active = value; Opacity = value ? 1 : 0.4; }
        }

        public void clear()
        {
            (Parent as Panel)?.Children.Remove(this);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            SetDown(true);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            bool clicked = isDown && active;
            SetDown(false);
            if (clicked && onClick != null)
            {
                onClick();
            }
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            SetDown(false);
        }

        private void SetDown(bool down)
        {
            isDown = down;
            icon._icon = down ? downIcon : upIcon;
        }
    }

    public class CTextData
    {
        internal readonly string text;
        internal readonly int left, top, width, height, fontSize;
        internal readonly Color color = Colors.White;
        internal readonly TextAlignment align = TextAlignment.Left;

        public CTextData(XmlReader xml)
        {
            text = xml.GetAttribute("text");
            left = DesignXml.Int(xml, "left");
            top = DesignXml.Int(xml, "top");
            width = DesignXml.Int(xml, "width");
            height = DesignXml.Int(xml, "height");
            fontSize = DesignXml.Int(xml, "font_size", 14);
            if (xml.GetAttribute("color") != null)
            {
                color = CTools.String2Color(xml.GetAttribute("color"));
            }
            if (xml.GetAttribute("align") != null)
            {
                align = (TextAlignment)Enum.Parse(typeof(TextAlignment), xml.GetAttribute("align"), true);
            }
        }
    }

    public class CText : TextBlock
    {
        public CText(CTextData data)
        {
            DesignXml.Place(this, data.left, data.top, data.width, data.height);
            _left = data.left;
            FontSize = data.fontSize;
            TextAlignment = data.align;
            TextTrimming = TextTrimming.CharacterEllipsis;
            _fontColor = data.color;
            Text = data.text;
        }

        public static CText create(CTextData data, Canvas parent)
        {
            if (data == null)
            {
                return null;
            }
            CText text = new CText(data);
            text.run(parent);
            return text;
        }

        public void run(Canvas parent)
        {
            parent.Children.Add(this);
        }

        public void clear()
        {
            (Parent as Panel)?.Children.Remove(this);
        }

        public int _left { get; private set; }
        public int _width { set { Width = value; } }
        public string _text { set { Text = value; } }
        public Color _fontColor { set { Foreground = new SolidColorBrush(value); } }
    }
}
