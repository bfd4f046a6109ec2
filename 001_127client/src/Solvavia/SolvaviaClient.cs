/*
 * Turns the newline-separated JSON lines a media server pushes over TCP into users, rooms, browser
 * entries, the current source and its playlist, and sends colon-separated text commands back.
 * SolvaviaClient owns a TCPClientAsync whose receive event calls OnReceiveTCP. That handler joins
 * split chunks, reads window and opcode from each line through SolvaviaIntermediateWindow, and
 * parses the same line again into the matching intermediate class. That class's implicit
 * conversion then builds the model object. Model objects live in lists deduplicated by Equals on
 * an identifier, action or index, are updated in place, and raise change events. The static
 * serverLocation, set by a window 3 prepare line, is prefixed to relative cover paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;
using fastJSON;
using System.IO;

namespace Solvavia
{
    //JsonIntermediateObject -> JsonObject (use implicit conversion)
    public class SolvaviaIntermediateObject
    {
        //JsonIntermediateObject:
        //{“text”:”<nameOfRoom>“,”action”:”<actionPath>:room:select:<usernumber>”,”image”:”<pathToAlbumCoverTumbnail>”,
        //“state”:”<isThisRoomSelected>”,”info”:”<miscInfo>”,”icon”:”<iconPathToPlayStatus>”,”icon_action”:”<iconAction>”}

        public string text { get; set; }
        /// <summary>
        /// The conversions to SolvaviaUser, SolvaviaRoom and SolvaviaSource take the part after the
        /// last colon as the identifier, so "player:room:select:6" yields "6".
        /// </summary>
        public string action { get; set; }
        public string image { get; set; }
        public string state { get; set; }
        public string info { get; set; }
        public string icon { get; set; }
        public string icon_action { get; set; }
    }

    /// <summary>
    /// Every incoming line is parsed into this type first, and OnReceiveTCP reads only window and
    /// opcode to choose a branch, plus url and item_count for prepare lines and text for path
    /// lines; all values stay strings until int.Parse is applied.
    /// </summary>
    public class SolvaviaIntermediateWindow
    {
        public string window { get; set; }
        public string opcode { get; set; }
        public string url { get; set; }
        public string image { get; set; }
        public string action { get; set; }
        public string text { get; set; }
        public string item_count { get; set; }
    }

    /// <summary>
    /// The first colon part of action names the room, text picks the setting for window 2 lines,
    /// and pos is parsed as an int by SolvaviaRoom.
    /// </summary>
    public class SolvaviaIntermediateSlider
    {
        public string text { get; set; }
        public string action { get; set; }
        public string pos { get; set; }
    }


    /// <summary>
    /// icons is read by position, one '1' or other character per control, and pause, repeat and
    /// shuffle are compared to "no" and "yes" in SolvaviaSource.updateSource.
    /// </summary>
    public class Window3Player
    {
        public string window { get; set; }
        public string opcode { get; set; }
        public string item_id { get; set; }
        public string action { get; set; }
        public string icons { get; set; }
        public string pause { get; set; }
        public string repeat { get; set; }
        public string shuffle { get; set; }
        public string line_1 { get; set; }
        public string line_2 { get; set; }
        public string line_3 { get; set; }
        public string service { get; set; }
    }

    /// <summary>
    /// One playlist row; item_id becomes SolvaviaTrack.Index, which is also the track's identity.
    /// </summary>
    public class Window3Action
    {
        public string item_id { get; set; }
        public string text { get; set; }
        public string image { get; set; }
        public string info { get; set; }
        public string icon { get; set; }
        public string action { get; set; }
    }

    //Represantation of a user object on the browser
    internal class SolvaviaBrowserObject
    {
        public string Name;
        public string Info;
        public bool IsPlaying;
        public string BrowseAction;
        public string PlayAction;

        /// <summary>
        /// Holds the path as received; the getter below decides whether it needs the server prefix.
        /// </summary>
        private string coverURL;
        public string CoverURL
        {
            get
            {
                Uri result;
                // Null, empty and absolute URIs come back unchanged, while a relative path is
                // joined to serverLocation at read time with no separator added, so serverLocation
                // S and "pictures/a.png" give S followed by "pictures/a.png", and a later prepare
                // line changes the result.
                if (string.IsNullOrEmpty(coverURL) || Uri.TryCreate(coverURL, UriKind.Absolute, out result))
                {
                    return coverURL;
                }
                else
                {
                    return string.Concat(SolvaviaClient.serverLocation, coverURL);
                }

            }

            set
            {
                this.coverURL = value;
            }
        }

        /// <summary>
        /// Assigns through the CoverURL property, which only stores the raw value.
        /// </summary>
        public SolvaviaBrowserObject(string name, string info, bool isPlaying, string coverURL, string browseAction, string playAction)
        {
            this.Name = name;
            this.Info = info;
            this.IsPlaying = isPlaying;
            this.CoverURL = coverURL;
            this.BrowseAction = browseAction;
            this.PlayAction = playAction;
        }

        //Implicit conversion from SolvaviaIntermediateObject (used by fastJSON) to SolvaviaBrowserObject
        public static implicit operator SolvaviaBrowserObject(SolvaviaIntermediateObject bo)
        {
            // Only an exact match of this icon path counts as playing; icon_action becomes
            // PlayAction and action becomes BrowseAction.
            bool isPlaying = bo.icon == "pictures/play_white.png";
            return new SolvaviaBrowserObject(bo.text, bo.info, isPlaying, bo.image, bo.action, bo.icon_action);
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Entries are equal when their BrowseAction strings match, so List.Contains in
        /// OnReceiveTCP treats two rows with the same action as one entry even if their names
        /// differ.
        /// </summary>
        public override bool Equals(object obj)
        {
            // If parameter is null, return false.
            if (Object.ReferenceEquals(obj, null))
            {
                return false;
            }

            // If parameter is of another type, return false.
            if (obj == null || this.GetType() != obj.GetType())
            {
                return false;
            }

            SolvaviaBrowserObject bo = (SolvaviaBrowserObject)obj;
            return (this.BrowseAction == bo.BrowseAction);
        }

        public override int GetHashCode()
        {
            // Hashes the same field Equals compares, keeping the two consistent.
            return this.BrowseAction.GetHashCode();
        }
    }

    //superclass for SolvaviaUser and SolvaviaRoom
    internal abstract class SolvaviaObject
    {
        /// <summary>
        /// Identifier is the part taken from the end of the action string and is the only field
        /// used for equality.
        /// </summary>
        public string Identifier;
        public string Name;
        public string Info;

        public SolvaviaObject(string identifier, string name, string info)
        {
            this.Identifier = identifier;
            this.Name = name;
            this.Info = info;
        }

        public override bool Equals(object obj)
        {
            // If parameter is null, return false.
            if (ReferenceEquals(obj, null))
            {
                return false;
            }

            // If parameter is of another type, return false.
            if (obj == null || this.GetType() != obj.GetType())
            {
                return false;
            }

            SolvaviaObject user = (SolvaviaObject)obj;
            // Equality ignores Name and Info so an incoming row with changed text is found as the
            // existing object and updated instead of added.
            return (Identifier.Equals(user.Identifier));
        }

        public override int GetHashCode()
        {
            return Identifier.GetHashCode();
        }
    }

    //Represantation of a user on the shown browser page
    internal class SolvaviaUser : SolvaviaObject
    {
        public bool Selected;

        public SolvaviaUser(string identifier, string name, bool selected, string info) : base(identifier, name, info)
        {
            this.Selected = selected;
        }

        //Implicit conversion from SolvaviaIntermediateObject (used by fastJSON) to SolvaviaUser
        public static implicit operator SolvaviaUser(SolvaviaIntermediateObject u)
        {
            //extract identifier out of action-string
            String id = u.action.Split(':').Last();
            // state "1" marks the user as selected; any other value, including empty, means not
            // selected.
            return new SolvaviaUser(id, u.text, u.state == "1", u.info);
        }

        public override string ToString()
        {
            return Name;
        }
    }


    //Represantation of a user object on the room page
    internal class SolvaviaRoom : SolvaviaObject
    {
        public bool Selected;
        /// <summary>
        /// Derived from the icon path in the conversion below, not from a separate field.
        /// </summary>
        public PowerState PowerState;
        public int Volume;
        public int Balance;
        public int Bass;
        public int Treble;

        public SolvaviaRoom(string identifier, string name, bool selected, string info, PowerState powerState) : base(identifier, name, info)
        {
            this.Selected = selected;
            this.PowerState = powerState;
        }

        //Implicit conversion from SolvaviaIntermediateObject (used by fastJSON) to SolvaviaRoom
        public static implicit operator SolvaviaRoom(SolvaviaIntermediateObject r)
        {
            //extract identifier out of action-string
            String id = r.action.Split(':').Last();
            PowerState state;
            // Example: "pictures/power_green.png" gives Mine, "pictures/power_blue.png" gives
            // Others, and any other path, such as the white power icon, gives Off.
            if (r.icon.Equals("pictures/power_green.png"))
            {
                state = PowerState.Mine;
            }
            else if (r.icon.Equals("pictures/power_blue.png"))
            {
                state = PowerState.Others;
            }
            else
            {
                state = PowerState.Off;
            }

            // Volume, Balance, Bass and Treble start at 0 and are filled later from slider lines.
            return new SolvaviaRoom(id, r.text, (r.state.Equals("1")), r.info, state);
        }

        /// <summary>
        /// Copies Name, PowerState and Selected from a freshly parsed row and returns true only if
        /// one of them differed, so OnReceiveTCP raises RoomListChanged only on a real change; Info
        /// and the sound values are left as they are.
        /// </summary>
        public bool UpdateRoom(SolvaviaRoom room)
        {
            bool changed = false;

            if (Name != room.Name)
            {
                this.Name = room.Name;
                changed = true;
            }
            if (PowerState != room.PowerState)
            {
                this.PowerState = room.PowerState;
                changed = true;
            }
            if (Selected != room.Selected)
            {
                this.Selected = room.Selected;
                changed = true;
            }

            return changed;
        }

        public void UpdateVolume(SolvaviaIntermediateSlider slider)
        {
            // pos "40" becomes 40; a non-numeric pos makes int.Parse throw FormatException.
            this.Volume = int.Parse(slider.pos);
        }

        public void UpdateSoundSettings(SolvaviaIntermediateSlider slider)
        {
            // The match is exact and case-sensitive; a slider with any other text changes nothing.
            if (slider.text.Equals("Balance"))
            {
                this.Balance = int.Parse(slider.pos);
            }
            else if (slider.text.Equals("Bass"))
            {
                this.Bass = int.Parse(slider.pos);
            }
            else if (slider.text.Equals("Treble"))
            {
                this.Treble = int.Parse(slider.pos);
            }

        }

        public override string ToString()
        {
            // Yields text like "Kitchen: Off", using the enum name of the power state.
            return string.Format("{0}: {1}", Name, PowerState);
        }
    }
    internal class MetaData
    {
        internal string Artist { get; set; }
        internal string Album { get; set; }
        internal string CoverArtURL { get; set; }
        internal string Title { get; set; }
        internal string SubTitle { get; set; }
    }
    /// <summary>
    /// The player shown in window 3; the conversion sets only Identifier, and updateSource fills
    /// the rest from the same line.
    /// </summary>
    internal class SolvaviaSource
    {
        public string Identifier;
        public StreamType Stream;
        public string Title;
        public string Subtitle;
        public bool HasPlay, HasSkipBackward, HasSkipForward, HasShuffle, HasRepeat;
        public bool IsPlaying, IsRepeating, IsShuffling;

        public string CoverURL
        {
            get
            {
                // Goes through CurrentTrack, so it depends on one playlist track being marked
                // Selected.
                return this.CurrentTrack.CoverURL;
            }
        }

        public SolvaviaTrack CurrentTrack
        {
            get
            {
                // Returns the first track with Selected set, or null when none is selected or the
                // playlist is empty.
                return this.Playlist.Find(track => track.Selected);
            }
        }


        public List<SolvaviaTrack> Playlist = new List<SolvaviaTrack>();
        public SolvaviaSource(string identifier)
        {
            this.Identifier = identifier;
        }

        /* Icons: 
         *      content_play content_fwd content_rew content_rnd content_rep
        */
        public void updateSource(Window3Player s)
        {
            s.action.Trim(':');
            // A missing service means Analog, four airable service names map to fixed values, and
            // any other name is parsed case-insensitively as a StreamType member name, throwing
            // ArgumentException if none matches.
            if (s.service == null)
                this.Stream = StreamType.Analog;
            else if (s.service.Equals("airable.radios"))
                this.Stream = StreamType.Airable;
			else if (s.service.Equals("airable.tidal"))
				this.Stream = StreamType.Tidal;
			else if (s.service.Equals("airable.deezer"))
				this.Stream = StreamType.Deezer;
			else if (s.service.Equals("airable.feeds"))
				this.Stream = StreamType.Podcasts;
			else
                this.Stream = (StreamType)StreamType.Parse(typeof(StreamType), s.service, true);
            this.Title = s.line_1;
            this.Subtitle = s.line_2;
            // The icons string is read by position: 0 play, 1 skip back, 2 skip forward, 3
            // shuffle, 4 repeat; "11001" enables play, skip back and repeat only, and a string
            // shorter than five characters throws IndexOutOfRangeException.
            this.HasPlay = (s.icons[0] == '1');
            this.HasSkipBackward = (s.icons[1] == '1');
            this.HasSkipForward = (s.icons[2] == '1');
            this.HasShuffle = (s.icons[3] == '1');
            this.HasRepeat = (s.icons[4] == '1');
            // Playing means pause is exactly "no"; shuffle and repeat are on only for exactly
            // "yes".
            this.IsPlaying = s.pause.Equals("no");
            this.IsShuffling = s.shuffle.Equals("yes");
            this.IsRepeating = s.repeat.Equals("yes");
        }

        //Implicit conversion from SolvaviaIntermediateObject (used by fastJSON) to SolvaviaSource
        public static implicit operator SolvaviaSource(SolvaviaIntermediateObject s)
        {
            //extract identifier out of action-string
            String id = s.action.Split(':').Last();

            // A new source starts with an empty Playlist, so assigning one to CurrentSource drops
            // any tracks collected before.
            return new SolvaviaSource(id);
        }
    }

    /// <summary>
    /// Identity is Index alone, so rows with the same item_id are merged in the playlist.
    /// </summary>
    internal class SolvaviaTrack
    {
        public bool Selected;
        public int Index;
        public StreamType Stream;
        public string Title;
        public string Info;
        public string SelectThis;

        private string coverURL;
        /// <summary>
        /// Same rule as SolvaviaBrowserObject.CoverURL: relative paths get serverLocation prefixed
        /// at read time.
        /// </summary>
        public string CoverURL
        {
            get
            {
                Uri result;
                if (string.IsNullOrEmpty(coverURL) || Uri.TryCreate(coverURL, UriKind.Absolute, out result))
                {
                    return coverURL;
                }
                else
                {
                    return string.Concat(SolvaviaClient.serverLocation, coverURL);
                }

            }

            set
            {
                this.coverURL = value;
            }
        }

        //SingleTrack
        //{"item_id":"%d","text":"%s","image":"%s","info":"%s","icon":"%s","action":"%s"}
        public SolvaviaTrack(bool selected, int index, string title, string info, string selectThis, string coverURL)
        {
            this.Selected = selected;
            this.Index = index;
            this.Title = title;
            this.Info = info;
            this.SelectThis = selectThis;
            this.CoverURL = coverURL;
        }

        /// <summary>
        /// Only Selected is copied, so a repeated row keeps the title, info and cover of the first
        /// one with that index.
        /// </summary>
        public void updateTrack(SolvaviaTrack otherTrack)
        {
            this.Selected = otherTrack.Selected;
        }

        //Implicit conversion from Window3Action (used by fastJSON) to SolvaviaTrack
        public static implicit operator SolvaviaTrack(Window3Action t)
        {
            //"icon":"pictures/play_white.png"
            //"action":"mc:dev:play:84" optionally this is again =selectThis
            bool playing = t.icon.Equals("pictures/play_white.png");
            // The row counts as the selected track only when its icon matches the play icon path
            // exactly, and action is kept as SelectThis to be sent back verbatim by SelectTrack.
            int index = int.Parse(t.item_id); // e.g. 0-19, end is 0
            return new SolvaviaTrack(playing, index, t.text, t.info, t.action, t.image);
        }

        public override bool Equals(object obj)
        {
            // If parameter is null, return false.
            if (Object.ReferenceEquals(obj, null))
            {
                return false;
            }

            // If parameter is of another type, return false.
            if (obj == null || this.GetType() != obj.GetType())
            {
                return false;
            }

            SolvaviaTrack track = (SolvaviaTrack)obj;
            // Compares Index only, which List.Contains and Find in OnReceiveTCP rely on.
            return (this.Index == track.Index);
        }

        public override int GetHashCode()
        {
            return Index;
        }

        public override string ToString()
        {
            return Title;
        }
    }




    /// <summary>
    /// One browser page: created anew for each window 4 path line and filled by the action lines
    /// that follow it.
    /// </summary>
    internal class SolvaviaBrowser{

        public bool IsHome;
        public List<SolvaviaBrowserObject> BrowserObjects = new List<SolvaviaBrowserObject>();

        public SolvaviaBrowser(string path)
        {
            // IsHome is true only for the exact text "Home", which GoHome and GoBack use to decide
            // whether to send anything.
            this.IsHome = path.Equals("Home");     
        }
    }


    internal class SolvaviaClient
    {
        private Selsatia.TCP.TCPClientAsync tcpClient { get; set; }
        /// <summary>
        /// Keeps the unfinished tail of the last chunk until the next chunk completes it.
        /// </summary>
        private string buffer = string.Empty;

        public List<SolvaviaUser> UserList = new List<SolvaviaUser>();
        public List<SolvaviaRoom> RoomList = new List<SolvaviaRoom>();

        //The current browser page with its objects
        public SolvaviaBrowser Browser;

        public SolvaviaSource CurrentSource;


        //Event to handle user list changes
        public event RoomListChangedEventHandler RoomListChanged;
        public event UserListChangedEventHandler UserListChanged;
        public event BrowseListChangedEventHandler BrowseListChanged;
        public event CurrentSourceChangedEventHandler CurrentSourceChanged;
        public event CurrentCoverChangedEventHandler CurrentCoverChanged;
        public event CurrentBrowserObjectChangedEventHandler CurrentBrowserObjectChanged;
        public event CurrentPlaylistChangedEventHandler CurrentPlaylistChanged;
        public event VolumeChangedEventHandler VolumeChanged;
        public event SoundSettingsChangedEventHandler SoundSettingsChanged;

        /// <summary>
        /// Static, so every client instance and every CoverURL getter share the last url from a
        /// window 3 prepare line.
        /// </summary>
        internal static string serverLocation;
        /// <summary>
        /// Number of items announced by the last window 3 prepare line; publish compares the
        /// playlist size against it.
        /// </summary>
        int playlistItemCount;

        #region Public Methods

        internal SolvaviaClient() { }

        /// <summary>
        /// The finally block builds a new TCPClientAsync even if disconnecting the old one throws,
        /// and receiving starts only when Connect reports the connection within its wait; nothing
        /// is returned, so callers check IsConnected.
        /// </summary>
        internal void Connect(string ipAddress, int port)
        {
            try
            {
                if (tcpClient != null)
                    Disconnect();
            }
            finally
            {
                this.tcpClient = new Selsatia.TCP.TCPClientAsync();
                this.tcpClient.OnReceive += OnReceiveTCP;
                if (this.tcpClient.Connect(ipAddress, port))
                    tcpClient.Receive();
            }
        }

        /// <summary>
        /// Expects tcpClient to be set; Connect calls it only after checking that.
        /// </summary>
        internal void Disconnect()
        {
            this.tcpClient.Disconnect();
            this.tcpClient.OnReceive -= OnReceiveTCP;
        }

        internal bool IsConnected()
        {
            return this.tcpClient != null && this.tcpClient.IsConnected();
        }

        internal void Send(string cmd)
        {
            // Every command is terminated with a carriage return and no line feed.
            this.tcpClient.Send(cmd + "\r");
        }

        //Action triggered when a menu button on the browser is hit, returns false if the system is already on home page
        public bool GoHome()
        {
            // Browser must already exist from a window 4 path line; the return value tells whether
            // a command was sent.
            if (!Browser.IsHome)
                this.Send("menu:home");
            return !Browser.IsHome;
        }

        //Action triggered when a menu button on the browser is hit, returns false if the system is already on home page
        public bool GoBack()
        {
            if (!Browser.IsHome)
                this.Send("menu:back");

            return !Browser.IsHome;
        }

        //Action triggered when an object on the browser is hit
        //sends a browse event for the user to see the content
        public void Browse(SolvaviaBrowserObject browserObject)
        {
            // Sends the entry's action string unchanged, as parsed from its action field.
            this.Send(browserObject.BrowseAction);

        }

        //Action triggered when an object on the browser is hit
        //sends a playL event for the user to see the playlist
        public void BrowsePlay(SolvaviaBrowserObject browserObject)
        {
            // PlayAction comes from the row's icon_action field.
            this.Send(browserObject.PlayAction);

        }

        //General command to assign a user to the display, determines the shown rooms
        /*Send commands:
         * menu:user:<user_id> select a user and go back to the main menu page (e.g. menu:user:8 )
         * menu:room:<room_id> select a room and go back to the main menu page (e.g. menu:room:3 )
         * menu:refresh refresh all information            
         * request to get user list etc (implemented by hand)
         */
        public void SelectUser(SolvaviaUser user)
        {
            // The room list is cleared first so the room rows resent after menu:refresh rebuild it
            // for the newly selected user.
            this.RoomList.Clear();
            this.Send(string.Format("menu:user:{0}", user.Identifier));
            this.Send("menu:refresh");
        }

        //general command to control a specific track
        /*Commands to control a specific track
         * <command_element>["<command_value>"]<device_id>
         * command_element can be skip, jump, play
         * device_id
         */
        public void SelectTrack(SolvaviaTrack track)
        {
            this.Send(track.SelectThis);
        }

        /*Commands to control a its current source
         * <command_element>["<command_value>"]<device_id>
         * command_element can be skip, jump, play
         * device_id
         */
        public void PreviousTrack(SolvaviaUser user)
        {
            // User "101" sends "101:previous"; NextTrack and ToggleTrack build "101:next" and
            // "101:pause" the same way.
            this.Send(string.Format("{0}:previous", user.Identifier));
        }
        public void NextTrack(SolvaviaUser user)
        {
            this.Send(string.Format("{0}:next", user.Identifier));
        }
        public void ToggleTrack(SolvaviaUser user)
        {
            this.Send(string.Format("{0}:pause", user.Identifier));
        }

        /*Commands to control a its rooms
         Volume commands
         "<device_id>:room[:volume]:[mute:on|mute:off|mute:toggle]"
         <command_element>[<command_value>]<device_id>
         Set Sound settings
         
         * <command_element>[<command_value>]<device_id>
         * command_element can be balance, bass, treble, volume
         * device_id 
         * plugin or device_id is a room
         */
        public void MuteOn(SolvaviaUser user)
        {
            // User "101" sends "101:room:mute:on"; MuteOff and ToggleMute differ only in the last
            // part.
            this.Send(string.Format("{0}:room:mute:on", user.Identifier));
        }
        public void MuteOff(SolvaviaUser user)
        {
            this.Send(string.Format("{0}:room:mute:off", user.Identifier));
        }
        public void ToggleMute(SolvaviaUser user)
        {
            this.Send(string.Format("{0}:room:mute:toggle", user.Identifier));
        }

        /* 
         "Assign a device to a room/user
         user refers to device
         * menu:room:<number_of_device_to_assign>
         <user_id>:room:select:<device_number>
         */
        public void AssignRoomToUser(SolvaviaUser user, SolvaviaRoom room)
        {
            // Clears rooms, then sends three commands; for user "101" and room "3" they are
            // "101:room:select:3", "menu:room:3" and "menu:refresh", since the second format uses
            // only the room identifier.
            this.RoomList.Clear();
            this.Send(string.Format("{0}:room:select:{1}", user.Identifier, room.Identifier));
            this.Send(string.Format("menu:room:{1}", user.Identifier, room.Identifier));
            this.Send("menu:refresh");
        }

        /* "power off device"
         <device_id>:room:off */
        public void PowerOffRoom(SolvaviaRoom room)
        {
            // Room "3" sends "3:room:off".
            this.Send(string.Format("{0}:room:off", room.Identifier));
        }

        public void ToggleShufflePlaylist()
        {
            // CurrentSource must have been set by a window 3 player line before these toggles are
            // used.
            this.Send(string.Format("{0}:shuffle", this.CurrentSource.Identifier));
        }

        public void ToggleRepeatPlaylist()
        {
            this.Send(string.Format("{0}:repeat", this.CurrentSource.Identifier));
        }

        public void AssignSourceToUser(SolvaviaUser user, SolvaviaSource source)
        {
            // User "101" and source "84" send "101:user:select:84".
            this.Send(string.Format("{0}:user:select:{1}", user.Identifier, source.Identifier));
        }

        /// <summary>
        /// The value is sent as given, with no range check here.
        /// </summary>
        public void SetGroupVolume(SolvaviaUser user, int volume)
        {
			//<user_id>:room:volume:set:<Number>
			this.Send(string.Format("{0}:room:volume:set:{1}", user.Identifier, volume));
		}
        public void SetRoomVolume(SolvaviaRoom room, int volume)
        {
			//<room_id>:room:volume:set:<Number>
			this.Send(string.Format("{0}:room:volume:set:{1}", room.Identifier, volume));
		}
        public void SetBalance(SolvaviaRoom room, int balance)
        {
			//<room_id>:room:balance:set:<Number>
			this.Send(string.Format("{0}:room:balance:set:{1}", room.Identifier, balance));
		}

        public void SetBass(SolvaviaRoom room, int bass)
        {
			//<room_id>:room:bass:set:<Number>
			this.Send(string.Format("{0}:room:bass:set:{1}", room.Identifier, bass));
		}

		public void SetTreble(SolvaviaRoom room, int treble)
        {
			//<room_id>:room:treble:set:<Number>
			this.Send(string.Format("{0}:room:treble:set:{1}", room.Identifier, treble));
		}

		#endregion

		#region Events from Solvavia to Client
		// +++ Events sent from Solvavia
		internal void OnReceiveTCP(string msg)
        {
			// Prepends the fragment kept from the previous call and clears it, so a JSON line
			// split across two reads is parsed once it is complete.
			msg = buffer + msg;
			buffer = string.Empty;

			// Trailing newlines are trimmed so a chunk ending in '\n' gives no empty last element;
			// a last piece not ending in '}' is held back, so "{a}\n{b" parses "{a}" and keeps
			// "{b" until a later "}\n" completes it.
			IEnumerable<String> res = msg.TrimEnd('\n').Split(new[] { '\n' });
			if (!res.Last().EndsWith("}"))
			{
				buffer += res.Last();
				res = res.Take(res.Count() - 1);
			}

			//Parse the json 
			foreach (string jsonLine in res)
            {
                //Parse the intermediate object with all information
                SolvaviaIntermediateWindow w = fastJSON.JSON.ToObject<SolvaviaIntermediateWindow>(jsonLine);

                //"0": {"window":"0","opcode":"prepare","item_count":"3"}
                //"0": {"window":"0","opcode":"action","text":"6. Et","image":"","action":"player:room:select:6","state":"0","info":"","icon":"","icon_action":""}
                if (w.window == "0" && w.opcode == "action")
                {
                    // The line is parsed again as the full intermediate object and converted to a
                    // user by the implicit operator.
                    SolvaviaUser user = fastJSON.JSON.ToObject<SolvaviaIntermediateObject>(jsonLine);
                    // Contains compares identifiers only, so a known user is updated in place
                    // rather than added twice.
                    if (!UserList.Contains(user))
                    {
                        UserList.Add(user);
                        UserListChanged?.Invoke();
                    }
                    else
                    {
                        // Name, Selected and Info are compared one by one, and UserListChanged
                        // fires once at most, and only if something differed.
                        SolvaviaUser user2 = UserList.Find(u => u.Identifier == user.Identifier);
                        //check update
                        bool changed = false;
                        if (user2.Name != user.Name)
                        {
                            user2.Name = user.Name;
                            changed = true;
                        }
                        if (user2.Selected != user.Selected)
                        {
                            user2.Selected = user.Selected;
                            changed = true;
                        }
                        if (user2.Info != user.Info)
                        {
                            user2.Info = user.Info;
                            changed = true;
                        }
                        if (changed)
                            UserListChanged?.Invoke();

                    }
                }
                //"1": {"window":"1","opcode":"prepare","item_count":"11"}
                //"1": {"window":"1","opcode":"action","text":"Arbeitszimmer","action":"101:room:select:3","state":"0","info":"","icon":"pictures/power_white.png","icon_action":"icon"}
                else if (w.window == "1" && w.opcode == "action")
                {
                    // Room rows follow the same add-or-update pattern, with
                    // SolvaviaRoom.UpdateRoom doing the field comparison.
                    SolvaviaRoom room = fastJSON.JSON.ToObject<SolvaviaIntermediateObject>(jsonLine);
                    if (!RoomList.Contains(room))
                    {
                        RoomList.Add(room);
                        RoomListChanged?.Invoke();
                    }
                    else
                    {
                        SolvaviaRoom room2 = RoomList.Find(x => x.Equals(room));
                        if (room2.UpdateRoom(room))
                            RoomListChanged?.Invoke();
                    }

                }
                //{"window":"2","opcode":"slider","text":"Balance","action":"1:room:balance:set","pos":"100"}
                else if (w.window == "2" && w.opcode == "slider")
                {
                    // Example: action "1:room:balance:set" looks up room "1"; a slider for a room
                    // not in RoomList is ignored and raises no event.
                    SolvaviaIntermediateSlider slider = fastJSON.JSON.ToObject<SolvaviaIntermediateSlider>(jsonLine);
                    SolvaviaRoom room = RoomList.Find(r => r.Identifier.Equals(slider.action.Split(':').First()));
                    if (room != null)
                    {
                        room.UpdateSoundSettings(slider);
                        SoundSettingsChanged?.Invoke();
                    }
                }
                else if (w.window == "3" && w.opcode == "prepare")
                {
                    // A prepare line sets the cover prefix, empties the current playlist and
                    // records how many rows should follow before publish.
                    serverLocation = w.url;
                    if (this.CurrentSource != null)
                        this.CurrentSource.Playlist.Clear();
                    playlistItemCount = int.Parse(w.item_count);
                }
                else if (w.window == "3" && w.opcode == "player")
                {
                    // Each player line replaces CurrentSource with a new object holding only the
                    // identifier, then reparses the same line as Window3Player to fill stream
                    // type, titles and control flags.
                    CurrentSource = fastJSON.JSON.ToObject<SolvaviaIntermediateObject>(jsonLine);
                    CurrentSource.updateSource(fastJSON.JSON.ToObject<Window3Player>(jsonLine));
                    CurrentSourceChanged?.Invoke(); //A player is selected
                }
                else if (w.window == "3" && w.opcode == "action")
                {
                    // The track takes the stream type of the current source; with no CurrentSource
                    // it is dropped and no event fires.
                    SolvaviaTrack track = fastJSON.JSON.ToObject<Window3Action>(jsonLine);
                    if (CurrentSource != null)
                    {
                        track.Stream = CurrentSource.Stream;
                        if (!CurrentSource.Playlist.Contains(track))
                        {
                            CurrentSource.Playlist.Add(track);
                        }
                        else
                        {
                            SolvaviaTrack track2 = CurrentSource.Playlist.Find(t => t.Equals(track));
                            track2.updateTrack(track);
                        }
                    }
                    // CurrentCoverChanged fires for each selected row, also when it only updated
                    // an existing track.
                    if (track.Selected && CurrentSource != null)
                        CurrentCoverChanged?.Invoke();
                }
                else if (w.window == "3" && w.opcode == "publish")
                {
                    // The playlist event fires only when the collected count equals item_count;
                    // with 3 announced and 2 distinct rows received, nothing is raised.
                    if (CurrentSource != null && CurrentSource.Playlist.Count() == playlistItemCount)
                        CurrentPlaylistChanged?.Invoke();
                }

                //{"window":"4","opcode":"path","text":"Home"}
                else if (w.window == "4" && w.opcode == "path")
                {
                    // A path line starts a new page, discarding the previous page's entries.
                    Browser = new SolvaviaBrowser(w.text);
                }
                //{"window":"4","opcode":"action","text":"All Players","image":"","action":"main_plugin:home:0:1","state":"0","info":"9 item(s)","icon":"","icon_action":""}
                //{"window":"4","opcode":"action","text":"Favorite Artists","info":"2 item(s)","icon":"","icon_action":"main_plugin:home:menu_7427_0:139"}
                //{"window":"4","opcode":"action","text":"Favorite Albums","info":"5 item(s)","icon":"","icon_action":"main_plugin:home:menu_7429_0:140"}
                //{"window":"4","opcode":"action","text":"Airable Radio","image":"http://192.168.1.120:80/www//pictures/icons/radio-favorites.png","info":"4 item(s)","icon":"","icon_action":"main_plugin:home:menu_10245:186"}
                //{"window":"4","opcode":"action","text":"TuneIn Radio","image":"http://192.168.1.120:80/www//pictures/icons/radio-live.png","info":"4 item(s)","icon":"","icon_action":"main_plugin:home:menu_10246:187"}
                //{"window":"4","opcode":"action","text":"Internet Radio","info":"5 item(s)","icon":"","icon_action":"main_plugin:home:menu_7439_0:141"}
                else if (w.window == "4" && w.opcode == "action")
                {
                    // Browser must already exist from a path line; entries with an existing
                    // BrowseAction are not added again.
                    SolvaviaBrowserObject browserObject = fastJSON.JSON.ToObject<SolvaviaIntermediateObject>(jsonLine);
                    if (!Browser.BrowserObjects.Contains(browserObject))
                    {
                        Browser.BrowserObjects.Add(browserObject);
                    }
                    // The event fires for a playing entry whether or not it was just added.
                    if (browserObject.IsPlaying)
                    {
                        CurrentBrowserObjectChanged?.Invoke();
                    }
                }
                else if (w.window == "4" && w.opcode == "publish")
                {
                    // Listeners are told the page is complete once the server sends publish for
                    // window 4.
                    BrowseListChanged?.Invoke();
                }

                //Can be used for debugging purposes only
                else if (w.window == "6")//{"window":"6","opcode":"action","text":"Volume","action":"home:room:volume"}
                {
                    // Window 6 lines only get printed, formatted, to the console.
                    System.Console.WriteLine(
                        JSON.Beautify(jsonLine)
                        );
                }
                else if (w.window == "7" && w.opcode == "slider") //{"window":"7","opcode":"slider","text":"Volume","action":"1:room:volume:set","pos":"40"}
                {
                    // Window 7 volume sliders update the room named by the action's first colon
                    // part, like the window 2 sound sliders.
                    SolvaviaIntermediateSlider slider = fastJSON.JSON.ToObject<SolvaviaIntermediateSlider>(jsonLine);
                    SolvaviaRoom room = RoomList.Find(r => r.Identifier.Equals(slider.action.Split(':').First()));
                    if (room != null)
                    {
                        room.UpdateVolume(slider);
                        VolumeChanged?.Invoke();
                    }
                }


            }

        }

		#endregion

    }   

}
