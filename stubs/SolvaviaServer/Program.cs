// Stand-in fuer den Solvavia-Audioserver, ein Geraet, das es hier nicht gibt.
// Lauscht auf 127.0.0.1:11224 (oder Adresse und Port von der Kommandozeile), haelt Benutzer,
// Raeume, einen Player und einen Browse-Baum aus state.json, nimmt die Befehle des Clients
// (mit \r abgeschlossen), gibt jeden aus, wendet ihn an und sendet die geaenderten Fenster
// als JSON-Zeilen in der Form, die SolvaviaClient.OnReceiveTCP liest.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace SolvaviaServer
{
    internal class Track
    {
        public string title, artist, album, cover;
    }

    // Eintrag im Browse-Baum: mit items ein Ordner, sonst abspielbar (Dienst, Knoepfe, Titel)
    internal class Entry
    {
        public string text, info, image, service, icons;
        public List<Entry> items;
        public List<Track> tracks;
    }

    internal class Player : Entry
    {
        public string source, playing;
        public int current;
        public bool paused, shuffle, repeat;
    }

    internal class User
    {
        public string id, name;
    }

    internal class Room
    {
        public string id, name, owner;
        public int volume;
        public bool muted;
    }

    internal class AudioState
    {
        private const string BrowsePrefix = "main_plugin:home";

        public string url;
        public List<User> users;
        public List<Room> rooms;
        public Player player;
        public Entry browse;

        private string menuUser;
        private readonly List<int> path = new List<int>();

        internal static AudioState Load(string file)
        {
            AudioState state = JsonConvert.DeserializeObject<AudioState>(File.ReadAllText(file));
            state.menuUser = state.users[0].id;
            return state;
        }

        // wendet einen Befehl an und gibt die Fenster zurueck, die sich dadurch geaendert haben
        internal string Apply(string command)
        {
            string[] p = command.Split(':');
            Room room = rooms.Find(r => r.id == p[0]);
            User user = users.Find(u => u.id == p[0]);
            if (command == "menu:refresh")
                return Windows(0, 1, 3, 4, 7);
            if (p[0] == "menu" && p.Length == 3 && p[1] == "user" && users.Exists(u => u.id == p[2]))
            {
                menuUser = p[2];
                return Windows(0, 1);
            }
            if (p[0] == "menu" && p.Length == 3 && p[1] == "room")
                return Assign(p[2], menuUser);
            if (command == "menu:home" || command == "menu:back")
            {
                if (command == "menu:home")
                    path.Clear();
                else if (path.Count > 0)
                    path.RemoveAt(path.Count - 1);
                return Windows(4);
            }
            if (command.StartsWith(BrowsePrefix + ":"))
                return Browse(command);
            if (user != null && p.Length == 4 && p[1] == "room" && p[2] == "select")
                return Assign(p[3], user.id);
            if (room != null && command == room.id + ":room:off")
            {
                room.owner = "";
                return Windows(1);
            }
            if ((room != null || user != null) && p.Length == 5 && p[1] == "room" && p[2] == "volume" && p[3] == "set")
            {
                int volume = Math.Max(0, Math.Min(40, int.Parse(p[4])));
                foreach (Room r in RoomsOf(p[0]))
                    r.volume = volume;
                return Windows(7);
            }
            if (user != null && p.Length == 4 && p[1] == "room" && p[2] == "mute")
            {
                foreach (Room r in RoomsOf(p[0]))
                    r.muted = p[3] == "toggle" ? !r.muted : p[3] == "on";
                return Windows(7);
            }
            if (user != null && p.Length == 2 && (p[1] == "pause" || p[1] == "next" || p[1] == "previous"))
            {
                int count = player.tracks.Count;
                if (p[1] == "pause")
                    player.paused = !player.paused;
                else
                    player.current = (player.current + (p[1] == "next" ? 1 : count - 1)) % count;
                return Windows(3);
            }
            if (p[0] == player.source && p.Length == 2 && (p[1] == "shuffle" || p[1] == "repeat"))
            {
                if (p[1] == "shuffle")
                    player.shuffle = !player.shuffle;
                else
                    player.repeat = !player.repeat;
                return Windows(3);
            }
            Console.WriteLine("  (unknown command, ignored)");
            return "";
        }

        // Raum oder alle Raeume eines Benutzers
        private IEnumerable<Room> RoomsOf(string id)
        {
            return rooms.Where(r => r.id == id || r.owner == id);
        }

        private string Assign(string roomId, string userId)
        {
            Room room = rooms.Find(r => r.id == roomId);
            if (room == null)
                return "";
            room.owner = userId;
            return Windows(1);
        }

        private string Browse(string action)
        {
            List<int> target = action.Substring(BrowsePrefix.Length + 1).Split(':').Select(int.Parse).ToList();
            Entry entry = EntryAt(target);
            if (entry.items != null)
            {
                path.Clear();
                path.AddRange(target);
                return Windows(4);
            }
            player.service = entry.service;
            player.icons = entry.icons;
            player.tracks = entry.tracks;
            player.current = 0;
            player.paused = false;
            player.playing = action;
            return Windows(3, 4);
        }

        private Entry EntryAt(IEnumerable<int> indices)
        {
            Entry entry = browse;
            foreach (int i in indices)
                entry = entry.items[i];
            return entry;
        }

        private string Windows(params int[] windows)
        {
            StringBuilder lines = new StringBuilder();
            foreach (int window in windows)
            {
                foreach (Dictionary<string, string> line in Window(window))
                {
                    Dictionary<string, string> json = new Dictionary<string, string> { { "window", window.ToString() } };
                    foreach (KeyValuePair<string, string> value in line.Where(v => v.Value != null))
                        json[value.Key] = value.Value;
                    lines.Append(JsonConvert.SerializeObject(json)).Append('\n');
                }
            }
            return lines.ToString();
        }

        private IEnumerable<Dictionary<string, string>> Window(int window)
        {
            switch (window)
            {
                case 0:
                    return List(users.Select(u => Action(u.name, "player:room:select:" + u.id, u.id == menuUser ? "1" : "0", "", "", "")));
                case 1:
                    return List(rooms.Select(r => Action(r.name, menuUser + ":room:select:" + r.id, r.owner == menuUser ? "1" : "0",
                        users.Where(u => u.id == r.owner).Select(u => u.name).FirstOrDefault() ?? "",
                        r.owner == menuUser ? "pictures/power_green.png" : r.owner != "" ? "pictures/power_blue.png" : "pictures/power_white.png", "icon")));
                case 3:
                    return Player();
                case 4:
                    Entry page = EntryAt(path);
                    List<Dictionary<string, string>> lines = new List<Dictionary<string, string>> { Line("path", "text", path.Count == 0 ? browse.text : page.text) };
                    for (int i = 0; i < page.items.Count; i++)
                    {
                        string action = string.Join(":", new[] { BrowsePrefix }.Concat(path.Concat(new[] { i }).Select(n => n.ToString())));
                        Dictionary<string, string> line = Action(page.items[i].text, action, "0", page.items[i].info, action == player.playing ? "pictures/play_white.png" : "", "");
                        line["image"] = page.items[i].image ?? "";
                        lines.Add(line);
                    }
                    lines.Add(Line("publish"));
                    return lines;
                default:
                    return rooms.Select(r => new Dictionary<string, string> { { "opcode", "slider" }, { "text", r.muted ? "Mute" : "Volume" }, { "action", r.id + ":room:volume:set" }, { "pos", r.volume.ToString() } });
            }
        }

        private IEnumerable<Dictionary<string, string>> Player()
        {
            Track playing = player.tracks[player.current];
            Dictionary<string, string> prepare = Line("prepare", "item_count", player.tracks.Count.ToString());
            prepare["url"] = url;
            List<Dictionary<string, string>> lines = new List<Dictionary<string, string>> { prepare, new Dictionary<string, string> {
                { "opcode", "player" }, { "item_id", "0" }, { "action", menuUser + ":source:" + player.source }, { "icons", player.icons },
                { "pause", player.paused ? "yes" : "no" }, { "repeat", player.repeat ? "yes" : "no" }, { "shuffle", player.shuffle ? "yes" : "no" },
                { "line_1", playing.title }, { "line_2", playing.artist }, { "line_3", playing.album }, { "service", player.service } } };
            for (int i = 0; i < player.tracks.Count; i++)
            {
                Track track = player.tracks[i];
                lines.Add(new Dictionary<string, string> { { "opcode", "action" }, { "item_id", (i + 1).ToString() }, { "text", track.title }, { "image", track.cover ?? "" },
                    { "info", track.artist }, { "icon", i == player.current ? "pictures/play_white.png" : "" }, { "action", menuUser + ":jump:" + (i + 1) } });
            }
            lines.Add(Line("publish"));
            return lines;
        }

        private static IEnumerable<Dictionary<string, string>> List(IEnumerable<Dictionary<string, string>> actions)
        {
            List<Dictionary<string, string>> lines = actions.ToList();
            lines.Insert(0, Line("prepare", "item_count", lines.Count.ToString()));
            lines.Add(Line("publish"));
            return lines;
        }

        private static Dictionary<string, string> Action(string text, string action, string state, string info, string icon, string iconAction)
        {
            return new Dictionary<string, string> { { "opcode", "action" }, { "text", text }, { "image", "" }, { "action", action }, { "state", state },
                { "info", info }, { "icon", icon }, { "icon_action", iconAction } };
        }

        private static Dictionary<string, string> Line(string opcode, string key = null, string value = null)
        {
            Dictionary<string, string> line = new Dictionary<string, string> { { "opcode", opcode } };
            if (key != null)
                line[key] = value;
            return line;
        }
    }

    internal static class Program
    {
        private static void Main(string[] args)
        {
            string address = args.Length > 0 ? args[0] : "127.0.0.1";
            int port = args.Length > 1 ? int.Parse(args[1]) : 11224;
            AudioState state = AudioState.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "state.json"));
            TcpListener listener = new TcpListener(IPAddress.Parse(address), port);
            listener.Start();
            Console.WriteLine("Solvavia server stand-in listening on " + address + ":" + port);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                Console.WriteLine("client connected: " + client.Client.RemoteEndPoint);
                new Thread(() => Serve(client, state)) { IsBackground = true }.Start();
            }
        }

        private static void Serve(TcpClient client, AudioState state)
        {
            try
            {
                using (client)
                {
                    NetworkStream stream = client.GetStream();
                    byte[] buffer = new byte[4096];
                    string pending = "";
                    int read;
                    while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        pending += Encoding.ASCII.GetString(buffer, 0, read);
                        int end;
                        while ((end = pending.IndexOf('\r')) >= 0)
                        {
                            string command = pending.Substring(0, end).Trim();
                            pending = pending.Substring(end + 1);
                            Console.WriteLine("< " + command);
                            string reply;
                            lock (state)
                            {
                                reply = state.Apply(command);
                            }
                            byte[] bytes = Encoding.UTF8.GetBytes(reply);
                            stream.Write(bytes, 0, bytes.Length);
                        }
                    }
                }
            }
            catch (IOException)
            {
            }
            Console.WriteLine("client disconnected");
        }
    }
}
