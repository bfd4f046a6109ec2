/*
 * Connects a GroupVolume view to AudioSystem. When both a view and a user are set, the view is
 * cleared and the user is selected, which makes AudioSystem send that user's Mine rooms. Each
 * reported room becomes a volume row whose slider writes back through the client, and later volume
 * notifications refresh every row from the client's room list.
 */
using System.Collections.Generic;
using Solvavia;

namespace hs_client_solvavia
{
    internal class SolvaviaSystemViewModel
    {
        private AudioSystem solvaviaSystem;
        private GroupVolume volumeView;
        private SolvaviaUser user;
        /// <summary>
        /// Read by each row's slider callback and set only around the AppendVolume call in
        /// onRoomListChanged.
        /// </summary>
        private bool isFilling;

        internal SolvaviaSystemViewModel(AudioSystem audioSystem)
        {
            solvaviaSystem = audioSystem;
        }

        internal void AssignUser(SolvaviaUser u)
        {
            this.user = u;
            UpdateVolume();
        }

        private void UpdateVolume()
        {
            // Both a user and a view are needed. Whichever of AssignUser and AssignVolumeView runs
            // second triggers the clear and the selection.
            if (user != null && this.volumeView != null)
            {
                this.volumeView.ClearVolume();
                this.solvaviaSystem.SelectUser(user);
            }
        }

        internal void AssignVolumeView(GroupVolume vView)
        {
            volumeView = vView;
            // Added with +=, so calling this twice attaches the handlers twice and each
            // notification updates the rows twice.
            this.solvaviaSystem.RoomListChanged += new RoomListChangedEventHandler(onRoomListChanged);
            this.solvaviaSystem.VolumeChanged += new ValueChangedEventHandler(onVolumeChanged);
            UpdateVolume();
        }
        internal void ReleaseVolumeView()
        {
            this.solvaviaSystem.RoomListChanged -= new RoomListChangedEventHandler(onRoomListChanged);
            this.solvaviaSystem.VolumeChanged -= new ValueChangedEventHandler(onVolumeChanged);
        }

        // Fenster 7 bringt die Lautstaerken der Raeume: an die Rahmen weitergeben
        void onVolumeChanged(object sender, int value)
        {
            foreach (SolvaviaRoom room in this.solvaviaSystem.client.RoomList)
            {
                // Pushes raw device units from every room in the client list, not the converted
                // value argument. Each Identifier must parse as an integer, or int.Parse throws.
                this.volumeView.ChangeVolume(int.Parse(room.Identifier), room.Volume);
            }
        }

        void onRoomListChanged(AudioSystem sender, List<SolvaviaRoom> roomList)
        {
            if (this.volumeView != null)
            {
                foreach (SolvaviaRoom room in roomList)
                {
                    // The parsed identifier keys the row, linking it to later ChangeVolume calls
                    // for the same room.
                    int id = int.Parse(room.Identifier);

                    // RegisterVolumeChanged meldet die Lautstaerke des neuen Rahmens sofort: das Fuellen sendet nichts
                    this.isFilling = true;
                    this.volumeView.AppendVolume(id, room.Name, (frame, volume) =>
                    {
                        // The lambda captures this iteration's room, so each row writes only to
                        // its own room once filling is over.
                        if (!this.isFilling)
                            this.solvaviaSystem.client.SetRoomVolume(room, volume);
                    });
                    this.isFilling = false;

                    // Sets the row to the room's current volume after the guarded append, so the
                    // row shows the device value without sending it back.
                    this.volumeView.ChangeVolume(id, room.Volume);
                }
            }
        }
    }
}
