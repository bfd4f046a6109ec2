/*
 * A clickable frame with a caption, a volume slider and down and up buttons for one volume value.
 * The design data is static and shared by every instance, and LoadDesignData keeps only the first
 * data it gets. Start builds the controls from that data, so LoadDesignData must run first;
 * otherwise the null access inside Start's try is logged and no controls are built. Slider and
 * button input goes through onClickVolume, which stores the value as an int and raises
 * VolumeChanged. Setting Volume from outside only moves the slider. Stop clears the controls and
 * always calls base.Stop.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using hs_client_framework;
using hs_client_framework.UI.Components;
using hs_client_framework.UI.Frame;

namespace hs_client_solvavia
{
	public sealed class VolumeFrame : CClickableFrame
	{
        #region fields
        /// <summary>
        /// This is static, so every VolumeFrame uses the design loaded first.
        /// </summary>
        static Data data;
		Configuration configuration;

		CText volumeCaption;
		CSlider volumeSlider;
		CButton btnVolumeUp;
		CButton btnVolumeDown;
        
		int volume;
		string caption;

		public int Volume { get { return this.volume; } set { SetVolume(value); } }
		/// <summary>
		/// The caption may be set before Start, and Start copies the stored value into the text
		/// control.
		/// </summary>
		public string Caption { get { return this.caption; } set { this.caption = value; if (this.volumeCaption != null) this.volumeCaption._text = value; } }
				#endregion fields

		/// <summary>
		/// Holds at most the one handler assigned by RegisterVolumeChanged.
		/// </summary>
		internal event ValueChangedEventHandler VolumeChanged;
       
        #region construction
        public VolumeFrame(XmlReader xml)
			: base()
		{
			this.LoadConfigurationData(xml);
		}

		public static new void LoadDesignData(XmlReader xml)
		{
			if (data == null)
			{
				data = new Data(xml);
            }
		}

		#endregion construction

        #region public methods
		internal void RegisterVolumeChanged(ValueChangedEventHandler onVolumeChanged)
		{
			// Assigning replaces any earlier handler. The handler is then raised once with the
			// current volume so the listener starts in sync.
			this.VolumeChanged = onVolumeChanged;
			if (this.VolumeChanged != null)
				this.VolumeChanged(this, this.volume);
		}

		internal void UnregisterVolumeChanged()
		{
			this.VolumeChanged = null;
        }

		private void LoadConfigurationData(XmlReader xml)
		{
			if (this.configuration == null)
			{
				this.configuration = new Configuration(xml);
			}
		}

        public override void Start()
		{
		    base.Start();

			try
			{
				if (data.VolumeCaptionData != null)
                {
                    this.volumeCaption = CText.create(data.VolumeCaptionData, this.Area);
                    this.volumeCaption._text = this.caption;
				}

				if (data.VolumeSliderData != null)
				{
					this.volumeSlider = CSlider.create(data.VolumeSliderData, this.Area);
					this.volumeSlider.onClick += this.onClickVolume;
					this.volumeSlider.onSlide += this.onClickVolume;
					// Copies the stored volume, so a value set before Start is shown on the
					// slider.
					this.volumeSlider.SliderValue = this.volume;
				}

				if (data.btnVolumeDownData != null)
				{
					this.btnVolumeDown = CButton.create(data.btnVolumeDownData, this.Area, this.onClickVolumeDown);
				}
				if (data.btnVolumeUpData != null)
				{
					this.btnVolumeUp = CButton.create(data.btnVolumeUpData, this.Area, this.onClickVolumeUp);
				}
			}
			catch (System.Exception ex)
			{
				CLog.logError(this.GetType().FullName, ex);
			}
        }

        public override void Stop()
		{
			try
			{
				if (this.volumeSlider != null)
				{
					this.volumeSlider.clear();
                    this.volumeSlider = null;
				}

				if (this.volumeCaption != null)
				{
					this.volumeCaption.clear();
					this.volumeCaption = null;
                }

				if (this.btnVolumeDown != null)
				{
					this.btnVolumeDown.clear();
                    this.btnVolumeDown = null;
                }
				if (this.btnVolumeUp != null)
				{
					this.btnVolumeUp.clear();
					this.btnVolumeUp = null;
				}

				// The finally block still runs after this return, so base.Stop happens on success
				// and on error.
				return;
			}
			catch (System.Exception ex)
			{
				CLog.logError(this.GetType().FullName, ex);
			}
			finally
			{
				base.Stop();
			}
        }
        #endregion
		protected override void Show(Point point)
		{
		}

		private void onClickVolume(double volume)
		{
			// The cast truncates toward zero, so a slider value of 47.8 becomes 47.
			this.volume = (int)volume;
			if (this.VolumeChanged != null)
				this.VolumeChanged(this, this.volume);
		}

		#region -------------------- set ------------------------------

		/// <summary>
		/// No event is raised here, so an outside update is not reported back to the listener.
		/// </summary>
		private void SetVolume(int volume)
		{
			this.volume = volume;
			if (this.volumeSlider != null)
				this.volumeSlider.SliderValue = volume;
		}

		#endregion set ------------------------------------

		#region -------------------- clicks -------------------------

		private void onClickVolumeDown()
		{
			// Example: at 50 the volume becomes 45, the slider moves through SetVolume, and
			// onClickVolume then raises VolumeChanged with 45.
			this.Volume -= 5;
			this.onClickVolume(this.Volume);
		}

		private void onClickVolumeUp()
		{
			this.Volume += 5;
			this.onClickVolume(this.Volume);
        }
        #endregion -------------------- clicks -------------------------

        #region Data
        #region nested class Data
        /// <summary>
        /// Reads the caption from the name attribute of the given element; a null reader leaves it
        /// unset.
        /// </summary>
        class Configuration
		{
			public Configuration(XmlReader xml)
			{
				this.LoadData(xml);
			}

			internal string Caption { get; private set; }

			public void LoadData(XmlReader xml)
			{
				if (xml != null)
				{
					xml.MoveToContent();
					if (xml.HasAttributes)
					{
						this.Caption = xml.GetAttribute("name");
                        int id = 0;
						int.TryParse(xml.GetAttribute("id"), out id);
                    }
				}
			}
		}

		private class Data : CClickableFrame.Data
		{
			#region properties
			internal CSliderData VolumeSliderData { get; set; }

			internal CTextData VolumeCaptionData { get; set; }

			internal CButtonData btnVolumeDownData { get; set; }
			internal CButtonData btnVolumeUpData { get; set; }	        
			#endregion
            public Data(XmlReader xml) : base(xml) { }
            
            /// <summary>
            /// Only the first node read is handled. A non-element ends the loop, and every switch
            /// branch returns, so at most one child element is parsed per call.
            /// </summary>
            protected override void LoadDataAdditions(XmlReader xml)
            {
                while (xml.Read())
                {
                    XmlNodeType nodetype = xml.NodeType;
                    if (nodetype != XmlNodeType.Element)
                    {
                        break;
                    }
                    
                    switch (xml.Name)
                    {
                        case "volumeCaption":
                            this.VolumeCaptionData = new CTextData(xml);
                            return;
                        case "volumeSlider":
                            this.VolumeSliderData = new CSliderData(xml);
                            return;
                        case "btn_volume_down":
                            this.btnVolumeDownData = new CButtonData(xml);
                            return;
                        case "btn_volume_up":
                            this.btnVolumeUpData = new CButtonData(xml);
                            return;
                        default:
                            return;
                    }
                }
            }

		}
		#endregion nested class Data
        #endregion

    }
}
