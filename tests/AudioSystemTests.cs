/*
 * Each test gets a fresh fixture: the constructor starts a loopback listener, lets AudioSystem
 * connect to it and accepts that socket. The test can then feed server lines straight into the
 * client with Receive and read the commands the client sends with Commands. Most tests first pick
 * a user through SelectAnna, then push room, slider, player or browse lines and compare the exact
 * command strings that arrive, in order. A second class checks connecting where nothing listens,
 * reconnecting, and a full accept queue.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using hs_client_solvavia;
using Selsatia.TCP;
using Solvavia;
using Xunit;

namespace Solvavia.Tests
{
    // AudioSystem ueber seinen SolvaviaClient und TCPClientAsync gegen einen Listener auf 127.0.0.1,
    // der die ankommenden Befehle liest. Ohne registrierte Handler braucht AudioSystem keinen Dispatcher.
    public class AudioSystemTests : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system choose a free port; the constructor reads the real port back from
        /// LocalEndpoint.
        /// </summary>
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly AudioSystem system = new AudioSystem();
        private readonly Socket server;
        /// <summary>
        /// Holds text read from the socket but not yet returned by Commands, so a read that brings
        /// more than the requested commands loses nothing.
        /// </summary>
        private string received = "";

        /// <summary>
        /// Two user entries joined by '|', which Receive splits into separate lines; SelectUser
        /// later sends the number at the end of each action, 101 or 102.
        /// </summary>
        private const string Users =
            "{'window':'0','opcode':'action','text':'Anna','image':'','action':'player:room:select:101','state':'1','info':'','icon':'','icon_action':''}|" +
            "{'window':'0','opcode':'action','text':'Ben','image':'','action':'player:room:select:102','state':'0','info':'Gast','icon':'','icon_action':''}";
        /// <summary>
        /// Three rooms for user 101 with green, blue and white power icons; the first is the
        /// selected user's own room in the volume and power tests.
        /// </summary>
        private const string Rooms =
            "{'window':'1','opcode':'action','text':'Wohnzimmer','action':'101:room:select:1','state':'1','info':'','icon':'pictures/power_green.png','icon_action':'icon'}|" +
            "{'window':'1','opcode':'action','text':'Kueche','action':'101:room:select:2','state':'0','info':'Ben','icon':'pictures/power_blue.png','icon_action':'icon'}|" +
            "{'window':'1','opcode':'action','text':'Bad','action':'101:room:select:3','state':'0','info':'','icon':'pictures/power_white.png','icon_action':'icon'}";

        public AudioSystemTests()
        {
            listener.Start();
            // Connects before AcceptSocket runs; the listener queues the pending connection, so
            // the blocking accept below returns it at once.
            system.InitializeSolvavia("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port, null);
            server = listener.AcceptSocket();
            // A missing command then makes Commands fail after five seconds instead of blocking
            // the test forever.
            server.ReceiveTimeout = 5000;
        }

        public void Dispose()
        {
            system.FinalizeSolvavia();
            server.Close();
            listener.Stop();
        }

        private void Receive(string lines)
        {
            // Skips the socket: the lines go to OnReceiveTCP directly on the test thread, so the
            // lists are updated before the next statement.
            system.client.OnReceiveTCP(ServerLines.Of(lines.Split('|')));
        }

        // die naechsten Befehle, die beim Server ankommen (ohne das abschliessende \r)
        private string[] Commands(int count)
        {
            byte[] buffer = new byte[4096];
            // One socket read may bring several commands or only part of one. Example: count 2
            // with "a\rb\rc" buffered splits into a, b, c; a and b are returned and "c" stays in
            // received.
            while (received.Count(c => c == '\r') < count)
            {
                int read = server.Receive(buffer);
                // A read of 0 means the client closed the connection; the message shows what had
                // arrived by then.
                Assert.True(read > 0, "connection closed after: " + received);
                received += Encoding.ASCII.GetString(buffer, 0, read);
            }
            string[] all = received.Split('\r');
            received = string.Join("\r", all.Skip(count));
            return all.Take(count).ToArray();
        }

        private SolvaviaUser SelectAnna()
        {
            Receive(Users);
            SolvaviaUser anna = system.GetUserByIndex(0);
            system.SelectUser(anna);
            // Consumes the two commands of the selection, so later Commands calls start after
            // them.
            Assert.Equal(new[] { "menu:user:101", "menu:refresh" }, Commands(2));
            return anna;
        }

        [Fact]
        public void TheClientReceivesTheServersLinesAndRefreshesUntilItIsFinalized()
        {
            int pages = 0;
            system.client.BrowseListChanged += () => pages++;
            // These lines arrive through the real socket rather than Receive, so the loop below
            // polls for up to five seconds until BrowseListChanged has been raised.
            server.Send(Encoding.UTF8.GetBytes(ServerLines.Of(Users.Split('|')) + ServerLines.Of("{'window':'4','opcode':'path','text':'Home'}", "{'window':'4','opcode':'publish'}")));
            Stopwatch wait = Stopwatch.StartNew();
            while (pages < 1 && wait.ElapsedMilliseconds < 5000)
            {
                Thread.Sleep(20);
            }
            Assert.Equal(new[] { "Anna", "Ben" }, system.client.UserList.Select(u => u.Name));

            // schliesst der Server seine Seite, kommt nichts ein zweites Mal an
            server.Shutdown(SocketShutdown.Send);
            // The pause gives the client time to see the end of the stream before the count is
            // checked.
            Thread.Sleep(300);
            Assert.Equal(1, pages);

            // Only the server's send direction was shut down, so the client can still send and the
            // refresh arrives.
            system.Update();
            Assert.Equal(new[] { "menu:refresh" }, Commands(1));

            system.FinalizeSolvavia();
            // Receive returning 0 shows that FinalizeSolvavia closed the client's side of the
            // connection.
            Assert.Equal(0, server.Receive(new byte[16]));
        }

        [Fact]
        public void UserListHighlightsTheSelectedUserAndSelectingSendsUserAndRefresh()
        {
            Receive(Users);
            List<Solvavia_ListeDataItem> list = system.getUserList();
            Assert.Equal(new[] { "Anna", "Ben" }, list.Select(i => i.myText2));
            // The info text goes to myText1 and the name to myText2; only the entry with state 1
            // is highlighted.
            Assert.Equal(new[] { "", "Gast" }, list.Select(i => i.myText1));
            Assert.Equal(new[] { true, false }, list.Select(i => i.isHighlighted));

            system.SelectUser(system.GetUserByIndex(1));
            Assert.Equal(new[] { "menu:user:102", "menu:refresh" }, Commands(2));
            // An index past the two users gives null.
            Assert.Null(system.GetUserByIndex(2));
        }

        [Fact]
        public void TransportCommandsGoToTheUserAndToTheCurrentSource()
        {
            SelectAnna();
            // The player line names source 12 in its action: play/pause, next and previous are
            // expected at user 101, shuffle and repeat at source 12.
            Receive("{'window':'3','opcode':'player','item_id':'0','action':'101:source:12','icons':'11111','pause':'no','repeat':'no','shuffle':'no','line_1':'T','line_2':'A','service':'music'}");

            system.TogglePlayPause();
            system.SkipForward();
            system.SkipBackward();
            system.ToggleShuffle();
            system.ToggleRepeat();

            Assert.Equal(new[] { "101:pause", "101:next", "101:previous", "12:shuffle", "12:repeat" }, Commands(5));
        }

        [Fact]
        public void VolumeStartsAtTheSelectedUsersRoomStaysWithin0To40AndMuteToggles()
        {
            SolvaviaUser anna = SelectAnna();
            Receive(Rooms);
            // Annas Raum ist der erste (power_green), nicht der letzte in der Liste
            Receive("{'window':'7','opcode':'slider','text':'Volume','action':'1:room:volume:set','pos':'25'}|" +
                "{'window':'7','opcode':'slider','text':'Volume','action':'3:room:volume:set','pos':'12'}");

            // The slider of room 1 starts the level at 25; one step up gives 26, sent with the
            // user ID 101 rather than the room ID.
            system.VolumeUp();
            Assert.Equal(new[] { "101:room:volume:set:26" }, Commands(1));
            // Fifteen more steps would reach 41, but the last one sends 40; every step still sends
            // a command, even at the limit.
            for (int i = 0; i < 15; i++)
            {
                system.VolumeUp();
            }
            Assert.Equal("101:room:volume:set:40", Commands(15).Last());
            // From 40, the 40th step reaches 0 and the 41st stays at 0, so the last two of the 41
            // commands both carry 0.
            for (int i = 0; i < 41; i++)
            {
                system.VolumeDown();
            }
            Assert.Equal(new[] { "101:room:volume:set:0", "101:room:volume:set:0" }, Commands(41).Skip(39));

            system.ToggleMute();
            // Here the room is addressed by its own ID, 2 from the second room's action.
            system.client.SetRoomVolume(system.GetRoomByIndex(1), 17);
            Assert.Equal(new[] { "101:room:mute:toggle", "2:room:volume:set:17" }, Commands(2));
        }

        [Fact]
        public void TogglePowerSwitchesOffTheOwnRoomAndAssignsTheOthersAndRefreshesTheList()
        {
            SolvaviaUser anna = SelectAnna();
            Receive(Rooms);
            List<RefreshType> refreshes = new List<RefreshType>();
            system.OnRefresh = (sender, type) => refreshes.Add(type);
            // Copied first, because RoomList is empty after the toggles.
            SolvaviaRoom[] rooms = system.client.RoomList.ToArray();

            // The user's own room is switched off by its room ID 1.
            system.TogglePower(rooms[0], anna);
            Assert.Equal(new[] { "1:room:off" }, Commands(1));
            system.TogglePower(rooms[1], anna);
            system.TogglePower(rooms[2], anna);
            // Each other room is selected for user 101, then chosen through the menu and
            // refreshed; all three toggles raise a RoomList refresh each.
            Assert.Equal(new[] { "101:room:select:2", "menu:room:2", "menu:refresh", "101:room:select:3", "menu:room:3", "menu:refresh" }, Commands(6));
            Assert.Equal(new[] { RefreshType.RoomList, RefreshType.RoomList, RefreshType.RoomList }, refreshes.ToArray());
            Assert.Empty(system.client.RoomList);
        }

        [Fact]
        public void RoomListsShowAPowerIconPerStateAndHighlightTheSelectedRooms()
        {
            Receive(Rooms);
            List<Solvavia_ListeDataItem> list = system.getRoomList(null);
            // The three rooms' entries give the on_me, on_other and off icons in order; only the
            // first, with state 1, is highlighted.
            Assert.Equal(new[] { "1-27_solvavia_power_on_me.xaml", "1-27_solvavia_power_on_other.xaml", "1-27_solvavia_power_off.xaml" }, list.Select(i => i.myIcon));
            Assert.Equal(new[] { true, false, false }, list.Select(i => i.isHighlighted));
            Assert.Equal(new[] { "Wohnzimmer", "Kueche", "Bad" }, list.Select(i => i.myText2));
            Assert.Equal(new[] { "", "Ben", "" }, list.Select(i => i.myText1));

            List<Solvavia_ListeDataItem> converted = system.convertRoomList(system.client.RoomList);
            // Compares icon, name and highlight as joined strings, so both list builders must
            // agree entry by entry.
            Assert.Equal(list.Select(i => i.myIcon + i.myText2 + i.isHighlighted), converted.Select(i => i.myIcon + i.myText2 + i.isHighlighted));
        }

        [Fact]
        public void BrowseListMarksThePlayingEntryAndBrowsingSendsItsActionOrGoesBack()
        {
            // The url of the prepare line is the base for relative image paths in the browse
            // entries.
            Receive("{'window':'3','opcode':'prepare','url':'http://127.0.0.1:8080/','item_count':'0'}|" +
                "{'window':'4','opcode':'path','text':'Radio'}|" +
                "{'window':'4','opcode':'action','text':'Sender 1','image':'pictures/r1.png','action':'main_plugin:home:0:0','state':'0','info':'Pop','icon':'pictures/play_white.png','icon_action':''}|" +
                "{'window':'4','opcode':'action','text':'Sender 2','image':'http://cdn/r2.png','action':'main_plugin:home:0:1','state':'0','info':'Jazz','icon':'','icon_action':''}");

            List<Solvavia_ListeDataItem> list = system.getBrowseList("play.xaml", "playing.xaml");
            // The first entry, with a play icon in its line, gets the playing icon; the second,
            // with an empty icon, gets the play icon.
            Assert.Equal(new[] { "playing.xaml", "play.xaml" }, list.Select(i => i.myActionIcon));
            // The relative image is joined to the prepare url; the absolute one is kept as it is.
            Assert.Equal(new[] { "http://127.0.0.1:8080/pictures/r1.png", "http://cdn/r2.png" }, list.Select(i => i.myImageName));
            Assert.Equal(new[] { "Pop", "Jazz" }, list.Select(i => i.myText1));

            system.BrowseList(list[1]);
            // Under the path "Radio" going back succeeds and sends menu:back after the entry's
            // action.
            Assert.True(system.BrowseBack());
            Assert.Equal(new[] { "main_plugin:home:0:1", "menu:back" }, Commands(2));

            Receive("{'window':'4','opcode':'path','text':'Home'}");
            // At "Home" going back gives false and sends nothing, so the next command is the
            // refresh from Update.
            Assert.False(system.BrowseBack());
            system.Update();
            Assert.Equal(new[] { "menu:refresh" }, Commands(1));
        }
    }

    public class TcpConnectTests
    {
        [Fact]
        public void ConnectWhereNothingListensAnswersFalseAndAReconnectThenSucceeds()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // Stopping the listener leaves a port where nothing listens.
            listener.Stop();

            Assert.False(new TCPClientAsync().Connect("127.0.0.1", port));

            // wie show: der Client, dessen Verbindung fehlschlug, verbindet sich neu
            SolvaviaClient client = new SolvaviaClient();
            Assert.False(client.IsConnected());
            client.Connect("127.0.0.1", port);
            // A failed Connect leaves the client disconnected; the same client connects once a
            // listener runs on that port again.
            Assert.False(client.IsConnected());
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            client.Connect("127.0.0.1", port);
            Assert.True(client.IsConnected());
            client.Disconnect();
            Assert.False(client.IsConnected());
            listener.Stop();

            // die Warteschlange des Servers ist voll: ein weiterer Client und ein neues Connect ohne
            // Disconnect warten auf die eigene Verbindung, die nicht zustande kommt
            listener = new TcpListener(IPAddress.Loopback, 0);
            // Nothing accepts here, so only the accept queue of size 0 decides which connects
            // complete.
            listener.Start(0);
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            TCPClientAsync first = new TCPClientAsync();
            Assert.True(first.Connect("127.0.0.1", port));
            Assert.False(new TCPClientAsync().Connect("127.0.0.1", port));
            Assert.False(first.Connect("127.0.0.1", port));
            first.Disconnect();
            listener.Stop();
        }
    }
}
