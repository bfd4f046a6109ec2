/*
 * Defines enumerations for player state, list selection, line drawing and refresh kind.
 * AudioSystem.TogglePower passes RefreshType.RoomList to its OnRefresh callback.
 */
namespace hs_client_solvavia
{
    internal enum PlayerState
    {
        None,
        Playing,
        Paused,
        Stopped
    }
    internal enum SelectedListType
    {
        None,
        User,
        Room,
        Browser,
        Volume
    }
    internal enum LineType
    {
        Horizontal,
        Vertical
    }
    internal enum LineAlignment
    {
        None,
        Left,
        Right,
        Top,
        Bottom
    }
    internal enum RefreshType
    {
        RoomList,
        UserList
    }
}
