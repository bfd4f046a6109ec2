/*
 * Reads layout settings for a set of named panels from XML into one DesignAlignment per panel,
 * then applies them to WPF canvases when asked. The constructor creates every alignment before
 * ReadData walks the document, so a panel whose element never appears keeps its
 * default-constructed alignment. Each public Resize method passes its canvas to the matching
 * alignment's ReDrawCanvas; the navigator and volume methods then also set background and opacity.
 * AlignButton and AlignIconVector center a control in one of several equal-width slots across a
 * canvas.
 */
using System.Windows.Media;
using System.Windows.Controls;
using System.Xml;
using hs_client_framework;
using hs_client_framework.UI.Extension;


namespace hs_client_solvavia
{
	public class PlayerDesignData
	{
		

		// private data members
		//
		private DesignAlignment alignNavigator;
		private DesignAlignment alignCover;
		private DesignAlignment alignMetaData;
		private DesignAlignment alignTransport;
		private DesignAlignment alignAmplifier;
		private DesignAlignment alignList;
		private DesignAlignment alignListSmall;
		private DesignAlignment alignPlayerSmall;
		private DesignAlignment alignPlayer;

		private DesignAlignment alignVolume ;


		/// <summary>
		/// All ten alignments are created before ReadData runs, because ReadData calls into them
		/// and a missing one would throw a NullReferenceException.
		/// </summary>
		public PlayerDesignData(XmlReader xml) 
		{

			this.alignNavigator = new DesignAlignment() ;
			this.alignCover = new DesignAlignment() ;
			this.alignMetaData = new DesignAlignment() ;
			this.alignTransport = new DesignAlignment() ;
			this.alignAmplifier = new DesignAlignment() ;
			this.alignList = new DesignAlignment() ;
			this.alignListSmall = new DesignAlignment() ;
			this.alignPlayer = new DesignAlignment() ;
			this.alignPlayerSmall = new DesignAlignment() ;

			this.alignVolume = new DesignAlignment() ;

			
			
			ReadData(xml) ;

			
		}
		

		private void ReadData(XmlReader xml)
		{
			// After MoveToContent the reader sits on the root element, and the first Read moves
			// past it, so the root itself is never matched even if its name is one of the cases
			// below.
			xml.MoveToContent();	    // move the cursor to the content of the document

            while (xml.Read())
            {	
            	XmlNodeType	nType = xml.NodeType;

            	if(nType == XmlNodeType.Element)
            	{

            		string	localName = xml.Name;

            		// Matching uses the qualified name and is case-sensitive, so a prefixed or
            		// differently cased element is ignored, as is any unlisted name. A repeated
            		// element runs the same alignment's ReadData again.
            		switch(localName)
            		{
            			case "canvas_navigator":
            				// ReadSubtree limits the alignment to this element and its
            				// descendants. Disposing it leaves the outer reader on the element's
            				// end tag, so the loop resumes after it and nested elements are not
            				// matched here.
            				using(XmlReader subTree = xml.ReadSubtree())

            				{ this.alignNavigator.ReadData(subTree); } 
							
							break ;

						case "canvas_cover":
            				using(XmlReader subTree = xml.ReadSubtree())

            				{ this.alignCover.ReadData(subTree); } 
							
							break ;

						case "canvas_metadata":
            				using(XmlReader subTree = xml.ReadSubtree())

            				{ this.alignMetaData.ReadData(subTree); } 
							
							break ;

						case "canvas_transport":
            				using(XmlReader subTree = xml.ReadSubtree())

            				{ this.alignTransport.ReadData(subTree); } 
							
							break ;

						case "canvas_amplifier":
            				using(XmlReader subTree = xml.ReadSubtree())

            				{ this.alignAmplifier.ReadData(subTree); } 
							
							break ;

						case "canvas_list":
            				using(XmlReader subTree = xml.ReadSubtree())

            				{ this.alignList.ReadData(subTree); } 
							
							break ;

						case "canvas_list_small":
            				using(XmlReader subTree = xml.ReadSubtree())

            				{ this.alignListSmall.ReadData(subTree); } 
							
							break ;

						case "canvas_player_small":
            				using(XmlReader subTree = xml.ReadSubtree())

            				{ this.alignPlayerSmall.ReadData(subTree); } 
							
							break ;

						case "canvas_player":
            				using(XmlReader subTree = xml.ReadSubtree())

            				{ this.alignPlayer.ReadData(subTree); } 
							
							break ;

						case "canvas_volume":
            				using(XmlReader subTree = xml.ReadSubtree())

            				{ this.alignVolume.ReadData(subTree); } 
							
							break ;

            		}
            	}
            }
		}


		/// <summary>
		/// Every Resize method routes through here, so any shared resize step belongs in this
		/// method.
		/// </summary>
		private void ResizeCanvas(Canvas canvas, DesignAlignment align)
		{
			align.ReDrawCanvas(canvas) ;
		}


		/**
		 * 	AlignNormalCanvas
		 *
		 */ 
		private void AlignNormalCanvas()
		{

		}
		
		

		/**
		 * 	Canvas ResizeNavigator
		 * 
		 *  Redraws the navigator canvas with a dark, semi-transparent background
		 * 
		 */ 
		public void ResizeNavigator(Canvas canvas)
		{
			this.ResizeCanvas(canvas, this.alignNavigator) ;

			// The brush itself is opaque, but canvas Opacity 0.8 fades the whole canvas, children
			// included, to 80%.
			canvas.Background = new SolidColorBrush(Color.FromArgb(0xFF, 0x3C, 0x3C, 0x3C)) ;
			canvas.Opacity = 0.8 ;
		}


		/**
		 * 	Canvas ResizeCover, ResizeMetaData, ResizeTransport, ResizeAmplifier, ResizeList, ResizeVolume.
		 * 	
		 *  @param + Canvas canvas : current canvas
		 * 
		 */
		public void ResizeCover(Canvas canvas)
		{
			this.ResizeCanvas(canvas, this.alignCover) ;
		}


		public void ResizeMetaData(Canvas canvas)
		{
			this.ResizeCanvas(canvas, this.alignMetaData) ;
		}


		public void ResizeTransport(Canvas canvas)
		{
			this.ResizeCanvas(canvas, this.alignTransport) ;
		}


		public void ResizeAmplifier(Canvas canvas)
		{
			this.ResizeCanvas(canvas, this.alignAmplifier) ;
		}


		public void ResizeList(Canvas canvas)
		{
			this.ResizeCanvas(canvas, this.alignList) ;
		}


		public void ResizeListSmall(Canvas canvas)
		{
			this.ResizeCanvas(canvas, this.alignListSmall) ;
		}


		public void ResizeVolume(Canvas canvas)
		{
			this.ResizeCanvas(canvas, this.alignVolume) ;

			// Opacity is set back to 1 so the volume canvas stays fully opaque.
			canvas.Background = System.Windows.Media.Brushes.Black ;
			canvas.Opacity = 1 ;

		}


		/// <summary>
		/// pos is 1-based within count equal slots. For a canvas width of 300, count 3 and a button
		/// width of 60, cw is 100 and dif_w is 20, so pos 2 gives a left of 120. top centers the
		/// button vertically. A count of 0 gives an infinite slot width rather than an exception,
		/// because the division is done on doubles.
		/// </summary>
		public void AlignButton(CButton button, Canvas canvas, int pos, int count)
		{			
			double w = button.Width ;
			double cw = canvas.Width/count ; 
			double dif_w = (cw-w)/2 ;
			double top = (canvas.Height-button.Height)/2 ;
			button.Left( (pos-1)*cw + dif_w ) ;
			button.Top(top) ;
		}
		
		/// <summary>
		/// Uses the same slot arithmetic as AlignButton, applied to an icon's size.
		/// </summary>
		public void AlignIconVector(CIconVector icon, Canvas canvas, int pos, int count)
		{			
			double w = icon.Width ;
			double cw = canvas.Width/count ; 
			double dif_w = (cw-w)/2 ;
			double top = (canvas.Height-icon.Height)/2 ;
			icon.Left( (pos-1)*cw + dif_w ) ;
			icon.Top(top) ;
		}

		/// <summary>
		/// Uses the alignment read from the canvas_player_small element.
		/// </summary>
		public void ResizePlayerSmall(Canvas canvas)
		{
			this.ResizeCanvas(canvas, this.alignPlayerSmall) ;
		}


		public void ResizePlayer(Canvas canvas)
		{
			this.ResizeCanvas(canvas, this.alignPlayer) ;
		}


    }
}
