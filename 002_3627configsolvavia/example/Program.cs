// Der Teil des Konfigurators, wie er ein Plug-in startet: legt ConfigSolvavia an, ruft Init,
// LoadFromArray mit den Bytes der Datei (wenn es sie gibt) und OnSelectNode, gibt jedes Feld aus,
// setzt die IP-Adresse ueber ihr Feld wie das Grid, ruft SaveToArray und schreibt die Bytes in
// die Datei. Das sind die Projektdaten, die das Client-Plug-in liest. Aufruf: <IP-Adresse> <Datei>
using System;
using System.IO;
using de.oblavio_ha.config_framework;
using hs_config_solvavia;

namespace hs_config_example
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            string ipAddress = args[0];
            string file = args[1];

            ConfigSolvavia plugin = new ConfigSolvavia();
            plugin.Init("de", null, new CPluginImageManager());
            if (File.Exists(file))
            {
                plugin.LoadFromArray(File.ReadAllBytes(file));
            }

            CGridFields fields = new CGridFields();
            plugin.OnSelectNode(fields);
            foreach (CGridFieldStandard field in fields.Fields)
            {
                Console.WriteLine(field.Caption + ": " + field.Value);
            }

            // der Benutzer traegt die Adresse in das Feld ein
            fields.Fields[0].Value = ipAddress;

            byte[] data;
            plugin.SaveToArray(out data);
            File.WriteAllBytes(file, data);
            Console.WriteLine(file + ": " + File.ReadAllText(file));
            plugin.Free();
        }
    }
}
