/*
 * Pairs a label docked at the top with a text box that fills the rest of the control. It raises
 * ValueChanged whenever the user presses Return in the text box or focus leaves it. The text is
 * not compared with any earlier value, so a listener can receive the event even though nothing was
 * edited, and must read TextBox.Text itself.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace RennoVex.Controls
{
	/// <summary>
	/// A text box with a spot for a label.
	/// </summary>
	public class LabelledTextBox : UserControl
	{

		#region Event definitions

		[EditorBrowsable]
		public event EventHandler ValueChanged;

		#endregion

		private Label label;
		private TextBox textBox;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Default constructor.
		/// </summary>
		public LabelledTextBox ( )
		{
			InitializeComponent ( );
			// These handlers are attached after InitializeComponent, because the text box exists
			// only once that method has run.
			textBox.Leave += new EventHandler ( HandleLeaveEvents );
			textBox.PreviewKeyDown += new PreviewKeyDownEventHandler ( HandlePreviewKeyDownEvents );
		}

		#region Public properties

		/// <summary>
		/// Gets the label.
		/// </summary>
		[EditorBrowsable]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Label Label
		{
			// The inner controls are exposed directly, and their Content serialization lets the
			// designer save edits to their properties.
			get { return label; }
		}

		/// <summary>
		/// Gets the text box.
		/// </summary>
		[EditorBrowsable]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public TextBox TextBox
		{
			get { return textBox; }
		}

		#endregion

		#region Event handlers

		public void HandlePreviewKeyDownEvents ( object sender, PreviewKeyDownEventArgs e )
		{

			if ( sender == textBox )
			{
				// Only a bare Return fires the event. With a modifier held, KeyData differs from
				// Keys.Return, so nothing is raised.
				if ( e.KeyData == Keys.Return )
					OnValueChanged ( new EventArgs ( ) );
			}

		}

		public void HandleLeaveEvents ( object sender, EventArgs e )
		{
			// Leaving the text box fires the event. Pressing Return and then moving focus away
			// therefore raises it twice.
			if ( sender == textBox )
				OnValueChanged ( new EventArgs ( ) );
		}

		#endregion

		#region Event dispatchers

		/// <summary>
		/// Dispatches the ValueChanged event.
		/// </summary>
		protected virtual void OnValueChanged ( EventArgs e )
		{
			// Does nothing when no listener is subscribed.
			if ( ValueChanged != null )
				ValueChanged ( this, e );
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
			this.textBox = new System.Windows.Forms.TextBox ( );
			this.SuspendLayout ( );
			// 
			// label
			// 
			this.label.Dock = System.Windows.Forms.DockStyle.Top;
			this.label.Location = new System.Drawing.Point ( 0, 0 );
			this.label.Name = "label";
			this.label.Size = new System.Drawing.Size ( 150, 20 );
			this.label.TabIndex = 0;
			this.label.Text = "Label";
			this.label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// textBox
			// 
			this.textBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.textBox.Location = new System.Drawing.Point ( 0, 20 );
			this.textBox.Name = "textBox";
			this.textBox.Size = new System.Drawing.Size ( 150, 20 );
			this.textBox.TabIndex = 1;
			// 
			// NumericControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF ( 6F, 13F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add ( this.textBox );
			this.Controls.Add ( this.label );
			this.Name = "NumericControl";
			this.Size = new System.Drawing.Size ( 150, 40 );
			this.ResumeLayout ( false );
			this.PerformLayout ( );
		}
		#endregion
	}
}
