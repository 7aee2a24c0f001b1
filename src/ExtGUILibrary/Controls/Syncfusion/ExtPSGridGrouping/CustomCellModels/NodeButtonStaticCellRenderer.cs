/*
 * A grid cell renderer that places one button inside a static cell and paints it. Per-cell
 * settings are read from a NodeButtonStaticInfo stored in the cell style's Tag; when the Tag holds
 * anything else, a fresh default instance is used. OnLayout places the button at the left or right
 * edge, mirrored for right-to-left cells and pushed inward by an indent, and returns the narrowed
 * text area. The button's Draw picks a ButtonState from the enabled flag, hover and mouse-down,
 * then paints either a translucent rounded face (flat style) or the standard button. It then
 * paints the face. OnDrawButtonFace first copies the Tag's image into the button, and unless the
 * event args are marked handled, DrawDefaultButtonFace draws that image or else the text through
 * the static _DrawText helper.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

using Syncfusion.ComponentModel;
using Syncfusion.Diagnostics;
using Syncfusion.Drawing;
using Syncfusion.Windows.Forms.Grid;

namespace ExtGUILibrary.Controls.Syncfusion.ExtPSGridGrouping.CustomCellModels
{
	internal sealed class NodeButtonStaticCellRenderer : GridStaticCellRenderer
	{
		public NodeButtonStaticCellRenderer(GridControlBase grid, GridStaticCellModel cellModel) : base(grid, cellModel)
		{
			// Exactly one button is registered, which is why OnLayout fills only buttonsBounds[0].
			AddButton(new NodeButtonStaticCellButton(this));
		}

		protected override Rectangle OnLayout(int rowIndex, int colIndex, GridStyleInfo style, Rectangle innerBounds, Rectangle[] buttonsBounds)
		{
			// support styles
			NodeButtonStaticInfo info = NodeButtonStaticInfo._Default();
			if(style.Tag is NodeButtonStaticInfo)
				info = style.Tag as NodeButtonStaticInfo;

			// determine RTL layout
			bool rightToLeftCell = false;
			// Indent counts cell heights, not pixels: Indent 2 in an 18-pixel-high cell gives a
			// 36-pixel offset.
			int indent = info.Indent * innerBounds.Height;

			// && binds tighter than ||, so the cell is right-to-left when the grid inherits and is
			// right-to-left, or when the style says Yes outright.
			if(Grid.RightToLeft == RightToLeft.Inherit && Grid.IsRightToLeft() || 
				style.RightToLeft == RightToLeft.Yes)
				rightToLeftCell = true;

			// button alignment (left or right)
			if(info.IsLeft ^ rightToLeftCell)
			{
				Rectangle newBounds1 = Rectangle.FromLTRB(innerBounds.Left,
					innerBounds.Top,
					innerBounds.Left + info.Width,
					innerBounds.Bottom);
				// Example: innerBounds (0,0,100,18), Width 20, Indent 1 gives indent 18, so the
				// slot moves to x=18.
				newBounds1.Offset(indent, 0);
				// The button height is fixed at 20 whatever the cell height; it is centred
				// vertically in the slot.
				buttonsBounds[0] = GridUtil.CenterInRect(newBounds1, new Size(info.Width, 20));

				innerBounds.Width -= info.Width + indent;
				innerBounds.Offset(info.Width + indent, 0);
			}
			else
			{
                Rectangle newBounds1 = Rectangle.FromLTRB(innerBounds.Right - info.Width,
					innerBounds.Top,
					innerBounds.Right,
					innerBounds.Bottom);
				// On the right side the indent moves the button leftward. Only the width shrinks,
				// because the text keeps its left edge.
				newBounds1.Offset(-1 * indent, 0);
				buttonsBounds[0] = GridUtil.CenterInRect(newBounds1, new Size(info.Width, 20));

				innerBounds.Width -= info.Width + indent;
			}

			return innerBounds;
		}
	}

	internal sealed class NodeButtonStaticCellButton : GridCellButton
	{
        #region [Attributes]
        /// <summary>
        /// Refreshed from the current cell's Tag on each draw, because one button instance serves
        /// every cell of the renderer.
        /// </summary>
        private Image m_ButtonImage;
        #endregion

        #region [Constructors]
        public NodeButtonStaticCellButton(GridStaticCellRenderer control)
			:base((GridCellRendererBase) control)
		{
		}
		#endregion

        public Image ButtonImage
        {
            get { return m_ButtonImage; }
            set { m_ButtonImage = value; }
        }

		#region GridCellButton Members
        public override void Draw(Graphics g, 
            int rowIndex, 
            int colIndex, 
            bool bActive, 
            GridStyleInfo style)
		{
            // support styles
            NodeButtonStaticInfo info = NodeButtonStaticInfo._Default();
            if(style.Tag is NodeButtonStaticInfo)
                info = style.Tag as NodeButtonStaticInfo;

            // button state depends on currentCell, mouse hover and mouse pressed conditions
			bool isMouseHovering = IsHovering(rowIndex, colIndex);
            bool isMouseDown = IsMouseDown(rowIndex, colIndex);
            bool isDisabled = !info.Enabled;

            // set the button state
            ButtonState buttonState = ButtonState.Normal;
            // Disabled gives Flat|Inactive, and idle gives Flat. Hovering or pressing keeps
            // Normal, and mouse-down adds Pushed even when disabled.
            if (isDisabled)
            {
                buttonState |= ButtonState.Flat | ButtonState.Inactive;
            }
            else if(!isMouseHovering && !isMouseDown)
            {
                buttonState |= ButtonState.Flat;
            }
            if (isMouseDown)
            {
                buttonState |= ButtonState.Pushed;
            }

            // In flat style nothing is painted beneath the face unless the mouse hovers; then a
            // half-transparent rounded face appears.
            if (info.FlatStyle && !isDisabled)
            {
                Color lightButtonFaceColor = Color.FromArgb(128, SystemColors.ButtonHighlight);
                Color darkButtonFaceColor = Color.FromArgb(128, SystemColors.ButtonShadow);
                Brush buttonFaceBrush = null;
                Pen buttonBordePen = null;
                
                try
                {
				    buttonFaceBrush = new SolidBrush(lightButtonFaceColor);
                    buttonBordePen = new Pen(darkButtonFaceColor);
                    // The face is inset one pixel on every side of the button bounds.
                    Rectangle rect = Rectangle.FromLTRB(Bounds.Left + 1,
                        Bounds.Top + 1, Bounds.Right - 1, Bounds.Bottom - 1);
                    if (isMouseHovering)
                    {
                        // An octagon whose corners are cut by 2 pixels, which gives the rounded
                        // look.
                        Point[] roundedButton = new Point[8] { 
                            new Point(rect.Left, rect.Top + 2), 
                            new Point(rect.Left + 2, rect.Top), 
                            new Point(rect.Right - 2, rect.Top), 
                            new Point(rect.Right, rect.Top + 2), 
                            new Point(rect.Right, rect.Bottom - 2), 
                            new Point(rect.Right - 2, rect.Bottom), 
                            new Point(rect.Left + 2, rect.Bottom), 
                            new Point(rect.Left, rect.Bottom - 2) 
                        };
                        g.FillPolygon(buttonFaceBrush, roundedButton);
                        g.DrawPolygon(buttonBordePen, roundedButton);
                    }
				}
				finally
				{
					// Disposal happens in finally, so the GDI objects are released even if drawing
					// throws.
					if(buttonBordePen != null)
						buttonBordePen.Dispose();
					if(buttonFaceBrush != null)
						buttonFaceBrush.Dispose();
				}
            }
            else
            {
                DrawButton(g, Bounds, buttonState, style);
            }
            // The face (image or text) is drawn in both the flat and the standard path.
            DrawButtonFace(g, buttonState, style);
		}

			/// <summary>
		/// Draws the content of a button.
		/// </summary>
		/// <param name="g">Used for graphics output.</param>
		/// <param name="buttonState">Determines the button state, which can be a combination of ButtonState.Flat pr ButtonState.Normal, ButtonState.Pushed and ButtonState.Inactive, according to the current state of the button.</param>
		/// <param name="style">This GridStyleInfo</param>
		private void DrawButtonFace(Graphics g, ButtonState buttonState, GridStyleInfo style)
		{
			// Row and column come from the style's CellIdentity, not from Draw's own parameters.
			GridDrawButtonFaceEventArgs args = new GridDrawButtonFaceEventArgs(this, g, style, style.CellIdentity.RowIndex, style.CellIdentity.ColIndex);
			OnDrawButtonFace(args);
			// When a handler marks the args as handled, no default image or text is drawn.
			if (!args.Handled)
				DrawDefaultButtonFace(g, buttonState, style);
		}

		/// <summary>
		/// Takes the button image from the style.
		/// </summary>
		private void OnDrawButtonFace(GridDrawButtonFaceEventArgs e)
		{
            // support styles
            if(e.Style.Tag is NodeButtonStaticInfo)
                ButtonImage = ((NodeButtonStaticInfo)e.Style.Tag).ButtonImage;
            else
                ButtonImage = null;
		}

		/// <summary>
		/// Draws the default content of a button.
		/// </summary>
		/// <param name="g">Used for graphics output.</param>
		/// <param name="buttonState">Determines the button state, which can be a combination of ButtonState.Flat pr ButtonState.Normal, ButtonState.Pushed and ButtonState.Inactive, according to the current state of the button.</param>
		/// <param name="style">This GridStyleInfo</param>
        public void DrawDefaultButtonFace(Graphics g, ButtonState buttonState, GridStyleInfo style)
		{
            // support styles
            NodeButtonStaticInfo info = NodeButtonStaticInfo._Default();
            if(style.Tag is NodeButtonStaticInfo)
                info = style.Tag as NodeButtonStaticInfo;

			// The text area is inset 1 pixel at the left and top and 2 pixels at the right and
			// bottom.
			Rectangle bounds = Bounds;
			Rectangle buttonFace = Rectangle.FromLTRB(bounds.Left + 1, bounds.Top + 1, bounds.Right - 2, bounds.Bottom - 2);

			bool isDisabled	= !info.Enabled;
			bool pushed		= (buttonState & ButtonState.Pushed) != 0;
			
			// A pushed button shifts its content one pixel right and down.
			Point p			= Point.Empty;
			if (pushed)
				p = new Point(1, 1);
			 
			// background
			if(m_ButtonImage != null)
			{
				// The offset centres the image: a 16x16 image in a 20x20 button gives an offset of
				// (2,2).
				Point offset = new Point((Bounds.Width - m_ButtonImage.Width) / 2,(Bounds.Height - m_ButtonImage.Height) / 2);
				// A disabled button never shows the pushed shift, even while the mouse is down.
				if (!pushed || isDisabled)
				{
					DrawingUtils.DrawImage(g, m_ButtonImage, Bounds.X + offset.X, Bounds.Y + offset.Y, 
						Bounds.Width - offset.X, Bounds.Height - offset.Y);		
				}
				else
				{
					DrawingUtils.DrawImage(g, m_ButtonImage, Bounds.X + offset.X + p.X, Bounds.Y + offset.Y + p.Y, 
						Bounds.Width - offset.X, Bounds.Height - offset.Y);		
				}
			}
			else
			{
                Color lightButtonFaceColor = SystemColors.ControlLightLight;
                Color darkButtonFaceColor = SystemColors.ControlDarkDark;

				// The background is painted only when ForceBackColor is set and the button is
				// enabled. Otherwise what Draw painted stays visible.
				using(Brush buttonFaceBrush	 = new SolidBrush(info.BackColor))
				{
					if (info.ForceBackColor && !isDisabled)
					{
						if (!pushed)
						{
							g.FillRectangle(buttonFaceBrush, Bounds);
							// border						
							if (buttonState == ButtonState.Flat)
								ControlPaint.DrawBorder(g, Bounds, SystemColors.ControlDark, ButtonBorderStyle.Solid);
							else
								GridUtil.Draw3dFrame(g, bounds.Left, bounds.Top, bounds.Right - 1, bounds.Bottom - 1, 1, 
									lightButtonFaceColor, darkButtonFaceColor);
						}
						else
						{
							// shifted border when button is pushed
							g.FillRectangle(buttonFaceBrush, new Rectangle(Bounds.X + p.X, Bounds.Y + p.Y, Bounds.Width, Bounds.Height));
							// When pushed, the frame is drawn one pixel outward to the upper left
							// and one pixel larger.
							GridUtil.Draw3dFrame(g, bounds.Left - 1, bounds.Top - 1, bounds.Right, bounds.Bottom, 1, 
								lightButtonFaceColor, darkButtonFaceColor);
						}
					}
				}

				// style text
				string text = info.Text;
				// Text is drawn only when there is no image, and only when it is non-empty.
				if (text != null && text.Length > 0)
				{	
					Font gdiFont	= style.GdipFont;
					
					using(StringFormat sf = new StringFormat())
					{
						// determine RTL 
						bool isRightToLeftCellButton= false;
						if(Grid.RightToLeft == RightToLeft.Inherit && Grid.IsRightToLeft() || 
							style.RightToLeft == RightToLeft.Yes)
							isRightToLeftCellButton = true;

						if(isRightToLeftCellButton) 
							sf.FormatFlags |= StringFormatFlags.DirectionRightToLeft;

						sf.Alignment = StringAlignment.Center;
						sf.LineAlignment = StringAlignment.Center;
						sf.HotkeyPrefix = style.HotkeyPrefix;
						sf.Trimming = style.Trimming;
						
						if (!style.WrapText)
							sf.FormatFlags = StringFormatFlags.NoWrap;
						
						// Black-and-white printing forces black text, whatever TextColor says.
						Color textColor	= Grid.PrintingMode &&  Grid.Model.Properties.BlackWhite ? Color.Black : info.TextColor;

						if (isDisabled)
						{
							// Disabled text is drawn embossed through
							// ControlPaint.DrawStringDisabled.
							_DrawText(g, info.Text, gdiFont, buttonFace, style, textColor, true, isRightToLeftCellButton, info.HorizontalAlignment, info.VerticalAlignment);
						}
						else if (!pushed)
						{
							// The unpressed Flat state keeps the text in place, while the Normal
							// state nudges it one pixel right and down.
							if (buttonState == ButtonState.Flat)
								_DrawText(g, info.Text, gdiFont, new Rectangle(buttonFace.Left, buttonFace.Top, buttonFace.Width, buttonFace.Height), style, textColor, false, isRightToLeftCellButton, info.HorizontalAlignment, info.VerticalAlignment);
							else 
								_DrawText(g, info.Text, gdiFont, new Rectangle(buttonFace.Left + 1, buttonFace.Top + 1, buttonFace.Width, buttonFace.Height), style, textColor, false, isRightToLeftCellButton, info.HorizontalAlignment, info.VerticalAlignment);
						}
						else
							_DrawText(g, info.Text, gdiFont, buttonFace, style, textColor, false, isRightToLeftCellButton, info.HorizontalAlignment, info.VerticalAlignment);
					}
				}
			}
		}

		/// <summary>
		/// Draws the text of a button.
		/// </summary>
		public static void _DrawText(Graphics g, string displayText, Font font, Rectangle textRectangle, GridStyleInfo style, Color textColor, bool drawDisabled, bool isRightToLeft, GridHorizontalAlignment horizontalAlignment, GridVerticalAlignment verticalAlignment)
		{
			// Both objects are created inside try, so finally can dispose whichever were created.
			Brush textBrush = null;
			StringFormat format = null;

			try
			{
				textBrush = new SolidBrush(textColor);
				format = new StringFormat();
				format.LineAlignment = GridUtil.ConvertToStringAlignment(verticalAlignment);
				format.Alignment = GridUtil.ConvertToStringAlignment(horizontalAlignment);
				if (isRightToLeft)
					format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
				format.HotkeyPrefix = style.HotkeyPrefix;
				format.Trimming = style.Trimming;
				// Tab characters advance in steps of 50 units.
				format.SetTabStops(0f, new float[] { 50f });
				if (!style.WrapText)
					format.FormatFlags |= StringFormatFlags.NoWrap;

				// rotated text
				int orientation = style.ReadOnlyFont.Orientation;
				// Rotated fonts are drawn by RotatePaint, and the method returns early; finally
				// still disposes the brush and format.
				if (orientation != 0)
				{
					float angle = orientation;
					RotatePaint.DrawRotatedString(g, displayText, font, textBrush, textRectangle, format, angle);
					return;
				}

				// right aligned text
				if (format.Alignment == StringAlignment.Far && GridControlBase.UseGdiPlusRightAlignedTextWorkaround && 
					g.TextRenderingHint == TextRenderingHint.SystemDefault)
				{
					int textWidth = _MeasureDisplayStringWidth(g, displayText, font);
					// Clamping keeps an overlong string from producing a box that starts left of
					// the rectangle.
					textWidth = Math.Min(textWidth, textRectangle.Width);
					textRectangle = new Rectangle(textRectangle.Right - textWidth, textRectangle.Y, textWidth, textRectangle.Height);
					format.Alignment = StringAlignment.Near;
					format.Trimming = StringTrimming.None;
					format.FormatFlags = StringFormatFlags.NoWrap;
				}

				if (!drawDisabled)
					g.DrawString(displayText, font, textBrush, textRectangle, format);
				else
					ControlPaint.DrawStringDisabled(g, displayText, font, textColor, textRectangle, format);
			}
			finally
			{
				if(textBrush != null)
					textBrush.Dispose();
				if(format != null)
					format.Dispose();
			}
		}

		/// <summary>
		/// Measures the whole string inside a 1000x1000 layout box and returns the right edge of
		/// its bounds, truncated and plus one. A right edge of 37.6 gives 38.
		/// </summary>
		internal static int _MeasureDisplayStringWidth(Graphics graphics, string text, Font font)
		{
			RectangleF rect = RectangleF.Empty;
			using(StringFormat format = new StringFormat())
			{
				rect = new RectangleF(0f, 0f, 1000f, 1000f);
				CharacterRange[] ranges = new CharacterRange[] { new CharacterRange(0, text.Length) };
				format.SetMeasurableCharacterRanges(ranges);
				rect = graphics.MeasureCharacterRanges(text, font, rect, format)[0].GetBounds(graphics);
			}
			return (int)rect.Right + 1;
		}
		#endregion
	}

	/// <summary>
	/// Carries the drawing context to OnDrawButtonFace. Its Handled flag, inherited from the base
	/// args, decides whether the default face is drawn.
	/// </summary>
	internal sealed class GridDrawButtonFaceEventArgs : SyncfusionHandledEventArgs
	{
		private Graphics m_graphics;
		private GridStyleInfo m_style;
		private int m_rowIndex;
		private int m_colIndex;
		private NodeButtonStaticCellButton m_button;
		
		public GridDrawButtonFaceEventArgs(NodeButtonStaticCellButton Button, Graphics Graphics, GridStyleInfo Style, int RowIndex, int ColIndex)
		{
			this.m_graphics = Graphics;
			this.m_style = Style;
			this.m_rowIndex = RowIndex;
			this.m_colIndex = ColIndex;
			this.m_button = Button;
		}

		[TracePropertyAttribute(true)]
		public NodeButtonStaticCellButton Button
		{
			get
			{
				return this.m_button;
			}
		}

		[TracePropertyAttribute(true)]
		public Graphics Graphics
		{
            get{return m_graphics;}
		}

		[TracePropertyAttribute(true)]
		public GridStyleInfo Style
		{
            get{return m_style;}
		}

		[TracePropertyAttribute(true)]
		public int RowIndex
		{
            get{return m_rowIndex;}
		}

		[TracePropertyAttribute(true)]
		public int ColIndex
		{
            get{return m_colIndex;}
		}
	}

	/// <summary>
	/// Per-cell button settings, read from GridStyleInfo.Tag by the layout and drawing code.
	/// </summary>
	internal sealed class NodeButtonStaticInfo
	{
		#region [Attributes]
		private bool								m_IsLeft;
		/// <summary>
		/// Button width in pixels, used both to reserve layout space and as the width of the
		/// centred button.
		/// </summary>
		private int									m_Width;
		/// <summary>
		/// Offset in multiples of the cell height, applied away from the edge the button sits on.
		/// </summary>
		private int									m_Indent;
		private string								m_Text;
		private Color								m_TextColor;
		private Color								m_BackColor;
		private bool								m_Enabled;
        /// <summary>
        /// When set, the back colour is painted behind text buttons that are enabled and have no
        /// image.
        /// </summary>
        private bool								m_ForceBackColor;
        private GridHorizontalAlignment				m_TextHorizontalAlignment;
        private GridVerticalAlignment				m_TextVerticalAlignment;
		private bool								m_FlatStyle;
        private Image								m_ButtonImage;
        #endregion

        #region [Constructors]
		/// <summary>
		/// By default the button sits on the left, is enabled, 20 pixels wide, with centred black
		/// text and no image.
		/// </summary>
		public NodeButtonStaticInfo()
		{
			m_IsLeft = true;
			m_Width = _BUTTON_DEFAULT_SIZE;
            m_Indent = 0;
			m_Text = null;
			m_TextColor = Color.Black;
			m_Enabled = true;
			m_BackColor = Control.DefaultBackColor;
			m_ForceBackColor = false;
			m_TextHorizontalAlignment = GridHorizontalAlignment.Center;
			m_TextVerticalAlignment = GridVerticalAlignment.Middle;
			m_FlatStyle = false;
		}
        #endregion

        #region [Public methods]
		/// <summary>
		/// A new instance on each call, so a caller that changes the result cannot alter the
		/// defaults seen by other cells.
		/// </summary>
		public static NodeButtonStaticInfo _Default()
		{
			return new NodeButtonStaticInfo();
		}
        #endregion

        #region [Public properties]
		public bool IsLeft
		{
			get { return m_IsLeft; }
			set { m_IsLeft = value; }
		}
		public int Width
		{
			get { return m_Width; }
			set { m_Width = value; }
		}
		public int Indent
		{
            get { return m_Indent; }
			set { m_Indent = value; }
		}
		public string Text
		{
			get { return m_Text; }
			set { m_Text = value; }
		}
		public Color TextColor
		{
			get { return m_TextColor; }
			set { m_TextColor = value; }
		}
		public bool Enabled
		{
            get {return m_Enabled;}
            set {m_Enabled=value;}
		}
		public Color BackColor
		{
			get { return m_BackColor; }
			set { m_BackColor = value; }
		}
		public bool ForceBackColor
		{
			get { return m_ForceBackColor; }
			set { m_ForceBackColor = value; }
		}
		public GridVerticalAlignment VerticalAlignment
		{
			get { return m_TextVerticalAlignment; }
			set { m_TextVerticalAlignment = value; }
		}
		public GridHorizontalAlignment HorizontalAlignment
		{
			get	{ return m_TextHorizontalAlignment; }
			set { m_TextHorizontalAlignment = value; }
		}
		public bool FlatStyle
		{
            get {return m_FlatStyle;}
			set { m_FlatStyle = value; }
		}

        public Image ButtonImage
        {
            get { return m_ButtonImage; }
            set { m_ButtonImage = value; }
        }
        #endregion

        /// <summary>
        /// Matches the fixed 20-pixel button height used in OnLayout, so default buttons are
        /// square.
        /// </summary>
        public const int _BUTTON_DEFAULT_SIZE = 20;
	}
}
