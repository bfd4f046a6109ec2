/*
 * Reads a layout element from XML and draws gray guide lines on a Canvas from it. The element's
 * attributes give the canvas position and size, and an optional border flag that adds four edge
 * lines. Its LineH and LineV children each add one more line. Each DynamicLine keeps its margins
 * as percentages of the canvas size, so its endpoints are recomputed from the canvas Width and
 * Height on every ReDraw. ReDrawCanvas sizes the canvas first and removes Line children that no
 * DynamicLine in the list owns. It then lets each DynamicLine position its Line and attach it if
 * needed.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml;

using hs_client_framework;
using hs_client_framework.Core.Extension;

namespace hs_client_solvavia
{
	/// <summary>
	/// One straight line whose endpoints are derived from percentage margins of the canvas it is
	/// drawn on.
	/// </summary>
	internal class DynamicLine
	{
        private Canvas canvas;
		private LineAlignment alignment;
		internal LineType LineType { get; set; }
		internal double MarginTop { get; set; }
		internal double MarginBottom { get; set; }
		internal double MarginLeft { get; set; }
		internal double MarginRight { get; set; }
		internal Line Line {get; set;}

		/// <summary>
		/// Right and Bottom alignments push the line to the far edge with a 100% margin; Left and
		/// Top keep 0. Any other alignment, such as None, leaves LineType at its default, so
		/// callers set it afterwards.
		/// </summary>
		internal DynamicLine(LineAlignment align)
		{
			this.Line = new Line();
			this.alignment = align;
			switch (align)
			{
				case LineAlignment.Left:
					this.LineType = LineType.Vertical;
					break;
				case LineAlignment.Right:
					this.LineType = LineType.Vertical;
					// With MarginLeft 100, ReDraw computes X1 = canvas.Width * 100 / 100, which is
					// the right edge.
					this.MarginLeft = 100;
					break;
				case LineAlignment.Top:
					this.LineType = LineType.Horizontal;
					break;
				case LineAlignment.Bottom:
					this.LineType = LineType.Horizontal;
					this.MarginTop = 100;
					break;
			}
		}

        /// <summary>
        /// Margins are percentages: for a horizontal line on a 200-wide canvas with MarginLeft 10
        /// and MarginRight 20, X1 = 20 and X2 = 200 - 40 = 160. Horizontal lines ignore
        /// MarginBottom, and vertical lines ignore MarginRight.
        /// </summary>
        internal void ReDraw(Canvas canvas)
        {
            this.Line.Stroke = Brushes.Gray;
            this.Line.StrokeThickness = 1;

            if (this.LineType == LineType.Horizontal)
            {
                Line.X1 = canvas.Width * this.MarginLeft / 100;
                Line.X2 = canvas.Width - (canvas.Width * this.MarginRight / 100);
                Line.Y1 = canvas.Height * this.MarginTop / 100;
                Line.Y2 = Line.Y1;
            }
            else
            {
                Line.X1 = canvas.Width * this.MarginLeft / 100;
                Line.X2 = Line.X1;
                Line.Y1 = canvas.Height * this.MarginTop / 100;
                Line.Y2 = canvas.Height - (canvas.Height * this.MarginBottom / 100);
            }


            try
            {
				// A WPF element can have only one visual parent, so the Line is added only the
				// first time; later calls just move the existing one.
				if (!canvas.Children.Contains(this.Line))
				{
					canvas.Children.Add(this.Line);
				}
            }
            catch(System.Exception ex)
            {
                CLog.logError("DynamicLine.ReDraw", ex);
            }


        }
	}

    internal class DesignAlignment
    {
		private List<DynamicLine> lineList;
		internal int Height { get; set; }
		internal int Width { get; set; }
		internal int Top { get; set; }
		internal int Left { get; set; }

		internal DesignAlignment()
		{
			this.lineList = new List<DynamicLine>();
		}

		/// <summary>
		/// Attributes are read from the current element, and child elements are read until the
		/// reader ends.
		/// </summary>
		internal void ReadData(XmlReader xml)
		{
            xml.MoveToContent();
            if (xml.HasAttributes)
            {
                int temp = 0;
                // TryParse sets temp to 0 when it fails, so a missing or non-numeric attribute
                // yields 0 rather than the previous attribute's value.
                int.TryParse(xml.GetAttribute("left"), out temp);
                this.Left = temp;
                int.TryParse(xml.GetAttribute("top"), out temp);
                this.Top = temp;
                int.TryParse(xml.GetAttribute("height"), out temp);
                this.Height = temp;
                int.TryParse(xml.GetAttribute("width"), out temp);
                this.Width = temp;

                bool border = false;
	            // A missing or invalid border attribute means no edge lines.
	            if (!bool.TryParse(xml.GetAttribute("border"), out border))
		            border = false;

	            if (border)
	            {
		            DynamicLine line = new DynamicLine(LineAlignment.Left);
		            this.lineList.Add(line);
		            line = new DynamicLine(LineAlignment.Right);
		            this.lineList.Add(line);
		            line = new DynamicLine(LineAlignment.Top);
		            this.lineList.Add(line);
		            line = new DynamicLine(LineAlignment.Bottom);
		            this.lineList.Add(line);
	            }
	        }

			// Only LineH and LineV elements add lines; any other node is skipped. Margin
			// attributes are parsed with 0d passed as the fallback.
			while (xml.Read())
			{
				XmlNodeType nodetype = xml.NodeType;
				if (nodetype == XmlNodeType.Element)
				{
					string elemtype = xml.Name;
					switch (elemtype)
					{
						case "LineH":
							DynamicLine line = new DynamicLine(LineAlignment.None);
							line.LineType = LineType.Horizontal;
							line.MarginTop = ParseExtensions.ParseLenient(xml.GetAttribute("m_top"), 0d);
							line.MarginLeft = ParseExtensions.ParseLenient(xml.GetAttribute("m_left"), 0d);
							line.MarginRight = ParseExtensions.ParseLenient(xml.GetAttribute("m_right"), 0d);
							this.lineList.Add(line);
							break;
						case "LineV":
							DynamicLine lineV = new DynamicLine(LineAlignment.None);
							lineV.LineType = LineType.Vertical;
							lineV.MarginTop = ParseExtensions.ParseLenient(xml.GetAttribute("m_top"), 0d);
							lineV.MarginBottom = ParseExtensions.ParseLenient(xml.GetAttribute("m_bottom"), 0d);
							lineV.MarginLeft = ParseExtensions.ParseLenient(xml.GetAttribute("m_left"), 0d);
							this.lineList.Add(lineV);
							break;
					}
				}
			}
		}

		/// <summary>
		/// Compares by reference, so only Line objects created by this instance's DynamicLines
		/// count.
		/// </summary>
		private bool ListContainsLine(Line line)
		{
			foreach (DynamicLine dynline in this.lineList)
			{
				if (dynline.Line == line)
					return true;
			}

			return false;
		}

        /// <summary>
        /// A null canvas is ignored. Lines are owned by this instance, so stale Line children are
        /// removed before the current ones are redrawn; non-Line children stay untouched.
        /// </summary>
        internal void ReDrawCanvas(Canvas canvas)
        {
            if (canvas != null)
            {
                canvas.SetValue(Canvas.TopProperty, (double)Top);
                canvas.SetValue(Canvas.LeftProperty, (double)Left);
				canvas.SetValue(Canvas.WidthProperty, (double)this.Width);
				canvas.SetValue(Canvas.HeightProperty, (double)this.Height);

				// The loop runs backwards so removing a child does not shift the indices still to
				// be visited.
				for (int n = canvas.Children.Count - 1; n >=0; n--)
				{
					UIElement child = canvas.Children[n];
					if (child is Line)
					{
						if (!this.ListContainsLine(child as Line))
							canvas.Children.Remove(child);
					}
				}

				foreach (DynamicLine dynline in this.lineList)
				{					
					dynline.ReDraw(canvas);
				}
            }
        }
    }
}
