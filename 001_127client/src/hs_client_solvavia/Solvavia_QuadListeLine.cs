/*
 * One row of a list, drawn as a Canvas placed by its row index. run builds the visuals: a
 * background icon, a pressed icon, an optional action button, two texts, a status icon with a
 * clipped thumbnail area, and an action icon. It also hooks the mouse events, and clear tears all
 * of this down again. A press on an active row shows the pressed icon, and a release fires the
 * line callback with its key; leaving the row cancels the press. setData and clearData fill or
 * blank the row and dereference the icons run creates, so run has to come first.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using hs_client_framework;

namespace hs_client_solvavia
{
	#region -------------------- Solvavia_QuadListeLine ------------------------------
	/** -------------------- Solvavia_QuadListeLine ------------------------------ */
	internal class Solvavia_QuadListeLine : Canvas
	{
		#region -------------------- members ---------------------
		/// <summary>
		/// Each callback receives the key stored by setLineClick or setActionClick.
		/// </summary>
		internal delegate void DelegateOnClick(int _key);
		private DelegateOnClick myOnLineClick = null;	// line klick callback
		private DelegateOnClick myOnActionClick = null;	// action klick callback
		private int myLineClickKey = 0;					// key für line click
        private int myActionClickKey = 0;               // key für action click

		/// <summary>
		/// Presses are ignored while this is false; setData sets it, and clearData clears it.
		/// </summary>
		private Boolean myActive = true;	// zeile aktiv ?
        private bool myIsDown = false;      // down status

		private CIconVector myIconDown = null;	// icon if line down
		private CIconVector myIconBg = null;	// bg icon

		private Int32 aktLine = 0;					// aktuelle line index
		private Solvavia_ListeRowData rowData = null;	// zeilenarten infos

		private CButtonData dataBtnAction = null;	// action button daten

		private CText myText1 = null;				// text1 quad
		private CText myText2 = null;				// text2 quad
		private CIconVector myIconStatus = null;	// status icon quad

		private CIconVector myIconAction = null;	// action icon quad
        private Canvas imageCanvas;
        private Image thumbnailImage;

        /// <summary>
        /// Starts at DateTime(0), so the first mouse down is never inside the 300 ms window.
        /// </summary>
        private DateTime lastActionClick = new DateTime(0);
        CButton myBtnAction = null;
		#endregion members

		#region -------------------- constructor/init ------------------

        // /** -------------------- Solvavia_QuadListeLine ------------------------------ */
        internal Solvavia_QuadListeLine(Solvavia_ListeRowData _rowData, Int32 _aktLine, CButtonData _dataBtnAction)
		{
			rowData = _rowData;
			aktLine = _aktLine;
			dataBtnAction = _dataBtnAction;

			// Rows stack vertically: with myTop 10, myOffset 40 and row 2, the row sits at 10 + 2
			// * 40 = 90.
			Int32 localTop = rowData.myTop + aktLine * rowData.myOffset;

			this.Width = rowData.myWidth;
			this.Height = rowData.myHeight;

			this.SetValue(Canvas.LeftProperty, (double)rowData.myLeft);
			this.SetValue(Canvas.TopProperty, (double)localTop);
		}
		#endregion constructor/init

        #region -------------------- run/clear -----------------------

        // /** -------------------- Solvavia_QuadListeLine ------------------------------ */
        internal void run()
		{
			try
			{
                // Created with an empty name; setData and clearData assign the real background
                // icon.
                myIconBg = CIconVector.create("", rowData.myWidth, rowData.myHeight, this);

                myIconDown = CIconVector.create(rowData.myIconDownName, rowData.myWidth, rowData.myHeight, this);
				myIconDown.Visibility = Visibility.Collapsed;

				//-- create action button
				if (dataBtnAction != null)
				{
					myBtnAction = CButton.create(dataBtnAction, this, onActionClick);
				}

				//-- create text1, text2, status icon
				if (rowData.myText1Data != null)
				{
					myText1 = rowData.myText1Data.createText(dataBtnAction != null);
					myText1.run(this);
				}

				if (rowData.myText2Data != null)
				{
					myText2 = rowData.myText2Data.createText(dataBtnAction != null);
					myText2.run(this);
                }
                
                if (rowData.myIconStatusData != null)
                {
                    myIconStatus = CIconVector.create(rowData.myIconStatusData, this);
                    // The image canvas takes the status icon's size and position and clips its
                    // content, so the thumbnail cannot spill outside that area. It stays hidden
                    // until setData finds an image URI.
                    imageCanvas = new Canvas();
                    imageCanvas.Width = myIconStatus.Width;
                    imageCanvas.Height = myIconStatus.Height;
                    imageCanvas.SetValue(Canvas.TopProperty, (double)myIconStatus._top);
                    imageCanvas.SetValue(Canvas.LeftProperty, (double)myIconStatus._left);
                    imageCanvas.ClipToBounds = true;
                    imageCanvas.Visibility = Visibility.Hidden;
                    this.Children.Add(imageCanvas);

                    // CreateThumbnail reads myIconStatus's size, so it must run after the status
                    // icon is created.
                    thumbnailImage = CreateThumbnail();
                    imageCanvas.Children.Add(thumbnailImage);
				}

				if (rowData.myIconActionData != null)
				{
					myIconAction = CIconVector.create(rowData.myIconActionData, this);
				}

				//-- register mouse button events on myself to get klicked
				this.MouseLeftButtonDown += new MouseButtonEventHandler(btn_MouseLeftButtonDown);
				this.MouseLeftButtonUp += new MouseButtonEventHandler(btn_MouseLeftButtonUp);
				this.MouseLeave += new MouseEventHandler(btn_MouseLeave);
			}
			catch (Exception ex)
			{
				CLog.logError(this.GetType().FullName, ex);
			}
		}

		// /** -------------------- Solvavia_QuadListeLine ------------------------------ */
		internal void clear()
		{
			try
			{
				// alle event deregistrieren
				this.MouseLeftButtonDown -= new MouseButtonEventHandler(btn_MouseLeftButtonDown);
				this.MouseLeftButtonUp -= new MouseButtonEventHandler(btn_MouseLeftButtonUp);
				this.MouseLeave -= new MouseEventHandler(btn_MouseLeave);

				if (myIconBg != null)
				{
					myIconBg.clear();
					myIconBg = null;
				}

				if (myIconDown != null)
				{
					myIconDown.clear();
					myIconDown = null;
				}

				if (myText1 != null)
				{
					myText1.clear();
					myText1 = null;
				}

				if (myText2 != null)
				{
					myText2.clear();
					myText2 = null;
				}

				if (myIconStatus != null)
                {
                    myIconStatus.clear();
					myIconStatus = null;
                }

                // The thumbnail is detached from the image canvas before the image canvas is
                // removed from the row.
                if (imageCanvas != null)
                {
                    if (thumbnailImage != null)
                    {
                        imageCanvas.Children.Remove(thumbnailImage);
                        thumbnailImage = null;
                    }

                    this.Children.Remove(imageCanvas);
                    imageCanvas = null;
                }

				if (myIconAction != null)
				{
					myIconAction.clear();
					myIconAction = null;
				}

				if (myBtnAction != null)
				{
					myBtnAction.clear();
					myBtnAction = null;
				}
				// The callbacks are dropped so a cleared row cannot call back into its former
				// owner.
				myOnLineClick = null;
				myOnActionClick = null;
			}
			catch (Exception ex)
			{
				CLog.logError(this.GetType().FullName, ex);
			}
        }

        /** -------------------- Solvavia_QuadListeLine ------------------------------ */
        internal System.Windows.Controls.Image CreateThumbnail()
        {
            Image item = new Image();

            item.Margin = new Thickness(1, 1, 1, 1);
            item.Width = myIconStatus.Width;
            item.Height = myIconStatus.Height;

            item.Stretch = System.Windows.Media.Stretch.Fill;
            item.StretchDirection = StretchDirection.Both;

            return item;
        }
        #endregion run/clear
		#region -------------------- set ------callbacks------------
		// /** -------------------- Solvavia_QuadListeLine ------------------------------ */
		internal void setLineClick(DelegateOnClick _onClick)
		{
			myOnLineClick = _onClick;
		}

		// /** -------------------- Solvavia_QuadListeLine ------------------------------ */
		internal void setLineClick(DelegateOnClick _onClick, Int32 _clickKey)
		{
			myOnLineClick = _onClick;
			myLineClickKey = _clickKey;
		}

		// /** -------------------- Solvavia_QuadListeLine ------------------------------ */
		internal void setActionClick(DelegateOnClick _onClick)
		{
			myOnActionClick = _onClick;
		}
		// /** -------------------- Solvavia_QuadListeLine ------------------------------ */
		internal void setActionClick(DelegateOnClick _onClick, Int32 _clickKey)
		{
			myOnActionClick = _onClick;
			myActionClickKey = _clickKey;
		}

		// /** -------------------- Solvavia_QuadListeLine ------------------------------ */
		private void onActionClick()
		{
			lastActionClick = DateTime.Now;

			if (myOnActionClick != null)
			{
				myOnActionClick(myActionClickKey);
			}
		}
		#endregion set ------callbacks-----------

		#region -------------------- btn events-------------------

		// /** -------------------- Solvavia_QuadListeLine ------------------------------ */
		private void btn_MouseLeave(Object sender, EventArgs args)
		{
			try
			{
				// Leaving while pressed cancels the click: myIsDown is reset, so a later button-up
				// fires no callback.
				if (myIsDown == true)
				{
					myIconDown.Visibility = Visibility.Collapsed;
					myIsDown = false;
				}
			}
			catch (Exception ex)
			{
				CLog.logError(this.GetType().FullName, ex);
			}
		}

		// /** -------------------- Solvavia_QuadListeLine ------------------------------ */
		private void btn_MouseLeftButtonUp(Object sender, MouseEventArgs args)
		{
			try
			{
				// The callback fires only when the press started on this row; a release after a
				// press elsewhere does nothing.
				if (myIsDown == true)
				{
					//-- switch icon
					myIconDown.Visibility = Visibility.Collapsed;
					myIsDown = false;

					//-- invoke callback
					if (myOnLineClick != null)
					{
						myOnLineClick(myLineClickKey);
					}
				}
			}
			catch (Exception ex)
			{
				CLog.logError(this.GetType().FullName, ex);
			}
		}

		// /** -------------------- Solvavia_QuadListeLine ------------------------------ */
		private void btn_MouseLeftButtonDown(Object sender, MouseEventArgs args)
		{
			try
			{
				// aktiv nur klickbar
				if (myActive == true)
				{
					// Example: after an action click at time t, a press at t + 200 ms is ignored
					// and a press at t + 400 ms marks the row as pressed.
					if ((DateTime.Now - lastActionClick).TotalMilliseconds > 300)
					{
						// noch nicht bereits klicked ? bzw seit ende message box
						// irgendwie wird down event von der box oder wer auch immer gefired

						//-- switch icon
						myIconDown.Visibility = Visibility.Visible;
						myIsDown = true;
					}
				}
			}
			catch (Exception ex)
			{
				CLog.logError(this.GetType().FullName, ex);
			}
		}

		#endregion btn events

		#region -------------------- data

		// /** -------------------- Solvavia_QuadListeLine ------------------------------ */
		internal void setData(Boolean _isActive, Solvavia_ListeDataItem _data, string _bgIcon)
		{
			try
			{
				// daten setzen

				myActive = _isActive;

				// bukdown setzen
				myIconDown.Visibility = Visibility.Collapsed;

				// aktiv ?
				if (myActive == true)
				{
					// aktive farbe je line oder nach init
					if (_data.isHighlighted == true)
					{

						if (myText1 != null)
						{
							myText1._fontColor = rowData.myText1Data.txtColorHighlighted;
						}
						if (myText2 != null)
						{
							myText2._fontColor = rowData.myText2Data.txtColorHighlighted;

 						}
					}
					else
					{
						if (myText1 != null)
						{
							myText1._fontColor = rowData.myText1Data.txtColorActive;
						}
						if (myText2 != null)
						{
							myText2._fontColor = rowData.myText2Data.txtColorActive;
						}
					}
				}
				else
				{
					// inaktive textfarbe zurueck setzen
					// bg --> siehe unten
					if (myText1 != null)
					{
						myText1._fontColor = rowData.myText1Data.txtColorInactive;
					}
					if (myText2 != null)
					{
						myText2._fontColor = rowData.myText2Data.txtColorInactive;
					}
				}

				// text zuweisen
				if (myText1 != null)
				{
					myText1._text = _data.myText1;
				}
				if (myText2 != null)
				{
					myText2._text = _data.myText2;
				}

				// icon status
				if (myIconStatus != null)
				{
					myIconStatus._icon = _data.myIcon;
				}
				// icon action

				if (myIconAction != null)
				{
					myIconAction._icon = _data.myActionIcon;
				}

                System.Uri imageUri;
                // An absolute URI replaces the action icon with a thumbnail loaded from that URI.
                // A relative, empty or null name fails TryCreate, so the action icon is shown and
                // the thumbnail is hidden and emptied.
                if (System.Uri.TryCreate(_data.myImageName, System.UriKind.Absolute, out imageUri))
                {
                    //Hide the icon, show the image

                    if (myIconAction != null)
                    {
                        myIconAction.Visibility = Visibility.Hidden;
                    }
                    if (thumbnailImage != null)
                    {
                        System.Windows.Media.Imaging.BitmapImage bi = new System.Windows.Media.Imaging.BitmapImage(imageUri);
                        thumbnailImage.Source = bi;

                    }
                    if (imageCanvas != null)
                    {
                        imageCanvas.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    // bild = null
                    if (myIconAction != null)
                    {
                        myIconAction.Visibility = Visibility.Visible;
                    }
                    if (imageCanvas != null)
                    {
                        imageCanvas.Visibility = Visibility.Hidden;
                    }
                    if (thumbnailImage != null)
                    {
                        thumbnailImage.Source = null;
                    }
                }

				// bg gleich
				myIconBg._icon = _bgIcon;

				// The action button is shown for filled rows and collapsed by clearData.
				if (myBtnAction != null)
				{
					myBtnAction.Visibility = Visibility.Visible;
				}
			}
			catch (Exception ex)
			{
				CLog.logError(this.GetType().FullName, ex);
			}
		}

		// /** -------------------- Solvavia_QuadListeLine ------------------------------ */
		internal void clearData(string _bgIcon)
		{
			try
			{
				// With myActive false, btn_MouseLeftButtonDown ignores presses on this row.
				myActive = false;

				// bukdown setzen
				myIconDown.Visibility = Visibility.Collapsed;

				// bg grau text schwarz

				// textfarbe

				if (myText1 != null)
				{
					myText1._fontColor = rowData.myText1Data.txtColorInactive;
					myText1._text = "";
				}
				if (myText2 != null)
				{
					myText2._fontColor = rowData.myText2Data.txtColorInactive;
					myText2._text = "";
				}

				// icon status
				if (myIconStatus != null)
				{
					myIconStatus._icon = null;
				}

				// icon action
				if (myIconAction != null)
				{
					myIconAction._icon = null;
				}

                if (imageCanvas != null)
                {
                    imageCanvas.Visibility = Visibility.Hidden;
                }

				// bg grau gleich wie aktiv
				myIconBg._icon = _bgIcon;

				if (myBtnAction != null)
				{
					myBtnAction.Visibility = Visibility.Collapsed;
				}
			}
			catch (Exception ex)
			{
				CLog.logError(this.GetType().FullName, ex);
			}
		}
		#endregion data
	}
	#endregion Solvavia_QuadListeLine
}
