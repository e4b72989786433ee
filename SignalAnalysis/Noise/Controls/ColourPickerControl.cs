/*
 * Shows a label beside a panel whose BackColor is the chosen colour. Clicking the panel opens a
 * ColorDialog, and ColourChanged is raised only when the dialog is confirmed with a different
 * colour. Setting Colour in code changes the panel without raising the event.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Noise.Controls
{
	public partial class ColourPickerControl : UserControl
	{
		public event EventHandler ColourChanged;

		public ColourPickerControl()
		{
			InitializeComponent();

			this.panel.Click += new EventHandler(HandleClickEvents);
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public string Label
		{
			get { return this.label.Text; }
			set { this.label.Text = value; }
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public Color Colour
		{
			get { return this.panel.BackColor; }
			set { this.panel.BackColor = value; }
		}

		protected void HandleClickEvents(object sender, EventArgs e)
		{
			if (sender == this.panel)
			{
				using (ColorDialog dialog = new ColorDialog())
				{
					if (dialog.ShowDialog() == DialogResult.OK)
					{
						Color oldColor = this.panel.BackColor;
						this.panel.BackColor = dialog.Color;

						// Comparing against the old colour means that confirming the dialog with
						// the same colour raises no event.
						if (this.panel.BackColor != oldColor)
						{
							this.OnColourChanged(new EventArgs());
						}
					}
				}
			}
		}

		protected virtual void OnColourChanged(EventArgs e)
		{
			if (this.ColourChanged != null)
			{
				this.ColourChanged(this, e);
			}
		}
	}
}
