// Stand-in fuer Schieberegler, Rahmen und Kachel-Panel des Client-Frameworks (hs_client_framework).
// Nur die Teile, die das Plug-in aufruft; Icons sind leere Platzhalter (siehe CIconVector).
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;

namespace hs_client_framework.UI.Components
{
    public delegate void DelegateOnSlide(double value);

    public class CSliderData
    {
        internal readonly string icoBg, icoPos;
        internal readonly int left, top, width, height, minimum, maximum;

        public CSliderData(XmlReader xml)
        {
            icoBg = xml.GetAttribute("ico_bg");
            icoPos = xml.GetAttribute("ico_pos");
            left = DesignXml.Int(xml, "left");
            top = DesignXml.Int(xml, "top");
            width = DesignXml.Int(xml, "width");
            height = DesignXml.Int(xml, "height");
            minimum = DesignXml.Int(xml, "min");
            maximum = DesignXml.Int(xml, "max", 100);
        }
    }

    // Klick setzt den Wert an der Stelle des Zeigers (onClick), Ziehen fuehrt ihn nach (onSlide).
    // Ein Wert, den das Programm setzt, meldet nichts.
    public class CSlider : Canvas
    {
        private readonly CIconVector position;
        private readonly int minimum, maximum;
        private double sliderValue;

        public event DelegateOnSlide onClick;
        public event DelegateOnSlide onSlide;

        private CSlider(CSliderData data)
        {
            DesignXml.Place(this, data.left, data.top, data.width, data.height);
            Background = Brushes.Transparent;
            minimum = data.minimum;
            maximum = data.maximum;
            Children.Add(new CIconVector(data.icoBg, 0, 0, data.width, data.height));
            position = new CIconVector(data.icoPos, 0, 0, data.width, data.height);
            Children.Add(position);
            SliderValue = minimum;
        }

        public static CSlider create(CSliderData data, Canvas parent)
        {
            if (data == null)
            {
                return null;
            }
            CSlider slider = new CSlider(data);
            parent.Children.Add(slider);
            return slider;
        }

        public double SliderValue
        {
            get { return sliderValue; }
            set
            {
                sliderValue = value;
                position._percentFromLeft = (value - minimum) * 100 / (maximum - minimum);
            }
        }

        public void clear()
        {
            (Parent as System.Windows.Controls.Panel)?.Children.Remove(this);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            CaptureMouse();
            SliderValue = ValueAt(e);
            onClick?.Invoke(SliderValue);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (IsMouseCaptured)
            {
                SliderValue = ValueAt(e);
                onSlide?.Invoke(SliderValue);
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            ReleaseMouseCapture();
        }

        private double ValueAt(MouseEventArgs e)
        {
            double x = Math.Max(0, Math.Min(Width, e.GetPosition(this).X));
            return Math.Round(minimum + (maximum - minimum) * x / Width);
        }
    }
}

namespace hs_client_framework.UI.Frame
{
    // Rahmen mit einer Zeichenflaeche (Area), die Start anlegt und Stop leert
    public class CFrame : Canvas
    {
        public Canvas Area { get; } = new Canvas();

        public virtual void Start()
        {
            if (!Children.Contains(Area))
            {
                Children.Add(Area);
            }
        }

        public virtual void Stop()
        {
            Area.Children.Clear();
            Children.Remove(Area);
        }
    }

    public class CClickableFrame : CFrame
    {
        public CClickableFrame()
        {
            Background = Brushes.Transparent;
        }

        // Klick auf den Rahmen: Show mit der Stelle des Klicks
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            Show(e.GetPosition(this));
        }

        protected virtual void Show(Point point)
        {
        }

        // Design-Daten eines Rahmens: LoadDataAdditions liest je Aufruf weiter,
        // bis der Teilbaum des Rahmens zu Ende ist
        public class Data
        {
            public Data(XmlReader xml)
            {
                xml.MoveToContent();
                while (!xml.EOF)
                {
                    LoadDataAdditions(xml);
                }
            }

            protected virtual void LoadDataAdditions(XmlReader xml)
            {
                xml.Read();
            }
        }
    }
}

namespace hs_client_framework.UI.Panel
{
    using hs_client_framework.UI.Frame;

    // legt die sichtbaren Rahmen als gleich grosse Kacheln zeilenweise aus
    public class Tiler<T> : Canvas where T : CFrame
    {
        public class Configuration
        {
            internal readonly int left, top, width, height, tileWidth, tileHeight;

            public Configuration(XmlReader xml)
            {
                left = DesignXml.Int(xml, "left");
                top = DesignXml.Int(xml, "top");
                width = DesignXml.Int(xml, "width");
                height = DesignXml.Int(xml, "height");
                tileWidth = DesignXml.Int(xml, "tile_width", width);
                tileHeight = DesignXml.Int(xml, "tile_height", height);
            }
        }

        private readonly Configuration configuration;

        protected Tiler(Configuration configuration)
        {
            this.configuration = configuration;
            DesignXml.Place(this, configuration.left, configuration.top, configuration.width, configuration.height);
        }

        public void Add(T frame)
        {
            Children.Add(frame);
        }

        public void Run()
        {
            foreach (T frame in Children)
            {
                frame.Start();
            }
            Show();
        }

        public void Show(T frame)
        {
            frame.Visibility = Visibility.Visible;
            Show();
        }

        public void Hide(T frame)
        {
            frame.Visibility = Visibility.Collapsed;
            Show();
        }

        public void Show()
        {
            int columns = Math.Max(1, configuration.width / configuration.tileWidth);
            int n = 0;
            foreach (T frame in Children)
            {
                if (frame.Visibility == Visibility.Visible)
                {
                    DesignXml.Place(frame, (n % columns) * configuration.tileWidth, (n / columns) * configuration.tileHeight, configuration.tileWidth, configuration.tileHeight);
                    n++;
                }
            }
        }

        public void Clear()
        {
            foreach (T frame in Children)
            {
                frame.Stop();
            }
            Children.Clear();
            (Parent as System.Windows.Controls.Panel)?.Children.Remove(this);
        }
    }

    public class CTiler : Tiler<CFrame>
    {
        private CTiler(Configuration configuration) : base(configuration)
        {
        }

        public static CTiler Create(Configuration configuration, Canvas parent)
        {
            if (configuration == null)
            {
                return null;
            }
            CTiler tiler = new CTiler(configuration);
            parent.Children.Add(tiler);
            return tiler;
        }
    }
}
