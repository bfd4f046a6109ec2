/*
 * Shows and drives a networked audio player inside a host quad: a navigator bar for user, room,
 * source and volume, a player area with cover, title, artist, transport and amplifier controls, a
 * shared list area and a volume group. Call order matters: the constructor creates the
 * AudioSystem, init stores the id, title and zoom callbacks, onDesignData parses the layout XML,
 * onProjectData reads the connection settings, run creates the cover image and starts the audio
 * system, and show builds the UI, registers callbacks and connects. clear removes the UI in
 * roughly reverse order, while the AudioSystem lives on until onHaltPlugin. The fields uiMode,
 * selectedListType, isShowingList and selectedUser are shared by the click handlers, the zoom
 * callbacks and the list layout code, and they decide which design set and which list content are
 * used.
 */
using System.Windows;
using System.Windows.Controls;

using hs_client_framework;
using hs_client_framework.UI.Extension;
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.IO;
using hs_client_framework.UI;

using System.Xml;

using System.Text.RegularExpressions;
using hs_client_framework.UI.Panel;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;

namespace hs_client_solvavia
{
    /// <summary>
    /// Besides the base quad contract, the class takes part in half- and full-screen zooming
    /// through OnHalfScreenMode and OnFullScreenMode at the end of the class.
    /// </summary>
    public class QuadSolvavia : IQuadContent, IFullExtendableQuadContent, IHalfExtendableQuadContent
    {

        public int _id { get; set; }
        public string _title { get; set; }

        private PlayerState playerState;

        /// <summary>
        /// Three layout sets are used by mode: Normal uses designNormal, HalfScreen uses designHalf
        /// and FullScreen uses designFull. Each stays null until onDesignData meets a quad1, quad2
        /// or quad4 element, and show dereferences designNormal directly.
        /// </summary>
        private PlayerDesignData designNormal = null;
        private PlayerDesignData designHalf = null;
        private PlayerDesignData designFull = null;

        /// <summary>
        /// Set to true at the start of show and reset to false in the finally block of clear.
        /// </summary>
        private bool plugInVisible = false;

        /// <summary>
        /// These hold the last value passed to the matching onCan...Changed handler, next to the
        /// button's _enabled flag.
        /// </summary>
        private bool canStop = false;
        private bool canPlay = false;
        private bool canPause = false;
        private bool canNext = false;
        private bool canPrevious = false;
        private bool canRandom = false;
        private bool canRepeat = false;

        /// <summary>
        /// Holds the last non-null project data. LoadConfigurationData parses it again on every
        /// onProjectData call.
        /// </summary>
        private byte[] configurationData = null;

        /// <summary>
        /// The host canvas handed to run. The container is positioned relative to its Left and Top
        /// and sized from its Width and Height.
        /// </summary>
        private Canvas display = null;
        private Canvas canvasPlayer = null;
        private Canvas canvasCover = null;
        private Canvas canvasMetaData = null;
        private Canvas canvasTransport = null;
        private Canvas canvasAmplifier = null;
        private Canvas canvasNavigator = null;
        private Canvas canvasList = null;
        /// <summary>
        /// Parsed from the "groupVolume" design element. A new GroupVolume is built from it on each
        /// show and discarded in clear.
        /// </summary>
        private GroupVolumeData groupVolumeData = null;
        private GroupVolume groupVolume = null;
        
        /// <summary>
        /// The title with a trailing "title" cut off by the regex in init.
        /// </summary>
        private string l10nPrefix = "";

        /// <summary>
        /// Shuffle icon names taken from the btn_shuffle element. onIsShuffleChanged swaps them
        /// onto btnRandom, so the button's up and down icons follow the shuffle state.
        /// </summary>
        private string iconName_Random_On = null;
        private string iconName_Random_Off = null;
        private string iconName_Random_On_Down = null;
        private string iconName_Random_Off_Down = null;

        /// <summary>
        /// Repeat icon names taken from btn_repeat and swapped onto btnRepeat by
        /// onIsRepeatedChanged.
        /// </summary>
        private string iconName_Repeat_On = null;
        private string iconName_Repeat_Off = null;
        private string iconName_Repeat_On_Down = null;
        private string iconName_Repeat_Off_Down = null;

        private string playlistName = "";
        private string lastArtist = "";

        /// <summary>
        /// Icon names read from the icon_action element. They are passed both to the list control
        /// and to getBrowseList.
        /// </summary>
        private string icon_action = null;
        private string icon_action_active = null;

        private int selectedPlayer = 0;

        /// <summary>
        /// Cover geometry defaults. If an img_cover element exists, all four values are
        /// overwritten, and any attribute that is missing or unparsable becomes 0 rather than
        /// keeping these defaults.
        /// </summary>
        private int myCoverTop = 40;
        private int myCoverLeft = 0;
        private int myCoverHeight = 100;
        private int myCoverWidth = 100;

        /// <summary>
        /// Tag id read from the configuration root. Only a value greater than 0 leads to
        /// registration in RegisterTags and release in UnregisterTags.
        /// </summary>
        private int coConfigChanged = 0;

        /// <summary>
        /// Transport positions from the pos_without_stop element (five buttons) and pos_with_stop
        /// (six buttons). readAttribute leaves each one at 0 when its attribute is missing.
        /// </summary>
        private double pos_5_btn_random = 0;
        private double pos_5_btn_repeat = 0;
        private double pos_5_btn_previous = 0;
        private double pos_5_btn_next = 0;
        private double pos_5_btn_play_pause = 0; 

        private double pos_6_btn_random = 0;
        private double pos_6_btn_repeat = 0;
        private double pos_6_btn_previous = 0;
        private double pos_6_btn_next = 0;
        private double pos_6_btn_stop = 0;
        private double pos_6_btn_play_pause = 0;

        /// <summary>
        /// Created once in run and reused across show and clear cycles. ClearPlayer detaches it
        /// from canvasCover but keeps the reference, so the next ShowPlayer can add it again.
        /// </summary>
        System.Windows.Controls.Image coverImage = null;

        /// <summary>
        /// Vector icon descriptions from the design XML. Each remains null when its element is
        /// absent.
        /// </summary>
        private CIconVectorData dataIcoBg = null;
        private CIconVectorData volumeSliderBgData = null;
        private CIconVectorData volumeSliderPosData = null;
        private CIconVectorData iconConnectedData = null;
        private CIconVectorData iconDisconnectedData = null;

        CIconVector myIcoBg = null;
        CIconVector volumeSliderBg = null;
        CIconVector volumeSliderPos = null;
        CIconVector iconConnected = null;
        CIconVector iconDisconnected = null;
        /// <summary>
        /// Button descriptions from the design XML, one per element name in onDesignData. Each
        /// stays null if that element never appears.
        /// </summary>
        CButtonData btnPlayOnData = null;
        CButtonData btnPlayOffData = null;
        CButtonData btnPauseOnData = null;
        CButtonData btnPauseOffData = null;
        CButtonData btnPreviousData = null;
        CButtonData btnNextData = null;
        CButtonData btnMuteOnData = null;
        CButtonData btnMuteOffData = null;
        CButtonData btnVolumeUpData = null;
        CButtonData btnVolumeDownData = null;

        CButtonData btnRandomData = null;
        CButtonData btnRepeatData = null;

        CButtonData btnPlayerData = null;
        CButtonData btnUserlistData = null;
        CButtonData btnRoomlistData = null;
        CButtonData btnSourcelistData = null;
        CButtonData btnVolumeData = null;
        CButtonData btnTestData = null;

        /// <summary>
        /// Live controls. They are created in ShowPlayer or ShowNavigator only while the field is
        /// null, and the Clear methods set them back to null, so every show builds new instances.
        /// </summary>
        CButton btnPlayOn = null;
        CButton btnPlayOff = null;
        CButton btnPauseOn = null;
        CButton btnPauseOff = null;
        CButton btnPrevious = null;
        CButton btnNext = null;
        CButton btnMuteOn = null;
        CButton btnMuteOff = null;
        CButton btnVolumeUp = null;
        CButton btnVolumeDown = null;
        CButton btnRandom = null;
        CButton btnRepeat = null;

        CButton btnPlayer = null;
        CButton btnUserlist = null;
        CButton btnRoomlist = null;
        CButton btnSourcelist = null;
        CButton btnVolume = null;
        CButton btnTest = null;

        CTextData textArtistData = null;
        CTextData textTitleData = null;
        CTextData textPlaylistNameData = null;
        CTextData textUserData = null;

        CText textArtist = null;
        CText textTitle = null;
        CText textUser = null;

        /// <summary>
        /// The list control shared by the user, room and browse lists. RedrawList replaces it, and
        /// clear sets it to null, which is why handlers that may fire outside show use ?. on it.
        /// </summary>
        private Solvavia_QuadListe dataList = null;

        /// <summary>
        /// Created in the constructor and kept for the whole lifetime of this object, across any
        /// number of show and clear calls. It is finalized only in onHaltPlugin.
        /// </summary>
        private AudioSystem solvaviaSystem = null;
        private SolvaviaSystemViewModel solvaviaSystemViewModel = null;

        /// <summary>
        /// Null until a user is picked in onSelectUser. It is then passed to getRoomList and
        /// TogglePower, so room actions apply to the chosen user.
        /// </summary>
        private Solvavia.SolvaviaUser selectedUser = null;

        /// <summary>
        /// Both are filled by onProjectData and read by run and show.
        /// </summary>
        private int port = 0;
        private string ipAddress = null;

        /// <summary>
        /// True from ShowList until HideList. onClickPlayer uses it to decide whether there is a
        /// list to close.
        /// </summary>
        private bool isShowingList = false;

        /// <summary>
        /// Records which content the shared dataList currently shows. onBrowseListChanged checks it
        /// before refilling, and ToggleList compares against it.
        /// </summary>
        private SelectedListType selectedListType = SelectedListType.None;

        /// <summary>
        /// Starts as true, so onIsPlayingChanged will not reveal play or pause buttons until
        /// onHasPlayPauseChanged reports true.
        /// </summary>
        private bool isRadioMode = true;

        /// <summary>
        /// In Normal mode it sits 40 units below the top of display and is 40 units shorter. The
        /// zoom callbacks stretch it over the whole display and OnAfterShrink restores the offset.
        /// </summary>
        private Canvas container = null;

        private ZoomActions zoomActions = null;
        /// <summary>
        /// The current zoom mode. ShowList, HideList and ShowVolume switch on it to pick the design
        /// set.
        /// </summary>
        private Mode uiMode = Mode.Normal;

        /// <summary>
        /// The audio system and its view model are created here, so they exist before init, run or
        /// show are called.
        /// </summary>
        public QuadSolvavia()
        {
            solvaviaSystem = new AudioSystem();
            // OnRefresh is assigned, which replaces any earlier handler, while RoomListChanged is
            // subscribed with +=.
            solvaviaSystem.OnRefresh = solvaviaSystemStateChanged;
            solvaviaSystem.RoomListChanged += RoomListChanged;
            solvaviaSystemViewModel = new SolvaviaSystemViewModel(solvaviaSystem);
        }

        public void init(int id, string title)
        {
            _id = id;
            _title = title;

            // Greedy capture of everything before a final "title". For example, "player_title"
            // becomes "player_". A title that does not end in "title" does not match and is kept
            // unchanged.
            l10nPrefix = Regex.Replace(_title, "(^.*)title$", "$1");

            // The four zoom callbacks below are bound here. Zooming later passes this object to
            // the host through OnFullScreenMode and OnHalfScreenMode.
            zoomActions = new ZoomActions(_title, OnBeforeExpand, OnAfterExpand, OnBeforeShrink, OnAfterShrink, false);
        }

        delegate void testDelegate();


        public void onBroadcast(string msg, string value)
        {
            switch (msg)
            {
                case "1-25":
                    break;
                case "audio.mute":
                    break;
                default:
                    break;
            }
        }

        public void onAbortAction()
        {
        }

        /// <summary>
        /// Only the audio system is shut down here. The UI controls are removed by clear, not by
        /// this method.
        /// </summary>
        public void onHaltPlugin()
        {
            solvaviaSystem.FinalizeSolvavia();
        }

        public void onSetConfigState(bool state)
        {
        }

        /// <summary>
        /// Walks the whole design document and dispatches on element names. Names that are not
        /// listed are ignored, and a repeated element overwrites what the earlier one produced.
        /// MoveToContent followed by the first Read steps past the root element, so the root's own
        /// name is never matched.
        /// </summary>
        public void onDesignData(byte[] data)
        {
            using (XmlReader reader = XmlReader.Create(new MemoryStream(data)))
            {
                reader.MoveToContent();
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            switch (reader.Name)
                            {
                                case "quad1":
                                    // ReadSubtree limits PlayerDesignData to this element's
                                    // content. When the sub-reader is disposed, the outer reader
                                    // sits on the element's end tag, and the next Read continues
                                    // after it.
                                    using (XmlReader tmpreader = reader.ReadSubtree())
                                    {
                                        designNormal = new PlayerDesignData(tmpreader);
                                    }
                                    break;
                                case "quad2":
                                    using (XmlReader tmpreader = reader.ReadSubtree())
                                    {
                                        designHalf = new PlayerDesignData(tmpreader);
                                    }
                                    break;
                                case "quad4":
                                    using (XmlReader tmpreader = reader.ReadSubtree())
                                    {
                                        designFull = new PlayerDesignData(tmpreader);
                                    }
                                    break;
                                case "quad_liste_full":
                                    Solvavia_QuadListe.loadListeDataDefault(reader);
                                    break;
                                case "groupVolume":
                                    // Non-quad elements are handed the outer reader itself,
                                    // positioned on the element.
                                    groupVolumeData = new GroupVolumeData(reader);
                                    break;
                                case "btn_player":
                                    btnPlayerData = new CButtonData(reader);
                                    break;
                                case "btn_userlist":
                                    btnUserlistData = new CButtonData(reader);
                                    break;
                                case "btn_roomlist":
                                    btnRoomlistData = new CButtonData(reader);
                                    break;
                                case "btn_sourcelist":
                                    btnSourcelistData = new CButtonData(reader);
                                    break;
                                case "btn_volume":
                                    btnVolumeData = new CButtonData(reader);
                                    break;
                                case "txt_user":
                                    textUserData = new CTextData(reader);
                                    break;
                                case "icon_action":
                                    // GetAttribute returns null for a missing attribute, so a bare
                                    // icon_action element clears both names.
                                    icon_action = reader.GetAttribute("icon");
                                    icon_action_active = reader.GetAttribute("active");
                                    break;
                                case "ico_bg":
                                    dataIcoBg = new CIconVectorData(reader);
                                    break;
                                case "img_cover":
                                    // temp is reused for all four attributes. TryParse writes 0
                                    // when it fails, so, for example, an img_cover with only
                                    // left="10" gives left 10 and top, height and width 0.
                                    int temp = 0;

                                    Int32.TryParse(reader.GetAttribute("left"), out temp);
                                    myCoverLeft = temp;

                                    Int32.TryParse(reader.GetAttribute("top"), out temp);
                                    myCoverTop = temp;

                                    Int32.TryParse(reader.GetAttribute("height"), out temp);
                                    myCoverHeight = temp;

                                    Int32.TryParse(reader.GetAttribute("width"), out temp);
                                    myCoverWidth = temp;
                                    break;
                                case "txt_artist":
                                    textArtistData = new CTextData(reader);
                                    break;
                                case "txt_title":
                                    textTitleData = new CTextData(reader);
                                    break;
                                case "txt_playlist_name":
                                    textPlaylistNameData = new CTextData(reader);
                                    break;
                                case "btn_pause_on":
                                    btnPauseOnData = new CButtonData(reader);
                                    break;
                                case "btn_pause_off":
                                    btnPauseOffData = new CButtonData(reader);
                                    break;
                                case "btn_play_on":
                                    btnPlayOnData = new CButtonData(reader);
                                    break;
                                case "btn_play_off":
                                    btnPlayOffData = new CButtonData(reader);
                                    break;
                                case "btn_skip_back":
                                    btnPreviousData = new CButtonData(reader);
                                    break;
                                case "btn_skip_forward":
                                    btnNextData = new CButtonData(reader);
                                    break;
                                case "btn_mute_on":
                                    btnMuteOnData = new CButtonData(reader);
                                    break;
                                case "btn_mute_off":
                                    btnMuteOffData = new CButtonData(reader);
                                    break;
                                case "btn_volume_up":
                                    btnVolumeUpData = new CButtonData(reader);
                                    break;
                                case "btn_volume_down":
                                    btnVolumeDownData = new CButtonData(reader);
                                    break;
                                case "ico_volume_slider_bg":
                                    volumeSliderBgData = new CIconVectorData(reader);
                                    break;
                                case "ico_volume_slider_pos":
                                    volumeSliderPosData = new CIconVectorData(reader);
                                    break;
                                case "btn_shuffle":
                                    // The "up" attributes map to the off state and the "_active"
                                    // attributes to the on state. The same element also builds
                                    // btnRandomData.
                                    iconName_Random_Off = reader.GetAttribute("ico_up");
                                    iconName_Random_On = reader.GetAttribute("ico_up_active");

                                    iconName_Random_Off_Down = reader.GetAttribute("ico_down");
                                    iconName_Random_On_Down = reader.GetAttribute("ico_down_active");

                                    btnRandomData = new CButtonData(reader);
                                    break;
                                case "btn_repeat":
                                    iconName_Repeat_Off = reader.GetAttribute("ico_up");
                                    iconName_Repeat_On = reader.GetAttribute("ico_up_active");

                                    iconName_Repeat_Off_Down = reader.GetAttribute("ico_down");
                                    iconName_Repeat_On_Down = reader.GetAttribute("ico_down_active");

                                    btnRepeatData = new CButtonData(reader);
                                    break;
                                case "ico_powerled_on":
                                    iconConnectedData = new CIconVectorData(reader);
                                    break;
                                case "ico_powerled_off":
                                    iconDisconnectedData = new CIconVectorData(reader);
                                    break;

                                // The with-stop layout reads six positions and the without-stop
                                // layout reads five. Every attribute goes through readAttribute,
                                // so a missing one yields 0.
                                case "pos_with_stop":
                                    pos_6_btn_random = readAttribute(reader, "shuffe");
                                    pos_6_btn_previous = readAttribute(reader, "previous");
                                    pos_6_btn_stop = readAttribute(reader, "stop");
                                    pos_6_btn_play_pause = readAttribute(reader, "play_pause");
                                    pos_6_btn_next = readAttribute(reader, "next");
                                    pos_6_btn_repeat = readAttribute(reader, "repeat");
                                    break;
                                case "pos_without_stop":
                                    pos_5_btn_random = readAttribute(reader, "shuffe");
                                    pos_5_btn_previous = readAttribute(reader, "previous");
                                    pos_5_btn_play_pause = readAttribute(reader, "play_pause");
                                    pos_5_btn_next = readAttribute(reader, "next");
                                    pos_5_btn_repeat = readAttribute(reader, "repeat");
                                    break;
                                default:
                                    break;
                            }
                            break;
                        }
                    }
                }
        }


        /// <summary>
        /// Double.TryParse without a format provider uses the current culture. A missing or
        /// unparsable attribute returns 0, for example "12" gives 12.0 and an absent attribute
        /// gives 0.
        /// </summary>
        double readAttribute(XmlReader xml, String attribute_name)
        {
            double result = 0;

            Double.TryParse(xml.GetAttribute(attribute_name), out result);

            return result;
        }

        /// <summary>
        /// Null data keeps the previous configuration and parses it again. A new, non-null blob
        /// replaces it before parsing.
        /// </summary>
        public void onProjectData(byte[] data)
        {
            if (data != null)
            {
                configurationData = data;
            }

            LoadConfigurationData();

            // When the configuration has no ipAddress attribute, or an empty one, a built-in
            // default address is used instead.
            if (String.IsNullOrEmpty(ipAddress))
            {
                ipAddress = "192.168.0.96";
            }
            // The port is set to a fixed value on every call. The configuration parsed here has no
            // port setting.
            port = 11224;

            CLog.logInfo("Solvavia IP = " + ipAddress + " Port = " + port);
        }

        public void onUserDefData(byte[] data)
        {
        }

        /// <summary>
        /// onDesignData must already have run, because the cover size comes from the img_cover
        /// values. onProjectData must already have run, because the audio system is started with
        /// its address and port.
        /// </summary>
        public void run(Canvas display)
        {
            this.display = display;

            coverImage = new System.Windows.Controls.Image();
            // The 5-unit margin on each side matches the 10 subtracted in onCoverSizeChanged.
            coverImage.Margin = new Thickness(5, 5, 5, 5);
            coverImage.Width = myCoverWidth;
            coverImage.Height = myCoverHeight;
            coverImage.Stretch = Stretch.Fill;
            coverImage.StretchDirection = StretchDirection.Both;

            solvaviaSystem.InitializeSolvavia(ipAddress, port, this.display);
        }

        /// <summary>
        /// Builds the whole UI under one container and then connects. An exception is logged and
        /// swallowed, which can leave the UI partly built; clear tolerates null navigator and
        /// container fields.
        /// </summary>
        public void show(int position)
        {
            container = new Canvas()
            {
                Width = display.Width,
                Height = display.Height - 40,
            };
            container.Left(display.Left());
            container.Top(display.Top() + 40);

            plugInVisible = true;

            try
            {
                // The navigator buttons are created on the canvas first, then the canvas is
                // attached and sized with the normal design.
                canvasNavigator = new Canvas();
                ShowNavigator(canvasNavigator);
                container.Children.Add(canvasNavigator);
                designNormal.ResizeNavigator(canvasNavigator);

                canvasPlayer = new Canvas();
                designNormal.ResizePlayer(canvasPlayer);
                container.Children.Add(canvasPlayer);

                canvasList = new Canvas();
                designNormal.ResizeList(canvasList);
                container.Children.Add(canvasList);
                // The list starts hidden. ShowList reveals it or swaps it in for the player,
                // depending on the mode.
                canvasList.Visibility = Visibility.Hidden;

                groupVolume = new GroupVolume(groupVolumeData);
                groupVolume.Hide();
                container.Children.Add(groupVolume);

                display.Children.Add(container);
                uiMode = Mode.Normal;

                // ShowPlayer must come first, because ResizePlayer aligns the controls it creates.
                // RegisterPlayer comes after both, so callbacks find existing controls.
                ShowPlayer(canvasPlayer);
                ResizePlayer(Mode.Normal);
                RegisterPlayer();

                InitializeList(canvasList);

                // Tag registration only happens when the configuration gave a positive
                // coConfigChanged.
                RegisterTags();

                // The audio system outlives clear, so on a later show the connection may still be
                // open and is not reopened.
                if (!solvaviaSystem.client.IsConnected())
                {
                    solvaviaSystem.client.Connect(ipAddress, port);
                }
                // Updates the connected and disconnected icons, which ShowPlayer has just created.
                onConnectedStateChanged(this, solvaviaSystem.client.IsConnected());

                solvaviaSystemViewModel.AssignVolumeView(groupVolume);
                // Update runs after every callback has been registered, so anything it reports
                // reaches live controls.
                solvaviaSystem.Update();
            }
            catch (Exception e)
            {
                CLog.logError(this.GetType().FullName, e);
            }
        }

        private void onConfigurationChanged(int tagID, double numValue, string textValue)
        {
            
        }

        /* ------------------------------------------- */
        public void clear()
        {
            UnregisterTags();
            UnregisterPlayer();

            try
            {
                // The view model lets go of the volume group before the group is cleared and
                // detached.
                solvaviaSystemViewModel.ReleaseVolumeView();

                if (null != groupVolume)
                {
                    groupVolume.Clear();
                    groupVolume.Children.Clear();
                    container.Children.Remove(groupVolume);
                    groupVolume = null;
                }

                if (null != canvasNavigator)
                {
                    ClearNavigator(canvasNavigator);
                    container.Children.Remove(canvasNavigator);
                    canvasNavigator = null;
                }

                // canvasPlayer and canvasList themselves stay as fields. Their children are
                // emptied here, and the canvases leave the display together with the container.
                ClearPlayer(canvasPlayer);
                ClearList(canvasList);


                // Removing the container detaches every canvas still under it from the host
                // display in one step.
                if (null != container)
                {
                    display.Children.Remove(container);
                    container = null;
                }
            }
            catch (Exception e)
            {
                CLog.logError(this.GetType().FullName, e);
            }
            finally
            {
                plugInVisible = false;
            }
        }
        /*- /* -- -- ---- -------- ------------   -------------
         *  
         *                N A V I G A T O R
         *  
         *  - /* -- -- ---- -------- ------------   -------------*/
        private void ShowNavigator(Canvas c)
        {
            if (null == btnPlayer)
            {
                btnPlayer = CButton.create(btnPlayerData, c, onClickPlayer);
            }

            if (null == btnUserlist)
            {
                btnUserlist = CButton.create(btnUserlistData, c, onClickUserlist);
            }

            if (null == btnRoomlist)
            {
                btnRoomlist = CButton.create(btnRoomlistData, c, onClickRoomlist);
            }

            if (null == textUser)
            {
                textUser = CText.create(textUserData, c);
            }

            if (null == btnSourcelist)
            {
                btnSourcelist = CButton.create(btnSourcelistData, c, onClickSourcelist);
            }

            if (null == btnVolume)
            {
                btnVolume = CButton.create(btnVolumeData, c, onClickVolume);
            }
            if (null == btnTest)
            {
                btnTest = CButton.create(btnTestData, c, onClickTest);
            }
        }

        /// <summary>
        /// Each control is cleared, detached and nulled, so the next ShowNavigator recreates it.
        /// The final Children.Clear removes anything else left on the canvas.
        /// </summary>
        private void ClearNavigator(Canvas c)
        {
            if (null != c)
            {
                clearButton(c, btnPlayer);
                btnPlayer = null;

                clearButton(c, btnUserlist);
                btnUserlist = null;

                clearButton(c, btnRoomlist);
                btnRoomlist = null;

                clearButton(c, btnSourcelist);
                btnSourcelist = null;

                clearButton(c, btnVolume);
                btnVolume = null;

                clearButton(c, btnTest);
                btnTest = null;

                clearText(c, textUser);
                textUser = null;

                c.Children.Clear();
            }
        }

        /// <summary>
        /// Returns to the player by closing the list. When no list is showing, it does nothing.
        /// </summary>
        private void onClickPlayer()
        {
            if (isShowingList)
            {
                this.selectedListType = SelectedListType.None;
                this.HideList();
            }
        }

        /// <summary>
        /// ToggleList returns true only when the user list should now be visible, so the data is
        /// loaded only in that case. A second click closes the list instead.
        /// </summary>
        private void onClickUserlist()
        {
            if (this.ToggleList(SelectedListType.User))
            {
                dataList?.setDataList(this.solvaviaSystem.getUserList(), 0, onSelectUser, null, false);
            }
        }

        /// <summary>
        /// A click index of -1 only closes the list. Any other index selects that user in the view
        /// model and remembers it for room actions. The navigator label shows the user, and the
        /// list closes either way.
        /// </summary>
        private void onSelectUser(int _topLine, int _clickLine)
        {
            if (-1 == _clickLine)
            {
                this.HideList();
                return;
            }

            Solvavia.SolvaviaUser user = this.solvaviaSystem.GetUserByIndex(_clickLine);
            if (null != user)
            {
                this.solvaviaSystemViewModel.AssignUser(user);
                this.selectedUser = user;

                this.textUser._text = this.selectedUser.ToString();
            }

            this.HideList();
        }

        /// <summary>
        /// The return value of ToggleList is not used. Checking selectedListType has the same
        /// effect, because ToggleList sets it to Room when showing and None when hiding.
        /// </summary>
        private void onClickRoomlist()
        {
            this.ToggleList(SelectedListType.Room);
            if (SelectedListType.Room == this.selectedListType)
            {
                dataList?.setDataList(this.solvaviaSystem.getRoomList(this.selectedUser), 0, onSelectRoom, null, false);
            }
        }

        /// <summary>
        /// A valid index toggles power of that room for selectedUser, which may still be null. The
        /// list stays open, so several rooms can be toggled; refreshed room data arrives through
        /// RoomListChanged or the RoomList refresh.
        /// </summary>
        private void onSelectRoom(int _topLine, int _clickLine)
        {
            if (-1 == _clickLine)
            {
                this.HideList();
                return;
            }

            Solvavia.SolvaviaRoom room = this.solvaviaSystem.GetRoomByIndex(_clickLine);
            if (null != room)
            {
                this.solvaviaSystem.TogglePower(room, this.selectedUser);
            }
        }

        /// <summary>
        /// Unlike the user and room buttons, this always opens the browse list and reloads it from
        /// the top. It never toggles the list closed.
        /// </summary>
        private void onClickSourcelist()
        {
            this.selectedListType = SelectedListType.Browser;
            this.ShowList();

            dataList?.setDataList(this.solvaviaSystem.getBrowseList(this.icon_action, this.icon_action_active), 0, onBrowse, null, true);
        }

        /// <summary>
        /// An index of -1 steps back one level. Only when BrowseBack reports no level left does the
        /// list close. A real item is opened through BrowseList, and the new content comes back
        /// through onBrowseListChanged.
        /// </summary>
        private void onBrowse(int _topLine, int _clickLine)
        {
            if (-1 == _clickLine)
            {
                bool canGoBack = this.solvaviaSystem.BrowseBack();
                if (!canGoBack)
                {
                    this.HideList();
                    return;
                }
            }
            else
            {
                Solvavia_ListeDataItem item = dataList.ItemAtIndex(_clickLine);
                if (null != item)
                {
                    this.solvaviaSystem.BrowseList(item);
                }
            }
        }

        /// <summary>
        /// Browse updates refill the list only while the browse list is the open type, so they
        /// never overwrite a user or room list.
        /// </summary>
        void onBrowseListChanged(object sender)
        {
            if (SelectedListType.Browser == this.selectedListType)
            {
                dataList?.setDataList(this.solvaviaSystem.getBrowseList(this.icon_action, this.icon_action_active), 0, onBrowse, null, true);
            }
        }

        private void onClickTest()
        {
            groupVolume.RemoveVolume(1);
        }

        /// <summary>
        /// ShowVolume applies the layout for the current mode before showing, so the group always
        /// matches the current zoom level.
        /// </summary>
        private void onClickVolume()
        {
            if (Visibility.Visible == groupVolume.Visibility)
            {
                this.HideVolume();
            }
            else
            {
                this.ShowVolume();
            }
        }
        /// <summary>
        /// Values below 50 are mirrored to entry 2 of the group. For example, 30 calls
        /// ChangeVolume(2, 30), while 50 or more changes nothing.
        /// </summary>
        private void onVolumeChanged_1(Object sender, int value)
        {
            if (value < 50)
            {
                groupVolume.ChangeVolume(2, value);
            }
        }

        /// <summary>
        /// Same rule, mirrored to entry 1.
        /// </summary>
        private void onVolumeChanged_2(Object sender, int value)
        {
            if (value < 50)
            {
                groupVolume.ChangeVolume(1, value);
            }
        }

        /// <summary>
        /// Same rule, mirrored to entry 2.
        /// </summary>
        private void onVolumeChanged_3(Object sender, int value)
        {
            if (value < 50)
            {
                groupVolume.ChangeVolume(2, value);
            }
        }
        /* ------------------------------------------- */
        private void ToggleVisibility(Canvas canvas)
        {
            if (canvas.Visibility == Visibility.Visible)
            {
                canvas.Visibility = Visibility.Hidden;
            }
            else
            {
                canvas.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Fixed texts that stay until onTitleChanged and onSubTitleChanged deliver real values.
        /// </summary>
        private void InitMetaData()
        {

            textArtist._text = "Artist";
            textTitle._text = "Title";
        }

        /// <summary>
        /// Keeps the image 10 units smaller than the cover canvas to respect the 5-unit margin. For
        /// example, a 120 by 90 canvas gives a 110 by 80 image.
        /// </summary>
        private void onCoverSizeChanged(object sender, SizeChangedEventArgs e)
        {
            
            if (null != coverImage)
            {
                coverImage.Width = e.NewSize.Width - 10;
                coverImage.Height = e.NewSize.Height - 10;
            }
        }

        /* --- player ------------------------------ */
        private void ShowPlayer(Canvas c)
        {
            /*-----------------------------------------------------------*/
            canvasCover = new Canvas();
            // The handler is attached before ResizeCover, so the first size applied to the canvas
            // already resizes the image.
            canvasCover.SizeChanged += onCoverSizeChanged;
            designNormal.ResizeCover(canvasCover);
            // Clipping keeps the cover image inside the cover area.
            canvasCover.ClipToBounds = true;
            canvasCover.Children.Add(coverImage);

            c.Children.Add(canvasCover);

            /*-----------------------------------------------------------*/
            canvasMetaData = new Canvas();
            designNormal.ResizeMetaData(canvasMetaData);
            c.Children.Add(canvasMetaData);

            if (null == textTitle)
            {
                textTitle = CText.create(textTitleData, canvasMetaData);
                // The width leaves the same gap on both sides as the text's left offset. For
                // example, a 300-wide canvas with left 10 gives 280. It is computed only when the
                // text is created.
                textTitle.Width = canvasMetaData.Width - (textTitle._left * 2);
            }
            if (null == textArtist)
            {
                textArtist = CText.create(textArtistData, canvasMetaData);
                textArtist.Width = canvasMetaData.Width - (textArtist._left * 2);
            }

            InitMetaData();

            /*-----------------------------------------------------------*/
            canvasTransport = new Canvas();
            designNormal.ResizeTransport(canvasTransport);
            c.Children.Add(canvasTransport);

            // All four play and pause variants call onClickPlay, and ResizePlayer places them on
            // the same spot. Only btnPlayOff starts visible; the playing-state handlers decide
            // which one is shown later.
            if (null == btnPauseOn)
            {
                btnPauseOn = CButton.create(btnPauseOnData, canvasTransport, onClickPlay);
                btnPauseOn.Visibility = Visibility.Hidden;
            }

            if (null == btnPauseOff)
            {
                btnPauseOff = CButton.create(btnPauseOffData, canvasTransport, onClickPlay);
                btnPauseOff.Visibility = Visibility.Hidden;
            }

            if (null == btnPlayOn)
            {
                btnPlayOn = CButton.create(btnPlayOnData, canvasTransport, onClickPlay);
                btnPlayOn.Visibility = Visibility.Hidden;
            }

            if (null == btnPlayOff)
            {
                btnPlayOff = CButton.create(btnPlayOffData, canvasTransport, onClickPlay);
            }

            if (null == btnNext)
            {
                btnNext = CButton.create(btnNextData, canvasTransport, onClickNextSong);
            }

            if (null == btnPrevious)
            {
                btnPrevious = CButton.create(btnPreviousData, canvasTransport, onClickPreviousSong);
            }

            // Repeat and shuffle start hidden until onHasRepeatChanged and onHasShuffleChanged
            // report support.
            if (null == btnRepeat)
            {
                btnRepeat = CButton.create(btnRepeatData, canvasTransport, onClickRepeat);
                btnRepeat.Visibility = Visibility.Hidden;
            }

            if (null == btnRandom)
            {
                btnRandom = CButton.create(btnRandomData, canvasTransport, onClickRandom);
                btnRandom.Visibility = Visibility.Hidden;
            }

            /*-----------------------------------------------------------*/
            canvasAmplifier = new Canvas();
            designNormal.ResizeAmplifier(canvasAmplifier);
            c.Children.Add(canvasAmplifier);

            if (null == btnMuteOn)
            {
                btnMuteOn = CButton.create(btnMuteOnData, canvasAmplifier, onClickMute);
            }
            // This is set outside the null check, so mute-on is hidden on every call and mute-off
            // is the visible starting state.
            btnMuteOn.Visibility = Visibility.Hidden;

            if (null == btnMuteOff)
            {
                btnMuteOff = CButton.create(btnMuteOffData, canvasAmplifier, onClickMute);
            }

            if (null == btnVolumeDown)
            {
                btnVolumeDown = CButton.create(btnVolumeDownData, canvasAmplifier, onClickVolumeDown);
            }

            if (null == btnVolumeUp)
            {
                btnVolumeUp = CButton.create(btnVolumeUpData, canvasAmplifier, onClickVolumeUp);
            }

            if (null == volumeSliderBg)
            {
                volumeSliderBg = CIconVector.create(volumeSliderBgData, canvasAmplifier);
            }
            if (null == volumeSliderPos)
            {
                volumeSliderPos = CIconVector.create(volumeSliderPosData, canvasAmplifier);
            }
            // The connection icons sit directly on the player canvas, not inside a sub-canvas, so
            // ResizePlayer does not move them.
            if (null == iconConnected)
            {
                iconConnected = CIconVector.create(iconConnectedData, c);
            }
            if (null == iconDisconnected)
            {
                iconDisconnected = CIconVector.create(iconDisconnectedData, c);
            }

        }

        /// <summary>
        /// Mirrors ShowPlayer. Every control is cleared, detached and nulled, and the sub-canvases
        /// are dropped so the next ShowPlayer builds new ones.
        /// </summary>
        private void ClearPlayer(Canvas c)
        {
            if (null != myIcoBg)
            {
                myIcoBg.clear();
                c.Children.Remove(myIcoBg);
                myIcoBg = null;
            }

            if (null != canvasCover)
            {
                // Unsubscribing releases the handler from the discarded canvas. The cover image is
                // removed explicitly because it is kept in coverImage and added again on the next
                // show.
                canvasCover.SizeChanged -= onCoverSizeChanged;
                canvasCover.Children.Remove(coverImage);
                canvasCover.Children.Clear();
                c.Children.Remove(canvasCover);
                canvasCover = null;
            }

            if (null != canvasMetaData)
            {
                clearText(canvasMetaData, textArtist); textArtist = null;
                clearText(canvasMetaData, textTitle); textTitle = null;

                c.Children.Remove(canvasMetaData);
                canvasMetaData.Children.Clear();
                canvasMetaData = null;
            }

            if (null != canvasTransport)
            {
                clearButton(canvasTransport, btnPauseOn);
                btnPauseOn = null;

                clearButton(canvasTransport, btnPauseOff);
                btnPauseOff = null;

                clearButton(canvasTransport, btnPlayOn);
                btnPlayOn = null;

                clearButton(canvasTransport, btnPlayOff);
                btnPlayOff = null;

                clearButton(canvasTransport, btnNext);
                btnNext = null;

                clearButton(canvasTransport, btnPrevious);
                btnPrevious = null;

                clearButton(canvasTransport, btnRandom);
                btnRandom = null;

                clearButton(canvasTransport, btnRepeat);
                btnRepeat = null;

                canvasTransport.Children.Clear();
                c.Children.Remove(canvasTransport);
                canvasTransport = null;
            }

            if (null != canvasAmplifier)
            {
                clearButton(canvasAmplifier, btnMuteOn);
                btnMuteOn = null;

                clearButton(canvasAmplifier, btnMuteOff);
                btnMuteOff = null;

                clearButton(canvasAmplifier, btnVolumeUp);
                btnVolumeUp = null;

                clearButton(canvasAmplifier, btnVolumeDown);
                btnVolumeDown = null;

                clearIconVector(canvasAmplifier, volumeSliderPos);
                volumeSliderPos = null;

                clearIconVector(canvasAmplifier, volumeSliderBg);
                volumeSliderBg = null;

                canvasAmplifier.Children.Clear();
                c.Children.Remove(canvasAmplifier);
                canvasAmplifier = null;
            }

            clearIconVector(c, iconConnected);
            iconConnected = null;

            clearIconVector(c, iconDisconnected);
            iconDisconnected = null;

            // Removes anything still on the player canvas, including the now empty sub-canvas
            // slots.
            c.Children.Clear();
        }
        /*- /* -- -- ---- -------- ------------   -------------
         *  
         *                   L I S T  
         *  
         *  - /* -- -- ---- -------- ------------   -------------*/
        private void InitializeList(Canvas c)
        {
            dataList = new Solvavia_QuadListe();
            dataList.show_scaled(c, false, null, true, true);
            dataList.IconAction = this.icon_action;
            dataList.IconActionActive = this.icon_action_active;
        }

        /// <summary>
        /// Clears the canvas even when there is no list control, so it is empty afterwards in both
        /// cases.
        /// </summary>
        private void ClearList(Canvas c)
        {
            if (null != dataList)
            {
                dataList.clear(c);
                dataList = null;
            }
            c.Children.Clear();
        }

        /// <summary>
        /// The mode decides the layout. In Normal the list replaces the player in the same space
        /// and is rebuilt. In HalfScreen both show, with small layouts, and the player's contents
        /// use normal-design sizes. In FullScreen the player takes the half-design layout and sits
        /// right of the list, for example at 401 for a 400-wide list.
        /// </summary>
        private void ShowList()
        {
            this.isShowingList = true;

            switch (this.uiMode)
            {
                case Mode.Normal:
                    this.designNormal.ResizePlayer(this.canvasPlayer);
                    this.selectListView();
                    this.RedrawList();
                    break;
                case Mode.HalfScreen:
                    this.canvasList.Visibility = Visibility.Visible;
                    this.designHalf.ResizePlayerSmall(this.canvasPlayer);
                    designHalf.ResizeListSmall(this.canvasList);
                    this.RedrawList();
                    ResizePlayer(Mode.Normal);
                    break;
                case Mode.FullScreen:
                    this.canvasList.Visibility = Visibility.Visible;
                    this.designHalf.ResizePlayer(this.canvasPlayer);
                    ResizePlayer(Mode.HalfScreen);
                    this.canvasList.Left(0);
                    this.canvasPlayer.Left(this.canvasList.Width + 1);
                    break;
            }
        }

        /// <summary>
        /// Undoes ShowList for the current mode. Normal brings the player back, while the zoomed
        /// modes hide the list and give the player its own full layout again.
        /// </summary>
        private void HideList()
        {
            switch (this.uiMode)
            {
                case Mode.Normal:
                    this.designNormal.ResizePlayer(this.canvasPlayer);
                    this.selectPlayerView();
                    break;
                case Mode.HalfScreen:
                    this.canvasList.Visibility = Visibility.Hidden;
                    this.designHalf.ResizePlayer(this.canvasPlayer);
                    designHalf.ResizeList(this.canvasList);
                    ResizePlayer(Mode.HalfScreen);
                    break;
                case Mode.FullScreen:
                    this.canvasList.Visibility = Visibility.Hidden; 
                    this.designFull.ResizePlayer(this.canvasPlayer);
                    ResizePlayer(Mode.FullScreen);
                    break;
            }

            this.isShowingList = false;
        }

        /// <summary>
        /// The list is shown or switched when it is hidden or holds another type. For example, with
        /// the user list open, a room click sets Room, skips ShowList because the list is visible,
        /// and returns true so the caller refills it. The same click again sets None, hides the
        /// list and returns false.
        /// </summary>
        private bool ToggleList(SelectedListType listType)
        {
            if (Visibility.Hidden == canvasList.Visibility || this.selectedListType != listType)
            {
                this.selectedListType = listType;

                if (Visibility.Hidden == canvasList.Visibility)
                {
                    ShowList();
                }
                return true;
            }
            else
            {
                this.selectedListType = SelectedListType.None;
                this.HideList();
                return false;
            }
        }
        /*- /* -- -- ---- -------- ------------   -------------
         *  
         *                    V O L U M E
         *  
         *  - /* -- -- ---- -------- ------------   -------------*/
        private void ShowVolume()
        {
            switch (uiMode)
            { 
                case Mode.Normal:
                    designNormal.ResizeVolume(groupVolume);
                    this.groupVolume.Show();
                    break;
                case Mode.HalfScreen:
                    designHalf.ResizeVolume(groupVolume);
                    this.groupVolume.Show();
                    break;
                case Mode.FullScreen:
                    designFull.ResizeVolume(groupVolume);
                    this.groupVolume.Show();
                    break;
            }
        }

        void HideVolume()
        {
            this.groupVolume.Hide();
        }
        /* ------------------------------------------- */


        private void clearButton(Canvas canvas, CButton btn)
        {
            if (null != btn)
            {
                btn.clear();
                canvas.Children.Remove(btn);
            }
        }

        private void clearText(Canvas canvas, CText txt)
        {
            if (null != txt)
            {
                txt.clear();
                canvas.Children.Remove(txt);
            }
        }

        private void clearIconVector(Canvas canvas, CIconVector icon)
        {
            if (null != icon)
            {
                icon.clear();
                canvas.Children.Remove(icon);
            }
        }

        /* ------------------------------------------- */

        private void onClickStop()
        {
        }

        /// <summary>
        /// A single toggle command serves all four play and pause buttons. The visible variant is
        /// then updated by onIsPlayingChanged.
        /// </summary>
        private void onClickPlay()
        {
            solvaviaSystem.TogglePlayPause();
        }

        private void onClickNextSong()
        {
            solvaviaSystem.SkipForward();
        }

        private void onClickPreviousSong()
        {
            solvaviaSystem.SkipBackward();
        }

        private void onClickVolumeDown()
        {
            solvaviaSystem.VolumeDown();
        }

        private void onClickVolumeUp()
        {
            solvaviaSystem.VolumeUp();
        }
        
        private void onClickMute()
        {
            solvaviaSystem.ToggleMute();
        }

        private void onClickRepeat()
        {
            solvaviaSystem.ToggleRepeat();
        }

        private void onClickRandom()
        {
            solvaviaSystem.ToggleShuffle();
        }


        /// <summary>
        /// Only the RoomList refresh is handled. It reloads rooms for selectedUser into the shared
        /// list with onSelectRoom as the click handler.
        /// </summary>
        void solvaviaSystemStateChanged(AudioSystem sender, RefreshType rType)
        {
            switch (rType)
            {
                default:
                    break;
                case RefreshType.RoomList:
                    dataList?.setDataList(this.solvaviaSystem.getRoomList(this.selectedUser), 0, onSelectRoom, null, false);
                    break;
            }
        }

        /// <summary>
        /// Converts the delivered room list directly instead of asking the audio system for it
        /// again.
        /// </summary>
        void RoomListChanged(AudioSystem sender, List<Solvavia.SolvaviaRoom> roomList)
        {
            dataList?.setDataList(this.solvaviaSystem.convertRoomList(roomList), 0, onSelectRoom, null, false);
        }

        /// <summary>
        /// Thirteen callbacks are handed to the audio system. UnregisterPlayer passes null for the
        /// same thirteen, and show and clear call these two as a pair.
        /// </summary>
        private void RegisterPlayer()
        {
            solvaviaSystem.RegisterCoverArtChanged(onCoverArtChanged);
            solvaviaSystem.RegisterTitleChanged(onTitleChanged);
            solvaviaSystem.RegisterSubTitleChanged(onSubTitleChanged);
            solvaviaSystem.RegisterBrowseListChanged(onBrowseListChanged);
            solvaviaSystem.RegisterIsPlayingChanged(onIsPlayingChanged);
            solvaviaSystem.RegisterIsShuffledChanged(onIsShuffleChanged);
            solvaviaSystem.RegisterIsRepeatedChanged(onIsRepeatedChanged);
            solvaviaSystem.RegisterHasPlayPauseChanged(onHasPlayPauseChanged);
            solvaviaSystem.RegisterHasSkipBackwardChanged(onHasSkipBackwardChanged);
            solvaviaSystem.RegisterHasSkipForwardChanged(onHasSkipForwardChanged);
            solvaviaSystem.RegisterHasShuffleChanged(onHasShuffleChanged);
            solvaviaSystem.RegisterHasRepeatChanged(onHasRepeatChanged);
            solvaviaSystem.RegisterVolumeChanged(onVolumeChanged);
        }

        private void UnregisterPlayer()
        {
            solvaviaSystem.RegisterBrowseListChanged(null);
            solvaviaSystem.RegisterCoverArtChanged(null);
            solvaviaSystem.RegisterTitleChanged(null);
            solvaviaSystem.RegisterSubTitleChanged(null);
            solvaviaSystem.RegisterIsPlayingChanged(null);
            solvaviaSystem.RegisterIsShuffledChanged(null);
            solvaviaSystem.RegisterIsRepeatedChanged(null);
            solvaviaSystem.RegisterHasPlayPauseChanged(null);
            solvaviaSystem.RegisterHasSkipBackwardChanged(null);
            solvaviaSystem.RegisterHasSkipForwardChanged(null);
            solvaviaSystem.RegisterHasShuffleChanged(null);
            solvaviaSystem.RegisterHasRepeatChanged(null);
            solvaviaSystem.RegisterVolumeChanged(null);
        }

        /// <summary>
        /// Relies on textTitle existing, which holds only while the player is shown, between
        /// RegisterPlayer and UnregisterPlayer.
        /// </summary>
        void onTitleChanged(object sender, String title)
        {
            textTitle._text = title;
        }

        void onSubTitleChanged(object sender, String subTitle)
        {
            textArtist._text = subTitle;
        }

        /// <summary>
        /// An empty URL clears the image and background. Otherwise a black background shows in the
        /// 5-unit margin around the image. An invalid URL makes the Uri constructor throw, and the
        /// error is logged without changing the cover.
        /// </summary>
        void onCoverArtChanged(object sender, String url)
        {
            try
            {
                if (string.IsNullOrEmpty(url))
                {
                    canvasCover.Background = Brushes.Transparent;
                    coverImage.Source = null;
                }
                else
                {
                    canvasCover.Background = Brushes.Black;
                    BitmapImage bitmapImage = new BitmapImage(new Uri(url));

                    coverImage.Source = bitmapImage;
                }
            }
            catch (Exception e)
            {
                CLog.logError("Solvavia-Player: onCoverArtChange (" + url + "): " + e.ToString());
            }
        }

        /// <summary>
        /// Outside radio mode, playing shows btnPlayOn and paused shows btnPauseOff. For example,
        /// state true gives PlayOn visible and PauseOff hidden. In radio mode those two keep their
        /// visibility, and PlayOff and PauseOn are hidden in every case.
        /// </summary>
        void onIsPlayingChanged(Object sender, bool state)
        {
            if (!isRadioMode)
            {
                btnPlayOn.Visibility = state ? Visibility.Visible : Visibility.Hidden;
                btnPauseOff.Visibility = state ? Visibility.Hidden : Visibility.Visible;
            }

            btnPlayOff.Visibility = Visibility.Hidden;
            btnPauseOn.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Changes both the normal and the pressed icon, so the button keeps showing the right
        /// state while held.
        /// </summary>
        void onIsShuffleChanged(Object sender, Boolean state)
        {
            if (state)
            {
                btnRandom.Icon = iconName_Random_On;
                btnRandom.DownIcon = iconName_Random_On_Down;
            }
            else
            {
                btnRandom.Icon = iconName_Random_Off;
                btnRandom.DownIcon = iconName_Random_Off_Down;
            }
        }

        void onIsRepeatedChanged(Object sender, Boolean state)
        {
            if (state)
            {
                btnRepeat.Icon = iconName_Repeat_On;
                btnRepeat.DownIcon = iconName_Repeat_On_Down;
            }
            else
            {
                btnRepeat.Icon = iconName_Repeat_Off;
                btnRepeat.DownIcon = iconName_Repeat_Off_Down;
            }
        }

        /// <summary>
        /// A false value switches to radio mode and hides all four play and pause buttons. A true
        /// value only leaves radio mode; the buttons appear with the next onIsPlayingChanged.
        /// </summary>
        void onHasPlayPauseChanged(Object sender, Boolean state)
        {
            isRadioMode = !state;

            if (!state)
            {
                btnPlayOn.Visibility = Visibility.Hidden;
                btnPlayOff.Visibility = Visibility.Hidden;
                btnPauseOn.Visibility = Visibility.Hidden;
                btnPauseOff.Visibility = Visibility.Hidden;
            }
        }

        void onHasSkipBackwardChanged(Object sender, Boolean state)
        {
            btnPrevious.Visibility = state ? Visibility.Visible : Visibility.Hidden;
        }

        void onHasSkipForwardChanged(Object sender, Boolean state)
        {
            btnNext.Visibility = state ? Visibility.Visible : Visibility.Hidden;
        }

        void onHasShuffleChanged(Object sender, Boolean state)
        {
            btnRandom.Visibility = state ? Visibility.Visible : Visibility.Hidden;
        }

        void onHasRepeatChanged(Object sender, Boolean state)
        {
            btnRepeat.Visibility = state ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Returns early while the mute buttons do not exist. Otherwise exactly one of the two is
        /// visible.
        /// </summary>
        void onMuteChanged(Object sender, bool state)
        {
            if (null == btnMuteOn || null == btnMuteOff)
            {
                return;
            }

            if (state)
            {
                btnMuteOn.Visibility = Visibility.Visible;
                btnMuteOff.Visibility = Visibility.Hidden;
            }
            else
            {
                btnMuteOn.Visibility = Visibility.Hidden;
                btnMuteOff.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// The value is used directly as the slider position percentage. The null check covers
        /// calls made while the player controls do not exist.
        /// </summary>
        void onVolumeChanged(Object sender, int value)
        {
            if (null != volumeSliderPos)
            {
                volumeSliderPos._percentFromLeft = value;
            }
        }

        /// <summary>
        /// Exactly one of the two icons is visible at a time.
        /// </summary>
        void onConnectedStateChanged(Object sender, bool state)
        {
            iconConnected.Visibility = state ? Visibility.Visible : Visibility.Hidden; 
            iconDisconnected.Visibility = state ? Visibility.Hidden : Visibility.Visible;
        }

        void onPowerStateChanged(Object sender, bool state)
        {
        }


        /// <summary>
        /// Each of these updates both the button's enabled flag and the matching can... field.
        /// </summary>
        void onCanNextChanged(Object sender, bool state)
        {
            btnNext._enabled = state;
            canNext = state;
        }

        void onCanPreviousChanged(Object sender, bool state)
        {
            btnPrevious._enabled = state;
            canPrevious = state;
        }

        void onCanRandomChanged(Object sender, bool state)
        {
            btnRandom._enabled = state;
            canRandom = state;
        }

        void onCanRepeatChanged(Object sender, bool state)
        {
            btnRepeat._enabled = state;
            canRepeat = state;
        }

        /// <summary>
        /// Only the close index -1 has an effect: it returns to the player view.
        /// </summary>
        private void onSelectPlaylist(int _topLine, int _clickLine)
        {
            if (-1 == _clickLine)
            {
                this.selectPlayerView();
            }
        }

        /// <summary>
        /// For example, "Kitchen" with "Jazz" gives "Kitchen    [ Jazz ]". The two placeholder
        /// playlist names give only the player name.
        /// </summary>
        private String GetCaption(String player, String playlist)
        {
            if (playlist == "Empty List" ||
                playlist == "Unsaved List")
            {
                return player;
            }
            return String.Format("{0}    [ {1} ]", player, playlist);
        }
        /* ------------------------------------------- */
        private void selectPlayerView()
        {
            canvasPlayer.Visibility = Visibility.Visible;
            canvasList.Visibility = Visibility.Hidden;
        }
        private void selectListView()
        {
            canvasPlayer.Visibility = Visibility.Hidden;
            canvasList.Visibility = Visibility.Visible;
        }

        /* ------------------------------------------- */
        private void onPowerClick()
        {
        }

        /// <summary>
        /// Swaps between the player and the list purely based on the player canvas's visibility.
        /// </summary>
        private void onListClick()
        {
            if (canvasPlayer.Visibility == Visibility.Visible)
            {
                selectListView();
            }
            else
            {
                selectPlayerView();
            }
        }
        /* ------------------------------------------- */
        private void RegisterTags()
        {

            if (this.coConfigChanged > 0)
            {
                CQuadEnvironment._item.registerTag(this.coConfigChanged, new CQuadEnvironment.DelegateOnTagChanged(this.onConfigurationChanged));
            }
        }

        private void UnregisterTags()
        {
            // A new delegate for the same method and instance compares equal to the registered
            // one, so the release can match it.
            if (this.coConfigChanged > 0)
            {
                CQuadEnvironment._item.releaseTag(this.coConfigChanged, new CQuadEnvironment.DelegateOnTagChanged(this.onConfigurationChanged));
            }
        }

        /// <summary>
        /// Reads the root attributes first. A missing ipAddress becomes null and triggers the
        /// default in onProjectData. An unparsable coConfigChanged keeps the previous value. Each
        /// "item" element's subtree is opened and disposed without reading, which skips its
        /// content.
        /// </summary>
        private void LoadConfigurationData()
        {
            using (XmlReader reader = XmlReader.Create(new MemoryStream(configurationData)))
            {
                reader.MoveToContent();

                this.ipAddress = reader.GetAttribute("ipAddress");

                int tempInt = 0;

                if (Int32.TryParse(reader.GetAttribute("coConfigChanged"), out tempInt))
                {
                    this.coConfigChanged = tempInt;
                }

                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            switch (reader.Name)
                            {
                                case "item":
                                    using (XmlReader tmpreader = reader.ReadSubtree())
                                    {
                                        
                                    }
                                    break;

                                default:
                                    break;
                            }
                            break;
                    }
                }
            }
        }

        private void OnBeforeExpand(ZoomArgs args)
        {

        }

        /// <summary>
        /// The mode is stored first, so later ShowList, HideList and ShowVolume calls use the new
        /// design set. Both zoomed modes drop the 40-unit offset, apply the mode's layouts and
        /// rebuild the list at its new size. Normal needs no change, and the view always returns to
        /// the player.
        /// </summary>
        private void OnAfterExpand(ZoomArgs args)
        {
            this.uiMode = args.Mode;

            switch (args.Mode)
            {
                case Mode.HalfScreen:
                    container.Top(display.Top());
                    container.Height = display.Height;

                    this.designHalf.ResizeNavigator(this.canvasNavigator);
                    this.designHalf.ResizePlayer(this.canvasPlayer);
                    ResizePlayer(args.Mode);

                    this.designHalf.ResizeList(this.canvasList);
                    this.RedrawList();
                    break;
                case Mode.FullScreen:
                    container.Top(display.Top());
                    container.Height = display.Height;

                    this.designFull.ResizePlayer(this.canvasPlayer);
                    ResizePlayer(args.Mode);

                    this.designFull.ResizeNavigator(this.canvasNavigator);
                    this.designFull.ResizeList(this.canvasList);
                    this.RedrawList();
                    break;
                case Mode.Normal:
                    break;
            }

            this.selectPlayerView();
        }

        private void OnBeforeShrink(ZoomArgs args)
        {
        }

        /// <summary>
        /// Restores the 40-unit offset and normal layouts, rebuilds the list for its smaller size
        /// and shows the player.
        /// </summary>
        private void OnAfterShrink(ZoomArgs args)
        {
            this.uiMode = Mode.Normal;

            container.Top(display.Top() + 40);
            container.Height = display.Height - 40;

            this.designNormal.ResizeNavigator(this.canvasNavigator);
            this.designNormal.ResizePlayer(this.canvasPlayer);
            ResizePlayer(Mode.Normal);

            this.designNormal.ResizeList(this.canvasList);
            this.RedrawList();

            this.selectPlayerView();
        }

        /// <summary>
        /// An unknown mode falls back to the normal design. The same four sub-canvases and their
        /// controls are laid out from the chosen set.
        /// </summary>
        private void ResizePlayer(Mode mode)
        {
            PlayerDesignData pdd = designNormal;
            switch (mode)
            {
                default:
                case Mode.Normal:
                    pdd = designNormal;
                    break;
                case Mode.HalfScreen:
                    pdd = designHalf;
                    break;
                case Mode.FullScreen:
                    pdd = designFull;
                    break;
            }

            pdd.ResizeCover(this.canvasCover);
            pdd.ResizeMetaData(this.canvasMetaData);
            pdd.ResizeTransport(this.canvasTransport);
            pdd.ResizeAmplifier(this.canvasAmplifier);

            // The transport row gets five slots and the amplifier row four. The four play and
            // pause buttons share arguments (3, 5), and both slider icons share (3, 4), so each
            // group overlaps and visibility alone decides what is seen.
            pdd.AlignButton(this.btnRandom, this.canvasTransport, 1, 5);
            pdd.AlignButton(this.btnPrevious, this.canvasTransport, 2, 5);
            pdd.AlignButton(this.btnPauseOn, this.canvasTransport, 3, 5);
            pdd.AlignButton(this.btnPauseOff, this.canvasTransport, 3, 5);
            pdd.AlignButton(this.btnPlayOn, this.canvasTransport, 3, 5);
            pdd.AlignButton(this.btnPlayOff, this.canvasTransport, 3, 5);
            pdd.AlignButton(this.btnNext, this.canvasTransport, 4, 5);
            pdd.AlignButton(this.btnRepeat, this.canvasTransport, 5, 5);

            pdd.AlignButton(this.btnMuteOn, this.canvasAmplifier, 1, 4);
            pdd.AlignButton(this.btnMuteOff, this.canvasAmplifier, 1, 4);
            pdd.AlignButton(this.btnVolumeDown, this.canvasAmplifier, 2, 4);
            pdd.AlignButton(this.btnVolumeUp, this.canvasAmplifier, 4, 4);
            pdd.AlignIconVector(this.volumeSliderBg, this.canvasAmplifier, 3, 4);
            pdd.AlignIconVector(this.volumeSliderPos, this.canvasAmplifier, 3, 4);
        }

        /// <summary>
        /// The old list control and its items are thrown away. Callers that need content must call
        /// setDataList again afterwards, as the list click handlers do.
        /// </summary>
        private void RedrawList()
        {
            ClearList(canvasList);
            InitializeList(canvasList);
        }

        /// <summary>
        /// The host performs the zoom on the container. The callbacks stored in zoomActions by init
        /// then adapt the layout.
        /// </summary>
        public void OnFullScreenMode()
        {
            CQuadEnvironment._item.Zoom(Mode.FullScreen, this.container, this.display, this.zoomActions);
        }

        public void OnHalfScreenMode()
        {
            CQuadEnvironment._item.Zoom(Mode.HalfScreen, this.container, this.display, this.zoomActions);
        }
    }
}
