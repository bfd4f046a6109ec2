// Stand-in fuer das Framework des Haussteuerungs-Clients (hs_client_framework), das der Host
// mitbringt und das hier nicht zu haben ist: Log, Farben, Uebersetzung, Skins, Erweiterungen.
// Nur die Teile, die das Plug-in aufruft.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml;

namespace hs_client_framework
{
    public static class CLog
    {
        public static void logInfo(string text)
        {
            Console.WriteLine("INFO  " + text);
        }

        public static void logError(string text)
        {
            Console.WriteLine("ERROR " + text);
        }

        public static void logError(string source, Exception ex)
        {
            logError(source + ": " + ex);
        }

        public static void logError(int id, string source, string text, Exception ex)
        {
            logError(source + " [" + id + "] " + text + ": " + ex);
        }
    }

    public static class CTools
    {
        // "#RRGGBB", "#AARRGGBB" oder ein WPF-Farbname
        public static Color String2Color(string text)
        {
            return (Color)ColorConverter.ConvertFromString(text);
        }
    }

    // Die Sprachtabellen des Hosts gibt es hier nicht: der Schluessel ohne '#' ist der Text.
    public static class CTranslate
    {
        public static string translate(string key)
        {
            return key == null ? null : key.TrimStart('#');
        }
    }

    // Hintergrund-Icons einer Liste: Zeilen abwechselnd hell und dunkel
    public class CSkinItem
    {
        private readonly int id;

        internal CSkinItem(int id)
        {
            this.id = id;
        }

        public string getIconName(int pos)
        {
            return "skin_" + id + (pos % 2 == 0 ? "_even" : "_odd");
        }
    }

    public static class CSkins
    {
        public static CSkinItem getSkin(int id)
        {
            return new CSkinItem(id);
        }
    }

    // Liest die Attribute des Design-Elements, auf dem der Reader steht
    internal static class DesignXml
    {
        internal static int Int(XmlReader xml, string name, int fallback = 0)
        {
            int value;
            return int.TryParse(xml.GetAttribute(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : fallback;
        }

        internal static void Place(FrameworkElement element, int left, int top, int width, int height)
        {
            Canvas.SetLeft(element, left);
            Canvas.SetTop(element, top);
            element.Width = width;
            element.Height = height;
        }
    }
}

namespace hs_client_framework.Core.Extension
{
    public static class ParseExtensions
    {
        // nimmt Punkt oder Komma als Dezimaltrenner, sonst den Vorgabewert
        public static double ParseLenient(string text, double defaultValue)
        {
            double value;
            if (text != null && double.TryParse(text.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            return defaultValue;
        }
    }
}

namespace hs_client_framework.UI.Extension
{
    public static class CanvasPositionExtensions
    {
        public static void Left(this UIElement element, double left)
        {
            Canvas.SetLeft(element, left);
        }

        public static void Top(this UIElement element, double top)
        {
            Canvas.SetTop(element, top);
        }

        public static double Left(this UIElement element)
        {
            double left = Canvas.GetLeft(element);
            return double.IsNaN(left) ? 0 : left;
        }

        public static double Top(this UIElement element)
        {
            double top = Canvas.GetTop(element);
            return double.IsNaN(top) ? 0 : top;
        }
    }
}
