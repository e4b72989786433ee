using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RennoVex.Controls
{
	/// <summary>
	/// A control containing a label and panel to show the currently selected colour with an option to change it.
	/// </summary>
	public class ColourPickerControl : System.Windows.Forms.UserControl
	{

		#region Event definitions

		public event EventHandler ColourChanged;

		#endregion

		private System.Windows.Forms.Label label;
		private System.Windows.Forms.Panel panel;


		private System.ComponentModel.Container components = null;

		public ColourPickerControl ( )
		{
			InitializeComponent ( );
			// Only the panel opens the picker. Clicks on the label do nothing.
			panel.Click += new EventHandler ( HandleClickEvents );
		}

		#region Public properties

		/// <summary>
		/// Gets the label of the control.
		/// </summary>
		[System.ComponentModel.EditorBrowsable]
		public string Label
		{
			get { return label.Text; }
			set { label.Text = value; }
		}

		/// <summary>
		/// Gets the current colour of the panel.
		/// </summary>
		[System.ComponentModel.EditorBrowsable]
		public Color Colour
		{
			get { return panel.BackColor; }
			// Setting the colour here never raises ColourChanged. Only a change made through the
			// dialog does.
			set { panel.BackColor = value; }
		}

		#endregion

		#region Event handlers

		/// <summary>
		/// Handles the click event of each panel.
		/// </summary>
		protected void HandleClickEvents ( object sender, EventArgs e )
		{

			if ( sender == panel )
			{

				// A new dialog is created and disposed on every click.
				using ( ColorDialog colorDialog = new ColorDialog ( ) )
				{

					if ( colorDialog.ShowDialog ( ) == DialogResult.OK )
					{

						Color oldColour = panel.BackColor;

						panel.BackColor = colorDialog.Color;

						// Cancelling the dialog, or choosing the colour already shown, raises no
						// event.
						if ( panel.BackColor != oldColour )
							OnColourChanged ( new EventArgs ( ) );

					}

				}

			}

		}

		#endregion

		#region Event dispatchers

		/// <summary>
		/// Dispatches the ColourChanged event.
		/// </summary>
		protected virtual void OnColourChanged ( EventArgs e )
		{
			// The event is null while nothing is subscribed.
			if ( ColourChanged != null )
				ColourChanged ( this, e );
		}


		#endregion

		#region Component Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose ( bool disposing )
		{
			if ( disposing )
				if ( components != null )
					components.Dispose ( );
			base.Dispose ( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent ( )
		{
			this.label = new System.Windows.Forms.Label ( );
			this.panel = new System.Windows.Forms.Panel ( );
			this.SuspendLayout ( );
			// 
			// label
			// 
			this.label.Anchor = ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom )
						| System.Windows.Forms.AnchorStyles.Left );
			this.label.Location = new System.Drawing.Point ( 0, 0 );
			this.label.Name = "label";
			this.label.Size = new System.Drawing.Size ( 40, 24 );
			this.label.TabIndex = 0;
			this.label.Text = "Colour";
			this.label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// panel
			// 
			this.panel.Anchor = ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom )
						| System.Windows.Forms.AnchorStyles.Left )
						| System.Windows.Forms.AnchorStyles.Right );
			this.panel.BackColor = System.Drawing.SystemColors.ActiveCaption;
			this.panel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			// The panel starts at x 37 and the label is 40 wide, so they overlap by 3 pixels. The
			// panel is added first, so it is drawn on top. It is anchored right, so it takes any
			// extra width while the label stays fixed.
			this.panel.Location = new System.Drawing.Point ( 37, 0 );
			this.panel.Name = "panel";
			this.panel.Size = new System.Drawing.Size ( 31, 24 );
			this.panel.TabIndex = 1;
			// 
			// ColourPickerControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF ( 6F, 13F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add ( this.panel );
			this.Controls.Add ( this.label );
			this.Name = "ColourPickerControl";
			this.Size = new System.Drawing.Size ( 68, 24 );
			this.ResumeLayout ( false );

		}
		#endregion

	}
}
