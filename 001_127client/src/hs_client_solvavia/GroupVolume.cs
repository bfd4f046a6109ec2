/*
 * A Canvas that lists volume controls, one VolumeFrame per integer id, laid out by a CTiler built
 * from GroupVolumeData's tiler configuration. AppendVolume creates, starts and shows a frame for a
 * new id and wires its change handler. RemoveVolume detaches the handler, hides the frame and
 * forgets the id. ClearVolume removes either every id or every id not in a keep-list. ChangeVolume
 * pushes an outside value into a frame without raising its event.
 */
using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;

using hs_client_framework;
using hs_client_framework.UI.Panel;
using hs_client_framework.UI.Frame;
using hs_client_framework.UI.Components;

namespace hs_client_solvavia
{
    public class GroupVolume : Canvas
	{
		CTiler tiler;
		Dictionary<int, VolumeFrame> volumeItems = null;
		CSlider volumeSlider;

		public GroupVolume(GroupVolumeData data)
		{
			this.volumeItems = new Dictionary<int, VolumeFrame>();

			this.tiler = CTiler.Create(data.TilerConfiguration, this);
			this.tiler.Add(new VolumeFrame(null));
			this.tiler.Add(new VolumeFrame(null));

		    if (this.tiler != null)
                this.tiler.Run();
		}



		internal void AppendVolume(int id, string caption, ValueChangedEventHandler volumeChanged)
		{
			// A duplicate id is ignored, so the existing frame keeps its caption and handler.
			if (this.volumeItems.ContainsKey(id) == false)
			{
				VolumeFrame volume= new VolumeFrame(null);
				this.volumeItems.Add(id, volume);
				// Registering immediately calls the handler with the frame's current volume, which
				// is 0 for a new frame.
				volume.RegisterVolumeChanged(volumeChanged);
				volume.Caption = caption;
				volume.Start();

				if (!this.tiler.Children.Contains(volume))
				{
					this.tiler.Children.Add(volume);
					this.tiler.Show(volume);
				}		
			}		
		}

		internal void RemoveVolume(int id)
		{
			if (this.volumeItems.ContainsKey(id))
			{
                VolumeFrame volume = this.volumeItems[id];                
				volume.UnregisterVolumeChanged();
				this.tiler.Hide(volume);
				this.volumeItems.Remove(id);
			}
		}

		internal bool HasVolumeFrame(int id)
		{
			if (this.volumeItems.ContainsKey(id))
				return true;

			return false;
		}

		internal void ClearVolume(int[] ids)
		{
			// The keys are copied first because RemoveVolume changes the dictionary, and changing
			// it while enumerating it throws.
			foreach (int key in new List<int>(volumeItems.Keys))
			{
				// The ids act as a keep-list: with frames 1, 2 and 3 and ids [2], frames 1 and 3
				// are removed.
				if (!Array.Exists<int>(ids, element => element == key))
				{
					RemoveVolume(key);
				}
			}
		}

		internal void ClearVolume()
		{
			foreach (int key in new List<int>(volumeItems.Keys))
			{
				RemoveVolume(key);
			}
		}

		internal void ChangeVolume(int id, int volume)
		{
			// Unknown ids are ignored.
			if (volumeItems.ContainsKey(id))
			{
				volumeItems[id].Volume = volume;
			}
		}

		internal void Show()
		{
			this.Visibility = Visibility.Visible;
            this.tiler.Show();
		}

		internal void Hide()
		{
			this.Visibility = Visibility.Hidden;
		}

		internal void Clear()
		{
			if (this.tiler != null)
			{
				this.tiler.Clear();
				this.tiler = null;
			}
		}



		private void onClickVolume(double volume)
		{
		}
	}
}
