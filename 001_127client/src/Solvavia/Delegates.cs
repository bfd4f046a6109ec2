/*
 * Declares parameterless notification signatures. Because they carry no data, a handler must read
 * the new state from the client itself, as AudioSystem's handlers do with CurrentSource, RoomList
 * and UserList.
 */
namespace Solvavia
{
    internal delegate void BrowseListChangedEventHandler();
    internal delegate void CurrentBrowserObjectChangedEventHandler();
    internal delegate void CurrentCoverChangedEventHandler();
    internal delegate void CurrentPlaylistChangedEventHandler();
    internal delegate void CurrentSourceChangedEventHandler();
    internal delegate void RoomListChangedEventHandler();
    internal delegate void SoundSettingsChangedEventHandler();
    internal delegate void UserListChangedEventHandler();
    internal delegate void VolumeChangedEventHandler();
}
