/*
 * Declares the callback signatures AudioSystem uses toward its UI: text for metadata, bool for
 * states, int for volume, sender-only notifications, refresh requests and room lists.
 */
using System.Collections.Generic;
using Solvavia;

namespace hs_client_solvavia
{
    public delegate void MetaDataChangedEventHandler(object sender, string text);
    public delegate void Notification(object sender);
    internal delegate void RefreshEventHandler(AudioSystem sender, RefreshType type);
    internal delegate void RoomListChangedEventHandler(AudioSystem sender, List<SolvaviaRoom> roomList);
    public delegate void StateChangedEventHandler(object sender, bool state);
    public delegate void ValueChangedEventHandler(object sender, int value);
}
