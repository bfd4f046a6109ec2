/*
 * Parses the group volume XML subtree. A tiler element becomes the tiler configuration, and a
 * frame_volume element is passed to VolumeFrame as its shared, static design data. Any exception
 * during parsing is logged, and properties not yet set stay null.
 */
using System.Xml;
using hs_client_framework;
using hs_client_framework.UI.Components;
using hs_client_framework.UI.Frame;
using hs_client_framework.UI.Panel;



namespace hs_client_solvavia
{
	public class GroupVolumeData
	{
		internal CSliderData VolumeSliderData { get; set; }
		internal Tiler<CFrame>.Configuration TilerConfiguration { get; set; }

		public GroupVolumeData(XmlReader reader)
		{
			this.loadXmlData(reader);
		}
		
		private void loadXmlData(XmlReader reader)
		{
			try
			{
				// ReadSubtree limits reading to the current element; disposing it leaves the outer
				// reader at the end of that element.
				using (XmlReader xml = reader.ReadSubtree())
				{
					xml.MoveToContent();
					while (xml.Read())
					{
						XmlNodeType nodetype = xml.NodeType;
						if (nodetype == XmlNodeType.Element)
						{
							string elemtype = xml.Name;
							switch (elemtype)
							{
								case "tiler":
									this.TilerConfiguration = new Tiler<CFrame>.Configuration(xml);
									break;
								case "frame_volume":
									using (XmlReader xml_options = xml.ReadSubtree())
									{
										// VolumeFrame keeps only the first design data it
										// receives, so later frame_volume elements have no effect.
										VolumeFrame.LoadDesignData(xml_options);
									}
									break;
								default:
									break;
							}
						}
					}
				}

				return;
			}
			catch (System.Exception ex)
			{
				CLog.logError(0, "QUAD", "layout for <slider>: invalid data", ex);
			}
		}		
	}
}
