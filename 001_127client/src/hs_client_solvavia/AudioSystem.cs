/*
 * Wraps a SolvaviaClient connection and turns its data-less notifications into typed events for
 * the UI, raised synchronously through a stored WPF dispatcher. Client notifications reach the
 * handlers here, which read the client's current source, rooms or users. The updaters cache each
 * metadata and state value and raise the matching event only when it changed. InitializeSolvavia
 * must run first, because it stores the dispatcher every raise uses, and FinalizeSolvavia detaches
 * the handlers and disconnects. UI commands for playback, volume and rooms go to the client,
 * mostly for the user in currentUser, and list items are built for the user, room and browse
 * lists.
 */
using Selsatia;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Solvavia;

namespace hs_client_solvavia
{
    internal class AudioSystem
    {
        /// <summary>
        /// A plain delegate field rather than an event. TogglePower calls it directly on the
        /// caller's thread, not through the dispatcher.
        /// </summary>
        internal RefreshEventHandler OnRefresh;
        /// <summary>
        /// User whose rooms and playback commands are addressed. It is null until SelectUser or
        /// InitSelectedUser assigns it, and onVolumeChanged and AssignRoom skip their room work
        /// while it is null.
        /// </summary>
        private SolvaviaUser currentUser;

#region Events

        #region ListChanged
        /// <summary>
        /// Inside this namespace the name resolves to the local RoomListChangedEventHandler, which
        /// carries a sender and a room list, not the parameterless Solvavia delegate of the same
        /// name.
        /// </summary>
        internal event RoomListChangedEventHandler RoomListChanged;
        #endregion

        #region MetaDataChanged
        internal event MetaDataChangedEventHandler TitleChanged;
        internal event MetaDataChangedEventHandler SubTitleChanged;
        internal event MetaDataChangedEventHandler CoverArtUrlChanged;

        /// <summary>
        /// Carries only the sender; the items themselves are built by getBrowseList from the
        /// client's browser state.
        /// </summary>
        internal event Notification BrowseListChanged;
        #endregion

        #region StateChanged
        internal event StateChangedEventHandler IsPlayingChanged;
        internal event StateChangedEventHandler IsShuffledChanged;
        internal event StateChangedEventHandler IsRepeatedChanged;
        internal event StateChangedEventHandler HasPlayPauseChanged;
        internal event StateChangedEventHandler HasSkipBackwardChanged;
        internal event StateChangedEventHandler HasSkipForwardChanged;
        internal event StateChangedEventHandler HasShuffleChanged;
        internal event StateChangedEventHandler HasRepeatChanged;
        /// <summary>
        /// Receives a 0 to 100 value converted from the device's 0 to 40 range in onVolumeChanged.
        /// </summary>
        internal event ValueChangedEventHandler VolumeChanged;
        #endregion

        #endregion

        #region Events of SolvaviaClient

        #region ListChanged
        /// <summary>
        /// A changed user list may change which user is marked Selected, so the current user is
        /// re-read.
        /// </summary>
        private void onUserListChanged()
        {
            InitSelectedUser();
        }
        private void onBrowseListChanged()
        {
            UpdateBrowseList();
        }
        #endregion

        #region RemotingChanged (and initial Status)
        /// <summary>
        /// Pushes every field of the new source through the updaters. Each updater compares with
        /// its cache, so a change that only flips playing raises just IsPlayingChanged. HasPlay is
        /// applied before IsPlaying. When HasPlay changes, UpdateHasPlayPause first re-sends the
        /// old cached isPlaying, and then UpdateIsPlaying sends the new value if it differs.
        /// </summary>
        private void onSourceChanged()
        {
            UpdateTitle(client.CurrentSource.Title);
            UpdateSubTitle(client.CurrentSource.Subtitle);
            UpdateHasShuffle(client.CurrentSource.HasShuffle);
            UpdateHasRepeat(client.CurrentSource.HasRepeat);
            UpdateHasSkipForward(client.CurrentSource.HasSkipForward);
            UpdateHasSkipBackward(client.CurrentSource.HasSkipBackward);
            UpdateHasPlayPause(client.CurrentSource.HasPlay);
            UpdateIsPlaying(client.CurrentSource.IsPlaying);
            UpdateIsShuffled(client.CurrentSource.IsShuffling);
            UpdateIsRepeated(client.CurrentSource.IsRepeating);
        }

        /// <summary>
        /// The cover has its own notification, separate from the source, so only the URL is
        /// refreshed here.
        /// </summary>
        private void onCurrentCoverChanged()
        {
            UpdateCoverURL(client.CurrentSource.CoverURL);
        }
        private void onVolumeChanged()
        {
            if (currentUser != null)
            {
                // The loop overwrites currentVolume for each room that has PowerState Mine, so the
                // last such room wins. With no such room, currentVolume keeps its previous value.
                foreach (SolvaviaRoom room in getRoomListByUser(currentUser))
                {
                    currentVolume = room.Volume;
                }
            }
            if (VolumeChanged != null)
            {
                // Maps device units 0 to 40 onto 0 to 100 with integer division. For example, 40
                // gives 100, 20 gives 50, and 1 gives 100/40 = 2. Multiplying first keeps
                // precision, because 1/40*100 would give 0.
                int volumeConv = currentVolume * 100 / 40;
                // Dispatcher.Invoke runs the handler synchronously on the dispatcher's thread, so
                // the client's calling thread waits until the UI handler returns.
                dispatcherObject.Dispatcher.Invoke(VolumeChanged, this, volumeConv);
            }
        }
        #endregion
        /// <summary>
        /// Sends the client's full room list. AssignRoom, SelectUser and InitSelectedUser send only
        /// the rooms with PowerState Mine, so subscribers receive both shapes.
        /// </summary>
        private void onRoomListChanged()
        {
            if (RoomListChanged != null)
            {
                dispatcherObject.Dispatcher.Invoke(RoomListChanged, this, client.RoomList);
            }
        }

        #endregion

        #region Events of MetaData
        /// <summary>
        /// Strings compare by value, so a repeated identical URL raises nothing. The same pattern
        /// holds for the title and subtitle.
        /// </summary>
        private void UpdateCoverURL(string url)
        {
            if (metaData.CoverArtURL != url)
            {
                metaData.CoverArtURL = url;
                if (CoverArtUrlChanged != null)
                {
                    dispatcherObject.Dispatcher.Invoke(CoverArtUrlChanged, this, metaData.CoverArtURL);
                }
            }
        }
        /// <summary>
        /// Unlike the other updaters there is no cache, so every client notification is forwarded.
        /// </summary>
        private void UpdateBrowseList()
        {
            if (BrowseListChanged != null)
            {
                dispatcherObject.Dispatcher.Invoke(BrowseListChanged, this);
            }
        }

        private void UpdateTitle(string title)
        {
            if (metaData.Title != title)
            {
                metaData.Title = title;
                if (TitleChanged != null)
                {
                    dispatcherObject.Dispatcher.Invoke(TitleChanged, this, metaData.Title);
                }
            }
        }

        private void UpdateSubTitle(string subTitle)
        {
            if (metaData.SubTitle != subTitle)
            {
                metaData.SubTitle = subTitle;
                if (SubTitleChanged != null)
                {
                    dispatcherObject.Dispatcher.Invoke(SubTitleChanged, this, metaData.SubTitle);
                }
            }
        }
        #endregion

        #region StateChanged

        private void UpdateHasShuffle(bool state)
        {
            if (hasShuffle != state)
            {
                hasShuffle = state;
                if (HasShuffleChanged != null)
                {
                    dispatcherObject.Dispatcher.Invoke(HasShuffleChanged, this, hasShuffle);
                }
            }
        }
        private void UpdateHasRepeat(bool state)
        {
            if (hasRepeat != state)
            {
                hasRepeat = state;
                if (HasRepeatChanged != null)
                {
                    dispatcherObject.Dispatcher.Invoke(HasRepeatChanged, this, hasRepeat);
                }
            }
        }
        private void UpdateHasSkipForward(bool state)
        {
            if (hasSkipForward != state)
            {
                hasSkipForward = state;
                if (HasSkipForwardChanged != null)
                {
                    dispatcherObject.Dispatcher.Invoke(HasSkipForwardChanged, this, hasSkipForward);
                }
            }
        }
        private void UpdateHasSkipBackward(bool state)
        {
            if (hasSkipBackward != state)
            {
                hasSkipBackward = state;
                if (HasSkipBackwardChanged != null)
                {
                    dispatcherObject.Dispatcher.Invoke(HasSkipBackwardChanged, this, hasSkipBackward);
                }
            }
        }
        private void UpdateHasPlayPause(bool state)
        {
            if (hasPlayPause != state)
            {
                hasPlayPause = state;
                if (HasPlayPauseChanged != null)
                {
                    dispatcherObject.Dispatcher.Invoke(HasPlayPauseChanged, this, hasPlayPause);
                    // Nested inside the HasPlayPause check, so the cached isPlaying is re-sent
                    // only when HasPlayPauseChanged has a subscriber.
                    if (IsPlayingChanged != null)
                    {
                        dispatcherObject.Dispatcher.Invoke(IsPlayingChanged, this, isPlaying);
                    }
                }
            }
        }

        private void UpdateIsPlaying(bool state)
        {
            if (isPlaying != state)
            {
                isPlaying = state;
                if (IsPlayingChanged != null)
                {
                    dispatcherObject.Dispatcher.Invoke(IsPlayingChanged, this, isPlaying);
                }
            }
        }
        private void UpdateIsShuffled(bool state)
        {
            if (isShuffled != state)
            {
                isShuffled = state;
                if (IsShuffledChanged != null)
                {
                    dispatcherObject.Dispatcher.Invoke(IsShuffledChanged, this, isShuffled);
                }
            }
        }
        private void UpdateIsRepeated(bool state)
        {
            if (isRepeated != state)
            {
                isRepeated = state;
                if (IsRepeatedChanged != null)
                {
                    dispatcherObject.Dispatcher.Invoke(IsRepeatedChanged, this, isRepeated);
                }
            }
        }
        #endregion

        // Datenobjekt, welches die Metadaten bereithält.
        private MetaData metaData;
        /// <summary>
        /// Cached last-sent states. They all start false, so a first report of false from the
        /// source raises no event; only a change to true does.
        /// </summary>
        private bool hasShuffle;
        private bool hasRepeat;
        private bool hasSkipForward;
        private bool hasSkipBackward;
        private bool hasPlayPause;
        private bool isPlaying;
        private bool isShuffled;
        private bool isRepeated;

        /// <summary>
        /// Internal so SolvaviaSystemViewModel can read RoomList and call SetRoomVolume directly,
        /// without going through this class.
        /// </summary>
        internal SolvaviaClient client;

        /// <summary>
        /// Null until InitializeSolvavia; every event raise in this class dereferences it.
        /// </summary>
        private DispatcherObject dispatcherObject;

        #region Register StateChanged Event
        /// <summary>
        /// Each Register method assigns with =, so any handler previously added with += (as
        /// SolvaviaSystemViewModel does for RoomListChanged and VolumeChanged) is discarded. Call
        /// order therefore decides which subscribers remain.
        /// </summary>
        internal void RegisterBrowseListChanged(Notification onBrowseListChanged)
        {
            this.BrowseListChanged = onBrowseListChanged;
        }
        internal void RegisterCoverArtChanged(MetaDataChangedEventHandler onCoverArtUrlChanged)
        {
            this.CoverArtUrlChanged = onCoverArtUrlChanged;
        }
        internal void RegisterTitleChanged(MetaDataChangedEventHandler onTitleChanged)
        {
            this.TitleChanged = onTitleChanged;
        }
        internal void RegisterSubTitleChanged(MetaDataChangedEventHandler onSubTitleChanged)
        {
            this.SubTitleChanged = onSubTitleChanged;
        }

        internal void RegisterIsPlayingChanged(StateChangedEventHandler onIsPlayingChanged)
        {
            this.IsPlayingChanged = onIsPlayingChanged;
        }
        internal void RegisterIsShuffledChanged(StateChangedEventHandler onIsShuffleChanged)
        {
            this.IsShuffledChanged = onIsShuffleChanged;
        }
        internal void RegisterIsRepeatedChanged(StateChangedEventHandler onIsRepeatedChanged)
        {
            this.IsRepeatedChanged = onIsRepeatedChanged;
        }
        internal void RegisterHasPlayPauseChanged(StateChangedEventHandler onHasPlayPauseChanged)
        {
            this.HasPlayPauseChanged = onHasPlayPauseChanged;
        }
        internal void RegisterHasSkipBackwardChanged(StateChangedEventHandler onHasSkipBackwardChanged)
        {
            this.HasSkipBackwardChanged = onHasSkipBackwardChanged;
        }
        internal void RegisterHasSkipForwardChanged(StateChangedEventHandler onHasSkipForwardChanged)
        {
            this.HasSkipForwardChanged = onHasSkipForwardChanged;
        }
        internal void RegisterHasShuffleChanged(StateChangedEventHandler onHasShuffleChanged)
        {
            this.HasShuffleChanged = onHasShuffleChanged;
        }
        internal void RegisterHasRepeatChanged(StateChangedEventHandler onHasRepeatChanged)
        {
            this.HasRepeatChanged = onHasRepeatChanged;
        }
        internal void RegisterVolumeChanged(ValueChangedEventHandler onVolumeChanged)
        {
            this.VolumeChanged = onVolumeChanged;
        }

        #endregion

        /// <summary>
        /// Creates the client and the metadata cache but does not connect. No event can be raised
        /// until InitializeSolvavia stores the dispatcher.
        /// </summary>
        internal AudioSystem()
        {
            this.client = new SolvaviaClient();

            this.metaData = new MetaData();
        }

        internal void InitializeSolvavia(string ipAddress, int port, DispatcherObject dispatcher)
        {
            // The dispatcher is stored before the subscriptions and the connect, because the
            // handlers use it as soon as the client notifies.
            this.dispatcherObject = dispatcher;

            #region register SolvaviaClient Events
            this.client.BrowseListChanged += new BrowseListChangedEventHandler(onBrowseListChanged);
            // Qualified with Solvavia because the local namespace defines another
            // RoomListChangedEventHandler with parameters.
            this.client.RoomListChanged += new Solvavia.RoomListChangedEventHandler(onRoomListChanged);
            this.client.CurrentSourceChanged += new CurrentSourceChangedEventHandler(onSourceChanged);
            this.client.UserListChanged += new UserListChangedEventHandler(onUserListChanged);
            this.client.CurrentCoverChanged += new CurrentCoverChangedEventHandler(onCurrentCoverChanged);
            this.client.VolumeChanged += new VolumeChangedEventHandler(onVolumeChanged);
            #endregion

            // Connecting comes after the subscriptions, so notifications raised once the
            // connection is up find their handlers.
            this.client.Connect(ipAddress, port);
        }

        internal void FinalizeSolvavia()
        {
            #region deregister SolvaviaClient Events
            // Removal with fresh delegate instances works because delegate equality compares
            // target and method, not instance identity.
            client.BrowseListChanged -= new BrowseListChangedEventHandler(onBrowseListChanged);
            client.RoomListChanged -= new Solvavia.RoomListChangedEventHandler(onRoomListChanged);
            client.CurrentSourceChanged -= new CurrentSourceChangedEventHandler(onSourceChanged);
            client.UserListChanged -= new UserListChangedEventHandler(onUserListChanged);
            client.CurrentCoverChanged -= new CurrentCoverChangedEventHandler(onCurrentCoverChanged);
            client.VolumeChanged -= new VolumeChangedEventHandler(onVolumeChanged);
            #endregion

            client.Disconnect();
        }

        internal void Update()
        {
            // Asks the device for a refresh. The reply arrives later through the client's
            // notifications, not as a result here.
            client.Send("menu:refresh");

            // Re-raises the cached metadata unconditionally, so a listener attached after the last
            // change still receives the current cover, title and subtitle.
            if (CoverArtUrlChanged != null)
            {
                dispatcherObject.Dispatcher.Invoke(CoverArtUrlChanged, this, metaData.CoverArtURL);
            }
            if (TitleChanged != null)
            {
                dispatcherObject.Dispatcher.Invoke(TitleChanged, this, metaData.Title);
            }
            if (SubTitleChanged != null)
            {
                dispatcherObject.Dispatcher.Invoke(SubTitleChanged, this, metaData.SubTitle);
            }
        }

        // 
        // Properties
        //////////////////////////////////////////////////

        #region Properties
        private void InitDemoData()
        {
            // Replaces the client's user and room lists with fixed entries. Then four of the five
            // rooms are assigned by name, which only works because the lookups run after the lists
            // are filled. Each AssignRoom goes through the client and may raise RoomListChanged.
            client.UserList.Clear();
            client.UserList.Add(new SolvaviaUser("U1", "Demo_Alpha", false, "Info"));
            client.UserList.Add(new SolvaviaUser("U2", "Demo_Beta", false, "Info"));
            client.UserList.Add(new SolvaviaUser("U3", "Demo_Gamma", false, "Info"));
            client.UserList.Add(new SolvaviaUser("U4", "Demo_Delta", false, "Info"));

            client.RoomList.Clear();
            client.RoomList.Add(new SolvaviaRoom("R1", "Demo_Esszimmer", false, "Info", PowerState.Off));
            client.RoomList.Add(new SolvaviaRoom("R2", "Demo_Wohnzimmer", false, "Info", PowerState.Off));
            client.RoomList.Add(new SolvaviaRoom("R3", "Demo_Küche", false, "Info", PowerState.Off));
            client.RoomList.Add(new SolvaviaRoom("R4", "Demo_Büro", false, "Info", PowerState.Off));
            client.RoomList.Add(new SolvaviaRoom("R5", "Demo_Schlafzimmer", false, "Info", PowerState.Off));

            AssignRoom(this.GetRoomByName("Demo_Büro"), this.GetUserByName("Demo_Alpha"));
            AssignRoom(this.GetRoomByName("Demo_Wohnzimmer"), this.GetUserByName("Demo_Delta"));
            AssignRoom(this.GetRoomByName("Demo_Esszimmer"), this.GetUserByName("Demo_Delta"));
            AssignRoom(this.GetRoomByName("Demo_Küche"), this.GetUserByName("Demo_Gamma"));
        }

        /// <summary>
        /// Returns the first user whose Name equals the argument exactly, case-sensitive; null when
        /// none matches.
        /// </summary>
        internal SolvaviaUser GetUserByName(string name)
        {
            foreach (SolvaviaUser user in client.UserList)
            {
                if (user.Name == name)
                {
                    return user;
                }
            }
            return null;
        }

        internal SolvaviaUser GetUserByIndex(int index)
        {
            // Only the upper bound is checked. An index at or above Count yields null, while a
            // negative index goes straight to the list indexer.
            if (index < client.UserList.Count)
                return client.UserList[index];
            else
                return null;
        }

        internal SolvaviaRoom GetRoomByName(string name)
        {
            // Same first-match, exact-name rule as GetUserByName, over the room list.
            foreach (SolvaviaRoom room in client.RoomList)
            {
                if (room.Name == name)
                {
                    return room;
                }
            }
            return null;
        }

        internal SolvaviaRoom GetRoomByIndex(int index)
        {
            // Same bounds rule as GetUserByIndex: at or above Count gives null, and a negative
            // index is not checked.
            if (index < client.RoomList.Count)
                return client.RoomList[index];
            else
                return null;
        }

        internal void AssignRoom(SolvaviaRoom room, SolvaviaUser user)
        {
            // The client takes the user first and the room second, the reverse of this method's
            // parameters.
            this.client.AssignRoomToUser(user, room);

            // Only the current user's Mine rooms are sent, and nothing is raised until a current
            // user exists.
            if (RoomListChanged != null && currentUser != null)
            {
                dispatcherObject.Dispatcher.Invoke(RoomListChanged, this, getRoomListByUser(currentUser));
            }

        }

        internal void TogglePower(SolvaviaRoom room, SolvaviaUser user)
        {
            // Mine powers the room off. Others and Off both assign the room to the given user,
            // which for Others takes it over from whoever holds it.
            switch (room.PowerState)
            {
                case PowerState.Mine:
                    this.client.PowerOffRoom(room);
                    break;
                case PowerState.Others:
                    this.client.AssignRoomToUser(user, room);
                    break;
                case PowerState.Off:
                    this.client.AssignRoomToUser(user, room);
                    break;
                default:
                    break;
            }
            // OnRefresh fires after every toggle, whatever the case, and runs on the caller's
            // thread.
            if (this.OnRefresh != null)
            {
                this.OnRefresh(this, RefreshType.RoomList);
            }
        }

        internal void TogglePlayPause()
        {
            // Play, skip and mute act for currentUser, while repeat and shuffle take no user
            // argument.
            this.client.ToggleTrack(currentUser);
        }

        internal void ToggleRepeat()
        {
            this.client.ToggleRepeatPlaylist();
        }

        internal void ToggleShuffle()
        {
            this.client.ToggleShufflePlaylist();
        }

        internal void SkipForward()
        {
            client.NextTrack(currentUser);
        }

        internal void SkipBackward()
        {
            client.PreviousTrack(currentUser);
        }

        #region Volume
        /// <summary>
        /// Volume in device units, kept between 0 and 40 by VolumeUp and VolumeDown and overwritten
        /// from the rooms in onVolumeChanged.
        /// </summary>
        private int currentVolume;

        internal void VolumeDown()
        {
            // Clamped after stepping. At 0 the value goes to -1, back to 0, and 0 is still sent to
            // the client.
            currentVolume--;
            if (currentVolume < 0)
                currentVolume = 0;

            client.SetGroupVolume(currentUser, currentVolume);
        }
        
        internal void VolumeUp()
        {
            // At 40 the value goes to 41, back to 40, and 40 is sent again.
            currentVolume++;
            if (currentVolume > 40)
                currentVolume = 40;

            client.SetGroupVolume(currentUser, currentVolume);
        }

        internal void ToggleMute()
        {
            client.ToggleMute(currentUser);
        }
        #endregion

        #region new Liste
        //neu Liste
        internal List<Solvavia_ListeDataItem> getUserList()
        {
            // Builds one item per user in the client's order. The highlight follows user.Selected,
            // and every user gets the same icon.
            List<Solvavia_ListeDataItem> result = new List<Solvavia_ListeDataItem>();

            foreach (SolvaviaUser user in client.UserList)
            {
                Solvavia_ListeDataItem item = new Solvavia_ListeDataItem();
                string prefix = "";
                item.isHighlighted = user.Selected;
                item.myIcon = "tpl_media_ico_user.xaml";

                // The prefix is always empty, so myText1 equals user.Info.
                item.myText1 = prefix + user.Info;
                item.myText2 = user.Name;
                result.Add(item);
            }

            return result;
        }

        //neu Liste
        internal List<Solvavia_ListeDataItem> getRoomList(SolvaviaUser user)
        {
            // Lists every room in the client's list, not only the given user's. The icon is chosen
            // from PowerState, with an empty icon for any value outside the three enum members.
            List<Solvavia_ListeDataItem> result = new List<Solvavia_ListeDataItem>();
            foreach (SolvaviaRoom room in client.RoomList)
            {
                Solvavia_ListeDataItem item = new Solvavia_ListeDataItem();
                string prefix = "";
                item.isHighlighted = room.Selected;
                item.myText1 = prefix + room.Info;
                item.myText2 = room.Name;
                switch (room.PowerState)
                {
                    case PowerState.Off:
                        item.myIcon = "1-27_solvavia_power_off.xaml";
                        break;
                    case PowerState.Mine:
                        item.myIcon = "1-27_solvavia_power_on_me.xaml";
                        break;
                    case PowerState.Others:
                        item.myIcon = "1-27_solvavia_power_on_other.xaml";
                        break;
                    default:
                        item.myIcon = string.Empty;
                        break;
                }
                result.Add(item);
            }

            return result;
        }



        //neu Liste
        internal List<Solvavia_ListeDataItem> convertRoomList(List<SolvaviaRoom> roomList)
        {
            // Same item mapping as getRoomList, but over a list the caller supplies, such as the
            // Mine-only list carried by RoomListChanged.
            List<Solvavia_ListeDataItem> result = new List<Solvavia_ListeDataItem>();
            foreach (SolvaviaRoom room in roomList)
            {
                Solvavia_ListeDataItem item = new Solvavia_ListeDataItem();
                string prefix = "";
                item.isHighlighted = room.Selected;
                item.myText1 = prefix + room.Info;
                item.myText2 = room.Name;
                switch (room.PowerState)
                {
                    case PowerState.Off:
                        item.myIcon = "1-27_solvavia_power_off.xaml";
                        break;
                    case PowerState.Mine:
                        item.myIcon = "1-27_solvavia_power_on_me.xaml";
                        break;
                    case PowerState.Others:
                        item.myIcon = "1-27_solvavia_power_on_other.xaml";
                        break;
                    default:
                        item.myIcon = string.Empty;
                        break;

                }
                result.Add(item);
            }

            return result;
        }

        internal List<Solvavia_ListeDataItem> getBrowseList(string icon, string icon_active)
        {
            List<Solvavia_ListeDataItem> result = new List<Solvavia_ListeDataItem>();
            // Each item shows icon, replaced by icon_active when its object reports IsPlaying. Tag
            // keeps the browser object so BrowseList can hand it back to the client.
            foreach (SolvaviaBrowserObject browserObject in client.Browser.BrowserObjects)
            {
                Solvavia_ListeDataItem item = new Solvavia_ListeDataItem();
                
                item.myText1 = browserObject.Info;
                item.myText2 = browserObject.Name;
                item.myActionIcon = icon;
                if (browserObject.IsPlaying)
                {
                    item.myActionIcon = icon_active;
                }
                item.myImageName = browserObject.CoverURL;
                item.Tag = browserObject;
                result.Add(item);
            }
            return result;
        }

        internal void BrowseList(Solvavia_ListeDataItem item)
        {
            // The as cast yields null for an item whose Tag is not a SolvaviaBrowserObject, and
            // that null is passed on to client.Browse.
            client.Browse(item.Tag as SolvaviaBrowserObject);
        }

        internal bool BrowseBack()
        {
            // Passes the client's result through unchanged.
            return client.GoBack();
        }

        internal void SelectUser(SolvaviaUser user)
        {
            // The client is told first, then currentUser is set, and only then are that user's
            // Mine rooms sent.
            client.SelectUser(user);

            currentUser =user;

            if (RoomListChanged != null)
            {
                dispatcherObject.Dispatcher.Invoke(RoomListChanged, this, getRoomListByUser(currentUser));
            }
        }

        internal void InitSelectedUser()
        {
            // Every user marked Selected triggers an assignment and a RoomListChanged raise. With
            // several selected, the last one stays current; with none, currentUser keeps its
            // previous value.
            foreach (SolvaviaUser user in client.UserList)
            {
                if (user.Selected)
                {
                    currentUser = user;

                    if (RoomListChanged != null)
                    {
                        dispatcherObject.Dispatcher.Invoke(RoomListChanged, this, getRoomListByUser(currentUser));
                    }
                }
            }
        }

        private List<SolvaviaRoom> getRoomListByUser(SolvaviaUser user)
        {
            // Keeps rooms whose PowerState is Mine. The result depends only on the rooms' states,
            // so every caller gets the same list whatever user is passed.
            List<SolvaviaRoom> roomList = new List<SolvaviaRoom>();
            foreach (SolvaviaRoom room in client.RoomList)
            {
                if (room.PowerState == PowerState.Mine)
                    roomList.Add(room);
            }
            return roomList;
        }

        #endregion


        #endregion
    }
}
