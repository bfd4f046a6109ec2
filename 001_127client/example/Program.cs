// Der Teil des Client-Hosts, wie der Host ein Quad-Plug-in startet: ein WPF-Fenster, dessen
// Canvas das Display eines Quads ist. Legt QuadSolvavia an und fuehrt es durch seinen Lebenszyklus:
// init, onDesignData, onProjectData, run, show; zwei Knoepfe fuer halben und ganzen Bildschirm;
// Schliessen ruft clear und onHaltPlugin. Aufruf: <Design-Datei> <Projektdaten-Datei>
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using hs_client_framework.UI.Extension;
using hs_client_solvavia;

namespace hs_client_example
{
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            QuadSolvavia quad = new QuadSolvavia();
            quad.init(1, "#1-27.title");
            quad.onDesignData(File.ReadAllBytes(args[0]));
            quad.onProjectData(File.ReadAllBytes(args[1]));

            // ein Quad ist ein Viertel des Bildschirms
            Canvas screen = new Canvas { Width = 960, Height = 720, Background = Brushes.DimGray };
            Canvas display = new Canvas { Width = 480, Height = 360, Background = Brushes.Black };
            display.Left(0);
            display.Top(0);
            screen.Children.Add(display);

            Button half = new Button { Content = "Half screen", Margin = new Thickness(4) };
            half.Click += (sender, e) => quad.OnHalfScreenMode();
            Button full = new Button { Content = "Full screen", Margin = new Thickness(4) };
            full.Click += (sender, e) => quad.OnFullScreenMode();
            StackPanel hostBar = new StackPanel { Orientation = Orientation.Horizontal };
            hostBar.Children.Add(half);
            hostBar.Children.Add(full);

            DockPanel root = new DockPanel();
            DockPanel.SetDock(hostBar, Dock.Top);
            root.Children.Add(hostBar);
            root.Children.Add(screen);

            Window window = new Window { Title = "Solvavia", Content = root, SizeToContent = SizeToContent.WidthAndHeight };
            window.Loaded += (sender, e) =>
            {
                quad.run(display);
                quad.show(0);
            };
            window.Closing += (sender, e) =>
            {
                quad.clear();
                quad.onHaltPlugin();
            };
            new Application().Run(window);
        }
    }
}
