/*
 * Edits one Axis in place through WinForms controls for the scale (autoscale flag, minimum,
 * maximum, number format, font, colour) and the title (text, font, colour). Setting the Axis
 * property keeps a cloned backup, loads fonts and colours into the pickers, labels the frame by
 * axis type and binds the text boxes and check box to the axis. Each handler writes its change
 * straight into the axis and then raises Updated, which OnUpdated suppresses while no axis is set.
 * The discard button copies the backup back into the same axis object and reloads the controls.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RennoVex.Controls
{
	public class AxisEditorControl : UserControl
	{
		/// <summary>
		/// The axis being edited; handlers change this object directly rather than a copy.
		/// </summary>
		protected Axis axis;
		/// <summary>
		/// Snapshot taken each time Axis is set, read only by the discard button to roll edits
		/// back.
		/// </summary>
		protected Axis axisBackup;
		private IContainer components;
		private Button discardChangesButton;
		private ColourPickerControl scaleColourPickerControl;
		private ColourPickerControl titleColourPickerControl;
		private TextBox titleTextBox;
		private FontButton titleFontButton;
		private GroupBox titleGroupBox;
		private Label label4;
		private TextBox numberFormatTextBox;
		private Label label3;
		private FontButton scaleFontButton;
		private TextBox maximumTextBox;
		private TextBox minimumTextBox;
		private Label label1;
		private CheckBox autoscaleCheckBox;
		private Label label2;
		private GroupBox scaleGroupBox;
		private GroupBox frameGroupBox;

		public event EventHandler Updated;

		public AxisEditorControl()
		{
			// Handlers are attached after InitializeComponent creates the controls; they can fire
			// before any axis is set, so the font handlers and OnUpdated return early on a null
			// axis.
			InitializeComponent();

			scaleFontButton.Accepted += new EventHandler(HandleFontAcceptedEvents);
			// A font reaches the axis either when the button reports it accepted or when it is
			// applied from the button's dialogue.
			scaleFontButton.FontDialogue.Apply += new EventHandler(HandleFontAppliedEvents);
			titleFontButton.Accepted += new EventHandler(HandleFontAcceptedEvents);
			titleFontButton.FontDialogue.Apply += new EventHandler(HandleFontAppliedEvents);
			
			// Text boxes commit when validation passes as focus leaves, and on Enter through
			// HandleKeyPressEvents.
			minimumTextBox.Validated += new EventHandler(HandleValidatedEvents);
			minimumTextBox.KeyPress += new KeyPressEventHandler(HandleKeyPressEvents);
			maximumTextBox.Validated += new EventHandler(HandleValidatedEvents);
			maximumTextBox.KeyPress += new KeyPressEventHandler(HandleKeyPressEvents);
			numberFormatTextBox.Validated += new EventHandler(HandleValidatedEvents);
			numberFormatTextBox.KeyPress += new KeyPressEventHandler(HandleKeyPressEvents);
			titleTextBox.Validated += new EventHandler(HandleValidatedEvents);
			titleTextBox.KeyPress += new KeyPressEventHandler(HandleKeyPressEvents);

			autoscaleCheckBox.CheckedChanged += new EventHandler(HandleCheckedChangedEvents);

			scaleColourPickerControl.ColourChanged += new EventHandler(HandleColourChangedEvents);
			titleColourPickerControl.ColourChanged += new EventHandler(HandleColourChangedEvents);
		}

		public Axis Axis
		{
			get { return axis; }
			set
			{
				// A null value is stored but leaves the controls showing the previous axis, with
				// no backup or bindings made.
				axis = value;

				if (axis != null)
				{
					axisBackup = axis.Clone() as Axis;
					
					scaleFontButton.AttachFont(axis.ScaleFont);
					titleFontButton.AttachFont(axis.Title.Font);

					// Colours are read from the brushes as SolidBrush, matching the handlers
					// below, which only ever assign SolidBrush instances.
					scaleColourPickerControl.Colour = (axis.ScaleBrush as SolidBrush).Color;
					titleColourPickerControl.Colour = (axis.Title.Brush as SolidBrush).Color;

					switch (axis.Type)
					{
						case AxisType.Y:
							frameGroupBox.Text = "Axis y";
							break;
						// Any type other than Y, including X, gets the x label.
						case AxisType.X:
						default:
							frameGroupBox.Text = "Axis x";
							break;
					}

					// Minimum and maximum are editable only while autoscaling is off;
					// HandleCheckedChangedEvents keeps the same rule when the box is toggled.
					if (axis.Autoscaled)
					{
						minimumTextBox.Enabled = false;
						maximumTextBox.Enabled = false;
					}
					else
					{
						minimumTextBox.Enabled = true;
						maximumTextBox.Enabled = true;
					}

					SetDataBindings();
				}
			}
		}

		protected void HandleButtonClickEvents(object sender, EventArgs e)
		{
			if (sender == discardChangesButton)
			{
				// Copies the backup into the existing axis rather than replacing it, so holders of
				// this axis see the rollback; reassigning Axis then reloads fonts, colours and
				// bindings and takes a fresh backup.
				axis.Clone(axisBackup);
				Axis = axis;
				OnUpdated(new EventArgs());
			}
		}

		protected void HandleColourChangedEvents(object sender, EventArgs e)
		{
			if (sender == scaleColourPickerControl)
			{
				// A new brush is made on each change; Updated is raised even when the sender
				// matches neither picker.
				axis.ScaleBrush = new SolidBrush(scaleColourPickerControl.Colour);
			}

			else if (sender == titleColourPickerControl)
			{
				axis.Title.Brush = new SolidBrush(titleColourPickerControl.Colour);
			}

			OnUpdated(new EventArgs());
		}

		protected void HandleCheckedChangedEvents(object sender, EventArgs e)
		{
			if (sender is Control)
			{
				(sender as Control).WriteBindings();
			}

			if (sender == autoscaleCheckBox)
			{
				if ((sender as CheckBox).Checked == true)
				{
					minimumTextBox.Enabled = false;
					maximumTextBox.Enabled = false;
				}
				else
				{
					minimumTextBox.Enabled = true;
					maximumTextBox.Enabled = true;
				}
			}

			OnUpdated(new EventArgs());
		}

		protected void HandleFontAcceptedEvents(object sender, EventArgs e)
		{
			if (axis == null)
			{
				return;
			}

			if (sender == scaleFontButton)
			{
				axis.ScaleFont = scaleFontButton.ActualFont;
				OnUpdated(new EventArgs());
				return;
			}

			if (sender == titleFontButton)
			{
				axis.Title.Font = titleFontButton.ActualFont;
				OnUpdated(new EventArgs());
				return;
			}
		}

		protected void HandleFontAppliedEvents(object sender, EventArgs e)
		{
			if (axis == null)
			{
				return;
			}

			if (sender == scaleFontButton.FontDialogue)
			{
				axis.ScaleFont = scaleFontButton.FontDialogue.Font;
				OnUpdated(new EventArgs());
				return;
			}
			
			if (sender == titleFontButton.FontDialogue)
			{
				axis.Title.Font = titleFontButton.FontDialogue.Font;
				OnUpdated(new EventArgs());
				return;
			}
		}

		protected void HandleKeyPressEvents(object sender, KeyPressEventArgs e)
		{
			// Only Enter ('\r') commits; other keys are left for normal typing.
			if (e.KeyChar == '\r')
			{
				// The number format box has no data binding, so its text reaches the axis only
				// through SetNumberFormat.
				if (sender == numberFormatTextBox)
				{
					SetNumberFormat(numberFormatTextBox.Text);
				}

				if (sender is Control)
				{
					(sender as Control).WriteBindings();
				}

				OnUpdated(new EventArgs());
				return;
			}
		}

		protected void HandleValidatedEvents(object sender, EventArgs e)
		{
			if (sender == numberFormatTextBox)
			{
				SetNumberFormat(numberFormatTextBox.Text);
			}

			// Raised on every validation, whether or not the text changed.
			OnUpdated(new EventArgs());
		}

		protected virtual void OnUpdated(EventArgs e)
		{
			// Listeners hear nothing while no axis is loaded, as when a host sets Axis to null
			// during its own initialisation.
			if (axis == null)
			{
				return;
			}

			if (Updated != null)
			{
				Updated(this, e);
			}
		}

		protected void SetDataBindings()
		{
			autoscaleCheckBox.SetDataBinding("Checked", axis, "Autoscaled");
			
			// Minimum and maximum are bound with the axis's number format, and the title box to
			// the Title object rather than the axis.
			minimumTextBox.SetDataBinding("Text", axis, "Minimum", axis.NumberFormat);
			maximumTextBox.SetDataBinding("Text", axis, "Maximum", axis.NumberFormat);
			titleTextBox.SetDataBinding("Text", axis.Title, "Text");
			
			numberFormatTextBox.Text = axis.NumberFormat;
		}

		protected void SetNumberFormat(string format)
		{
			if (axis == null)
			{
				return;
			}

			// An invalid format puts the axis's current format back in the box and leaves the axis
			// and bindings unchanged.
			if (format.IsValidNumericFormatString() == false)
			{
				numberFormatTextBox.Text = axis.NumberFormat;
				return;
			}

			axis.NumberFormat = format;

			// Each binding on both range boxes takes the new format string, e.g. "F2" formats a
			// minimum of 3.14159 as "3.14".
			if (minimumTextBox.DataBindings.Count > 0)
			{
				foreach (Binding binding in minimumTextBox.DataBindings)
				{
					binding.FormatString = format;
				}
			}

			if (maximumTextBox.DataBindings.Count > 0)
			{
				foreach (Binding binding in maximumTextBox.DataBindings)
				{
					binding.FormatString = format;
				}
			}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.frameGroupBox = new System.Windows.Forms.GroupBox();
			this.discardChangesButton = new System.Windows.Forms.Button();
			this.titleGroupBox = new System.Windows.Forms.GroupBox();
			this.titleColourPickerControl = new RennoVex.Controls.ColourPickerControl();
			this.titleFontButton = new RennoVex.Controls.FontButton();
			this.label4 = new System.Windows.Forms.Label();
			this.titleTextBox = new System.Windows.Forms.TextBox();
			this.scaleGroupBox = new System.Windows.Forms.GroupBox();
			this.scaleColourPickerControl = new RennoVex.Controls.ColourPickerControl();
			this.scaleFontButton = new RennoVex.Controls.FontButton();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.autoscaleCheckBox = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.minimumTextBox = new System.Windows.Forms.TextBox();
			this.numberFormatTextBox = new System.Windows.Forms.TextBox();
			this.maximumTextBox = new System.Windows.Forms.TextBox();
			this.frameGroupBox.SuspendLayout();
			this.titleGroupBox.SuspendLayout();
			this.scaleGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// frameGroupBox
			// 
			this.frameGroupBox.Controls.Add(this.discardChangesButton);
			this.frameGroupBox.Controls.Add(this.titleGroupBox);
			this.frameGroupBox.Controls.Add(this.scaleGroupBox);
			this.frameGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.frameGroupBox.Location = new System.Drawing.Point(0, 0);
			this.frameGroupBox.Name = "frameGroupBox";
			this.frameGroupBox.Size = new System.Drawing.Size(184, 340);
			this.frameGroupBox.TabIndex = 0;
			this.frameGroupBox.TabStop = false;
			this.frameGroupBox.Text = "Axis";
			// 
			// discardChangesButton
			// 
			this.discardChangesButton.Location = new System.Drawing.Point(12, 300);
			this.discardChangesButton.Name = "discardChangesButton";
			this.discardChangesButton.Size = new System.Drawing.Size(160, 23);
			this.discardChangesButton.TabIndex = 1;
			this.discardChangesButton.Text = "Discard changes";
			this.discardChangesButton.UseVisualStyleBackColor = true;
			this.discardChangesButton.Click += new System.EventHandler(this.HandleButtonClickEvents);
			// 
			// titleGroupBox
			// 
			this.titleGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.titleGroupBox.Controls.Add(this.titleColourPickerControl);
			this.titleGroupBox.Controls.Add(this.titleFontButton);
			this.titleGroupBox.Controls.Add(this.label4);
			this.titleGroupBox.Controls.Add(this.titleTextBox);
			this.titleGroupBox.Location = new System.Drawing.Point(6, 189);
			this.titleGroupBox.Name = "titleGroupBox";
			this.titleGroupBox.Size = new System.Drawing.Size(172, 104);
			this.titleGroupBox.TabIndex = 0;
			this.titleGroupBox.TabStop = false;
			this.titleGroupBox.Text = "Title";
			// 
			// titleColourPickerControl
			// 
			this.titleColourPickerControl.Colour = System.Drawing.SystemColors.ActiveCaption;
			this.titleColourPickerControl.Label = "Colour";
			this.titleColourPickerControl.Location = new System.Drawing.Point(98, 15);
			this.titleColourPickerControl.Name = "titleColourPickerControl";
			this.titleColourPickerControl.Size = new System.Drawing.Size(68, 24);
			this.titleColourPickerControl.TabIndex = 9;
			// 
			// titleFontButton
			// 
			this.titleFontButton.AutoEllipsis = true;
			this.titleFontButton.Location = new System.Drawing.Point(6, 68);
			this.titleFontButton.Name = "titleFontButton";
			this.titleFontButton.Size = new System.Drawing.Size(160, 23);
			this.titleFontButton.TabIndex = 8;
			this.titleFontButton.Text = "Select font";
			this.titleFontButton.UseVisualStyleBackColor = true;
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(6, 16);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(36, 23);
			this.label4.TabIndex = 6;
			this.label4.Text = "Text";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// titleTextBox
			// 
			this.titleTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.titleTextBox.Location = new System.Drawing.Point(6, 42);
			this.titleTextBox.Name = "titleTextBox";
			this.titleTextBox.Size = new System.Drawing.Size(160, 20);
			this.titleTextBox.TabIndex = 5;
			// 
			// scaleGroupBox
			// 
			this.scaleGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.scaleGroupBox.Controls.Add(this.scaleColourPickerControl);
			this.scaleGroupBox.Controls.Add(this.scaleFontButton);
			this.scaleGroupBox.Controls.Add(this.label3);
			this.scaleGroupBox.Controls.Add(this.label2);
			this.scaleGroupBox.Controls.Add(this.autoscaleCheckBox);
			this.scaleGroupBox.Controls.Add(this.label1);
			this.scaleGroupBox.Controls.Add(this.minimumTextBox);
			this.scaleGroupBox.Controls.Add(this.numberFormatTextBox);
			this.scaleGroupBox.Controls.Add(this.maximumTextBox);
			this.scaleGroupBox.Location = new System.Drawing.Point(6, 19);
			this.scaleGroupBox.Name = "scaleGroupBox";
			this.scaleGroupBox.Size = new System.Drawing.Size(172, 164);
			this.scaleGroupBox.TabIndex = 0;
			this.scaleGroupBox.TabStop = false;
			this.scaleGroupBox.Text = "Scale";
			// 
			// scaleColourPickerControl
			// 
			this.scaleColourPickerControl.Colour = System.Drawing.SystemColors.ActiveCaption;
			this.scaleColourPickerControl.Label = "Colour";
			this.scaleColourPickerControl.Location = new System.Drawing.Point(98, 17);
			this.scaleColourPickerControl.Name = "scaleColourPickerControl";
			this.scaleColourPickerControl.Size = new System.Drawing.Size(68, 24);
			this.scaleColourPickerControl.TabIndex = 9;
			// 
			// scaleFontButton
			// 
			this.scaleFontButton.AutoEllipsis = true;
			this.scaleFontButton.Location = new System.Drawing.Point(6, 130);
			this.scaleFontButton.Name = "scaleFontButton";
			this.scaleFontButton.Size = new System.Drawing.Size(160, 23);
			this.scaleFontButton.TabIndex = 8;
			this.scaleFontButton.Text = "Select font";
			this.scaleFontButton.UseVisualStyleBackColor = true;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(88, 101);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(81, 23);
			this.label3.TabIndex = 6;
			this.label3.Text = "Number format";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(112, 75);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(57, 23);
			this.label2.TabIndex = 6;
			this.label2.Text = "Maximum";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// autoscaleCheckBox
			// 
			this.autoscaleCheckBox.Location = new System.Drawing.Point(6, 19);
			this.autoscaleCheckBox.Name = "autoscaleCheckBox";
			this.autoscaleCheckBox.Size = new System.Drawing.Size(163, 24);
			this.autoscaleCheckBox.TabIndex = 3;
			this.autoscaleCheckBox.Text = "Autoscale";
			this.autoscaleCheckBox.UseVisualStyleBackColor = true;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(112, 49);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(57, 23);
			this.label1.TabIndex = 7;
			this.label1.Text = "Minimum";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// minimumTextBox
			// 
			this.minimumTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.minimumTextBox.Location = new System.Drawing.Point(6, 50);
			this.minimumTextBox.Name = "minimumTextBox";
			this.minimumTextBox.Size = new System.Drawing.Size(100, 20);
			this.minimumTextBox.TabIndex = 4;
			// 
			// numberFormatTextBox
			// 
			this.numberFormatTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.numberFormatTextBox.Location = new System.Drawing.Point(6, 102);
			this.numberFormatTextBox.Name = "numberFormatTextBox";
			this.numberFormatTextBox.Size = new System.Drawing.Size(76, 20);
			this.numberFormatTextBox.TabIndex = 5;
			// 
			// maximumTextBox
			// 
			this.maximumTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.maximumTextBox.Location = new System.Drawing.Point(6, 76);
			this.maximumTextBox.Name = "maximumTextBox";
			this.maximumTextBox.Size = new System.Drawing.Size(100, 20);
			this.maximumTextBox.TabIndex = 5;
			// 
			// AxisEditorControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.frameGroupBox);
			this.Name = "AxisEditorControl";
			this.Size = new System.Drawing.Size(184, 340);
			this.frameGroupBox.ResumeLayout(false);
			this.titleGroupBox.ResumeLayout(false);
			this.titleGroupBox.PerformLayout();
			this.scaleGroupBox.ResumeLayout(false);
			this.scaleGroupBox.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
