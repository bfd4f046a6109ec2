/*
 * Tests that feed the client JSON server lines through OnReceiveTCP and check the user, room,
 * source, playlist and browser state it builds, along with how often each change event fires. The
 * window field picks the target: 0 users, 1 rooms, 2 and 7 sound and volume, 3 the current source
 * and playlist, 4 the browser. Each test subscribes counters to the events before sending, so the
 * counts include the first fill.
 */
using System.Linq;
using Solvavia;
using Xunit;

namespace Solvavia.Tests
{
    public class SolvaviaClientTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test starts with a fresh client and
        /// empty lists.
        /// </summary>
        private readonly SolvaviaClient client = new SolvaviaClient();

        /// <summary>
        /// User line whose identifier is expected to be 101, the last segment of its action; state
        /// 1 makes it Selected.
        /// </summary>
        private const string Anna = "{'window':'0','opcode':'action','text':'Anna','image':'','action':'player:room:select:101','state':'1','info':'','icon':'','icon_action':''}";
        /// <summary>
        /// Three room lines joined with '|' so a test can send all of them with Split or pick one
        /// by index; the icon colour is what sets each room's power state.
        /// </summary>
        private const string Rooms =
            "{'window':'1','opcode':'action','text':'Wohnzimmer','action':'101:room:select:1','state':'1','info':'','icon':'pictures/power_green.png','icon_action':'icon'}|" +
            "{'window':'1','opcode':'action','text':'Kueche','action':'101:room:select:2','state':'0','info':'','icon':'pictures/power_blue.png','icon_action':'icon'}|" +
            "{'window':'1','opcode':'action','text':'Bad','action':'101:room:select:3','state':'0','info':'','icon':'pictures/power_white.png','icon_action':'icon'}";

        /// <summary>
        /// Accepts several lines and sends them as one chunk, each with its quotes swapped and a
        /// trailing newline.
        /// </summary>
        private void Receive(params string[] lines)
        {
            client.OnReceiveTCP(ServerLines.Of(lines));
        }

        [Fact]
        public void Window0AddsUsersAndUpdatesThemOnlyWhenTheyChange()
        {
            int changes = 0;
            client.UserListChanged += () => changes++;

            // A prepare line and then two users: two events, one for each added user.
            Receive("{'window':'0','opcode':'prepare','item_count':'2'}", Anna,
                "{'window':'0','opcode':'action','text':'Ben','image':'','action':'player:room:select:102','state':'0','info':'','icon':'','icon_action':''}");
            // Resending Anna unchanged must not raise the event, so the count stays at 2.
            Receive(Anna);
            Assert.Equal(2, changes);
            Assert.Equal(new[] { "101", "102" }, client.UserList.Select(u => u.Identifier));
            Assert.True(client.UserList[0].Selected);

            // Same identifier 102 with new name, state and info: Ben is updated in place at index
            // 1 and the count rises to 3.
            Receive("{'window':'0','opcode':'action','text':'Benno','image':'','action':'player:room:select:102','state':'1','info':'Gast','icon':'','icon_action':''}");
            Assert.Equal(3, changes);
            SolvaviaUser ben = client.UserList[1];
            Assert.Equal(new object[] { "Benno", true, "Gast" }, new object[] { ben.Name, ben.Selected, ben.Info });
        }

        [Fact]
        public void Window1TakesThePowerStateFromTheIconAndRaisesOnlyOnChange()
        {
            int changes = 0;
            client.RoomListChanged += () => changes++;

            Receive(Rooms.Split('|'));
            // Green maps to Mine, blue to Others and white to Off.
            Assert.Equal(new[] { PowerState.Mine, PowerState.Others, PowerState.Off }, client.RoomList.Select(r => r.PowerState).ToArray());
            Assert.Equal(new[] { "1", "2", "3" }, client.RoomList.Select(r => r.Identifier));
            Assert.Equal(new[] { true, false, false }, client.RoomList.Select(r => r.Selected));
            Assert.Equal(3, changes);

            // Resending the kitchen line unchanged raises no event.
            Receive(Rooms.Split('|')[1]);
            Assert.Equal(3, changes);
            // Only the icon changes, from blue to white, so one event fires and the power state
            // becomes Off.
            Receive("{'window':'1','opcode':'action','text':'Kueche','action':'101:room:select:2','state':'0','info':'','icon':'pictures/power_white.png','icon_action':'icon'}");
            Assert.Equal(4, changes);
            Assert.Equal(PowerState.Off, client.RoomList[1].PowerState);
        }

        [Fact]
        public void Window2And7SetSoundAndVolumeOfTheRoomNamedInTheAction()
        {
            int sound = 0, volume = 0;
            client.SoundSettingsChanged += () => sound++;
            client.VolumeChanged += () => volume++;
            Receive(Rooms.Split('|'));

            // The leading number of the action picks the room by identifier: 2 is the kitchen. The
            // last slider names room 9, which does not exist, so it is dropped without an event.
            Receive("{'window':'2','opcode':'slider','text':'Balance','action':'2:room:balance:set','pos':'60'}",
                "{'window':'2','opcode':'slider','text':'Bass','action':'2:room:bass:set','pos':'7'}",
                "{'window':'2','opcode':'slider','text':'Treble','action':'2:room:treble:set','pos':'3'}",
                "{'window':'7','opcode':'slider','text':'Volume','action':'2:room:volume:set','pos':'25'}",
                "{'window':'7','opcode':'slider','text':'Volume','action':'9:room:volume:set','pos':'30'}");

            SolvaviaRoom kitchen = client.RoomList[1];
            // Expected values come straight from the pos fields; the living room keeps volume 0.
            Assert.Equal(new[] { 60, 7, 3, 25 }, new[] { kitchen.Balance, kitchen.Bass, kitchen.Treble, kitchen.Volume });
            Assert.Equal(0, client.RoomList[0].Volume);
            // One sound event for each window 2 slider, and one volume event because the slider
            // for room 9 raises none.
            Assert.Equal(3, sound);
            Assert.Equal(1, volume);
        }

        [Fact]
        public void Window3BuildsSourceAndPlaylistAndPublishesWhenComplete()
        {
            int source = 0, cover = 0, playlist = 0;
            client.CurrentSourceChanged += () => source++;
            client.CurrentCoverChanged += () => cover++;
            client.CurrentPlaylistChanged += () => playlist++;

            // Fenster 3 vor dem ersten player: kein Fehler, kein Ereignis, die folgenden Zeilen gelten
            Receive("{'window':'3','opcode':'action','item_id':'1','text':'Eins','image':'','info':'','icon':'pictures/play_white.png','action':'101:jump:1'}",
                "{'window':'3','opcode':'publish'}",
                "{'window':'3','opcode':'prepare','url':'http://127.0.0.1:8080/','item_count':'2'}",
                "{'window':'3','opcode':'player','item_id':'0','action':'101:source:12','icons':'10101','pause':'no','repeat':'yes','shuffle':'no','line_1':'Titel','line_2':'Kuenstler','line_3':'Album','service':'airable.tidal'}",
                "{'window':'3','opcode':'action','item_id':'1','text':'Eins','image':'covers/1.png','info':'A','icon':'','action':'101:jump:1'}",
                "{'window':'3','opcode':'action','item_id':'2','text':'Zwei','image':'http://cdn/2.png','info':'B','icon':'pictures/play_white.png','action':'101:jump:2'}",
                "{'window':'3','opcode':'publish'}");

            // The identifier 12 is the last segment of the player action, and the service
            // airable.tidal gives StreamType.Tidal.
            SolvaviaSource s = client.CurrentSource;
            Assert.Equal("12", s.Identifier);
            Assert.Equal(StreamType.Tidal, s.Stream);
            // The icons digits map in order to play, skip backward, skip forward, shuffle and
            // repeat: 10101 gives true, false, true, false, true.
            Assert.Equal(new[] { true, false, true, false, true }, new[] { s.HasPlay, s.HasSkipBackward, s.HasSkipForward, s.HasShuffle, s.HasRepeat });
            // pause 'no' means playing, and repeat 'yes' means repeating.
            Assert.Equal(new[] { true, false, true }, new[] { s.IsPlaying, s.IsShuffling, s.IsRepeating });
            Assert.Equal(new[] { "Titel", "Kuenstler" }, new[] { s.Title, s.Subtitle });
            // The current track is Zwei, the item whose icon is play_white, and its absolute image
            // becomes the source cover unchanged.
            Assert.Equal("Zwei", s.CurrentTrack.Title);
            Assert.Equal("http://cdn/2.png", s.CoverURL);
            // The relative image covers/1.png is prefixed with the url from the prepare line.
            Assert.Equal("http://127.0.0.1:8080/covers/1.png", s.Playlist[0].CoverURL);
            // The early action and publish raised nothing, so each event fired exactly once, at
            // the complete publish.
            Assert.Equal(new[] { 1, 1, 1 }, new[] { source, cover, playlist });

            // eine Liste, der Titel fehlen, wird nicht veroeffentlicht; ohne Dienst ist die Quelle analog
            Receive("{'window':'3','opcode':'prepare','url':'http://127.0.0.1:8080/','item_count':'3'}",
                "{'window':'3','opcode':'player','item_id':'0','action':'101:source:5','icons':'00000','pause':'yes','repeat':'no','shuffle':'yes','line_1':'Line in','line_2':''}",
                "{'window':'3','opcode':'action','item_id':'1','text':'Eins','image':'','info':'','icon':'','action':'101:jump:1'}",
                "{'window':'3','opcode':'publish'}");
            // The source already shows the new player line with no service, while the playlist
            // count stays at 1 because only one of three announced items arrived.
            Assert.Equal(StreamType.Analog, client.CurrentSource.Stream);
            Assert.Equal(1, playlist);
        }

        [Fact]
        public void Window4BuildsTheBrowserPage()
        {
            int page = 0, playing = 0;
            client.BrowseListChanged += () => page++;
            client.CurrentBrowserObjectChanged += () => playing++;

            Receive("{'window':'4','opcode':'path','text':'Radio'}",
                "{'window':'4','opcode':'action','text':'Sender 1','image':'pictures/r1.png','action':'main_plugin:home:0:1','state':'0','info':'Pop','icon':'pictures/play_white.png','icon_action':'main_plugin:play:0:1'}",
                "{'window':'4','opcode':'action','text':'Sender 2','image':'','action':'main_plugin:home:0:2','state':'0','info':'Jazz','icon':'','icon_action':'main_plugin:play:0:2'}",
                "{'window':'4','opcode':'publish'}");

            // Any path other than Home means the browser is not at its root.
            Assert.False(client.Browser.IsHome);
            SolvaviaBrowserObject first = client.Browser.BrowserObjects[0];
            Assert.Equal(new[] { "Sender 1", "Pop", "main_plugin:home:0:1", "main_plugin:play:0:1" }, new[] { first.Name, first.Info, first.BrowseAction, first.PlayAction });
            // Only the object whose icon is play_white counts as playing.
            Assert.Equal(new[] { true, false }, client.Browser.BrowserObjects.Select(b => b.IsPlaying));
            Assert.Equal(new[] { 1, 1 }, new[] { page, playing });

            // A Home path alone, with no publish, marks the browser as home and clears the
            // objects.
            Receive("{'window':'4','opcode':'path','text':'Home'}");
            Assert.True(client.Browser.IsHome);
            Assert.Empty(client.Browser.BrowserObjects);
        }

        [Fact]
        public void AnEmptyImageStaysEmptyAndARelativeOneGetsTheServersLocation()
        {
            // The window 3 prepare line supplies the server url that the window 4 images below are
            // resolved against.
            Receive("{'window':'3','opcode':'prepare','url':'http://127.0.0.1:8080/','item_count':'1'}",
                "{'window':'3','opcode':'player','item_id':'0','action':'101:source:12','icons':'11111','pause':'no','repeat':'no','shuffle':'no','line_1':'T','line_2':'A','service':'music'}",
                "{'window':'3','opcode':'action','item_id':'1','text':'Eins','image':'','info':'','icon':'pictures/play_white.png','action':'101:jump:1'}",
                "{'window':'3','opcode':'publish'}",
                "{'window':'4','opcode':'path','text':'Radio'}",
                "{'window':'4','opcode':'action','text':'Sender 1','image':'','action':'main_plugin:home:0:1','state':'0','info':'','icon':'','icon_action':''}",
                "{'window':'4','opcode':'action','text':'Sender 2','image':'pictures/r2.png','action':'main_plugin:home:0:2','state':'0','info':'','icon':'','icon_action':''}",
                "{'window':'4','opcode':'publish'}");

            // An empty image stays empty and gets no server prefix.
            Assert.Equal("", client.CurrentSource.CoverURL);
            Assert.Equal(new[] { "", "http://127.0.0.1:8080/pictures/r2.png" }, client.Browser.BrowserObjects.Select(b => b.CoverURL));
        }

        [Fact]
        public void ALineSplitAcrossTwoReceivesIsParsedOnce()
        {
            int changes = 0;
            client.UserListChanged += () => changes++;
            string line = ServerLines.Of(Anna);

            // Thirty characters cut the Anna line mid-JSON; the client must hold the fragment and
            // add no user yet.
            client.OnReceiveTCP(line.Substring(0, 30));
            Assert.Empty(client.UserList);
            // The rest arrives with the newline, so the joined line is parsed once, giving a
            // single user and one event.
            client.OnReceiveTCP(line.Substring(30));

            Assert.Equal("Anna", client.UserList.Single().Name);
            Assert.Equal(1, changes);
        }
    }
}
