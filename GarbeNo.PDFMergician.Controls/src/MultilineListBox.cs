/*
 * Shows string items word-wrapped to the control width, each row as tall as its text needs, with
 * alternating white and light gray rows and swapped colours for the selection. Row heights are
 * measured when items are added, so each resize removes and re-adds all items to have them
 * measured again at the new width.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GarbeNo.PDFMergician.Controls
{
	/// <summary>
	/// A list box that shows each text item over as many lines as it needs.
	/// </summary>
	public class MultilineListBox : ListBox
	{
		/// <summary>
		/// Initializes a new instance of the MultilineListBox class.
		/// </summary>
		public MultilineListBox()
		{

			// First make the control draw manually
			InitializeComponent();
		}

        private void InitializeComponent()
        {
			DrawMode = DrawMode.OwnerDrawVariable;
			Resize += new EventHandler(resize);
            MeasureItem += new MeasureItemEventHandler(measureItem);
            DrawItem += new DrawItemEventHandler(drawItem);
        }

        private void measureItem(object sender, MeasureItemEventArgs e)
        {
            // Non-string items, and indexes past the end of the list, keep height 0.
            e.ItemHeight = 0;
            if(Items.Count > 0 && e.Index < Items.Count)
            {
                string text = Items[e.Index]  as string;
            
                if(text != null && Font != null)
                {
                    // Passing Width as the maximum width makes the text wrap, so the height covers
                    // every wrapped line; a text that wraps to three lines gets three lines'
                    // height.
                    SizeF textSize = e.Graphics.MeasureString(text, Font, Width);
                    e.ItemHeight = (int)textSize.Height;
                    e.ItemWidth = Width;
                }
             }
        }

        private void drawItem(object sender, DrawItemEventArgs e)
        {
            if(Items.Count > 0)
            {
                String text = Items[e.Index]  as String;

                if(text != null && Font != null)
                {
                    Color background, foreground;

                    if((e.State & DrawItemState.Selected)
                       == DrawItemState.Selected)
                    {
                        // Selected rows swap the control's fore and back colours.
                        background = ForeColor;
                        foreground = BackColor;
                    }
                    else
                    {
                        // Row parity picks the colour: index 0 white, 1 light gray, 2 white again.
                        background   = (e.Index % 2 == 0) ?
                                       Color.White : Color.LightGray;
                        foreground = ForeColor;
                    }
                    using(SolidBrush backBrush = new SolidBrush(background), foreBrush = new SolidBrush(foreground))
                    {
                        e.Graphics.FillRectangle(backBrush, e.Bounds);
                        e.Graphics.DrawString(text, Font, foreBrush, e.Bounds);
                    }
                    if((e.State & DrawItemState.Focus) == DrawItemState.Focus)
                    {
                        e.DrawFocusRectangle();
                    }
               }
            }
        }

        private void resize(object sender, EventArgs e)
        {
            if(Items.Count > 0)
            {
                BeginUpdate();
                // Items and the selected index are saved before clearing because Clear drops the
                // selection; re-adding calls measureItem for every item at the new Width.
                Object[] items =
                    new Object[Items.Count];
                Items.CopyTo(items, 0);
                int selectedIndex = SelectedIndex;
                Items.Clear();
                Items.AddRange(items);
                SelectedIndex = selectedIndex;
                EndUpdate();
            }
        }
	}
}
