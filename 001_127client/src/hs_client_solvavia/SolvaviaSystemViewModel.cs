using System.Collections.Generic;
using Solvavia;

namespace hs_client_solvavia
{
    internal class SolvaviaSystemViewModel
    {
        private AudioSystem solvaviaSystem;
        private GroupVolume volumeView;
        private SolvaviaUser user;
        private bool isFilling;

        internal SolvaviaSystemViewModel(AudioSystem vs)
        {
            solvaviaSystem = vs;
        }

        internal void AssignUser(SolvaviaUser u)
        {
            this.user = u;
            UpdateVolume();
        }

        private void UpdateVolume()
        {
            if (user != null && this.volumeView != null)
            {
                this.volumeView.ClearVolume();
                this.solvaviaSystem.SelectUser(user);
            }
        }

        internal void AssignVolumeView(GroupVolume vView)
        {
            volumeView = vView;
            this.solvaviaSystem.RoomListChanged += new RoomListChangedEventHandler(onRoomListChanged);
            UpdateVolume();
        }
        internal void ReleaseVolumeView()
        {
            this.solvaviaSystem.RoomListChanged -= new RoomListChangedEventHandler(onRoomListChanged);
        }

        void onRoomListChanged(AudioSystem sender, List<SolvaviaRoom> roomList)
        {
            if (this.volumeView != null)
            {
                foreach (SolvaviaRoom room in roomList)
                {
                    int id = int.Parse(room.Identifier);

                    // RegisterVolumeChanged meldet die Lautstaerke des neuen Rahmens sofort: das Fuellen sendet nichts
                    this.isFilling = true;
                    this.volumeView.AppendVolume(id, room.Name, (frame, volume) =>
                    {
                        if (!this.isFilling)
                            this.solvaviaSystem.client.SetRoomVolume(room, volume);
                    });
                    this.isFilling = false;

                    this.volumeView.ChangeVolume(id, room.Volume);
                }
            }
        }
    }
}
