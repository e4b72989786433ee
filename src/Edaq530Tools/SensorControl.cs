using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace Edaq530Tools
{
	/// <summary>
	/// Provides a control used to modify the settings of a sensor.
	/// </summary>
	public class SensorControl:UserControl
	{
		/// <summary>
		/// States if the control is only for displaying data, and not for modifying data.
		/// </summary>
		protected bool readOnly;

		/// <summary>
		/// The sensor associated with this control.
		/// </summary>
		protected Noise.DataAcquisition.Sensor sensor;

		/// <summary>
		/// Occurs when the user attemps to switch between sensor types.
		/// </summary>
		public event EventHandler SensorRecreated;
		/// <summary>
		/// Occurs when the sensor data has been updated.
		/// </summary>
		public event EventHandler SensorUpdated;

		private IContainer components;
		private TextBox parametersTextBox;
		private Label parametersLabel;
		private ComboBox typeComboBox;
		private Label nameLabel;
		private Label typeLabel;
		private Label quantityLabel;
		private Label unitLabel;
		private TextBox nameTextBox;
		private TextBox quantityTextBox;
		private TextBox unitTextBox;
		private GroupBox groupBox1;

		/// <summary>
		/// Initializes a new instance of the <see cref="SensorControl"/> class.
		/// </summary>
		/// <param name="sensor">The sensor to be associated with this control.</param>
		public SensorControl(Noise.DataAcquisition.Sensor sensor)
		{
			this.InitializeComponent();
			// Setting Sensor fills the boxes and the combo box before the handlers below are
			// attached. A selection made in code does not raise SelectionChangeCommitted in either
			// order.
			this.Sensor = sensor;
			this.typeComboBox.SelectionChangeCommitted += this.HandleSelectionChangeCommittedEvents;
			this.nameTextBox.PreviewKeyDown += this.HandlePreviewKeyDownEvents;
			this.quantityTextBox.PreviewKeyDown += this.HandlePreviewKeyDownEvents;
			this.unitTextBox.PreviewKeyDown += this.HandlePreviewKeyDownEvents;
			this.nameTextBox.Leave += this.HandleLeaveEvents;
			this.quantityTextBox.Leave += this.HandleLeaveEvents;
			this.unitTextBox.Leave += this.HandleLeaveEvents;
			this.ReadOnly = false;
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="SensorControl"/> class.
		/// </summary>
		public SensorControl():this(null)
		{
		}
		/// <summary>
		/// Gets or sets if the control is readonly (only for displaying data).
		/// </summary>
		public bool ReadOnly
		{
			get { return this.readOnly; }
			set
			{
				this.readOnly = value;
				// ComboBox has no ReadOnly property, so it is disabled instead. The parameters box
				// is always read-only from the designer.
				this.typeComboBox.Enabled = !this.readOnly;
				this.nameTextBox.ReadOnly = this.readOnly;
				this.quantityTextBox.ReadOnly = this.readOnly;
				this.unitTextBox.ReadOnly = this.readOnly;
			}
		}
		/// <summary>
		/// Gets or sets the sensor associated with this control.
		/// </summary>
		public Noise.DataAcquisition.Sensor Sensor
		{
			get { return this.sensor; }
			set
			{
				this.sensor = value;
				this.UpdateSensorData();
			}
		}
		/// <summary>
		/// Updates the sensor data found in the control.
		/// </summary>
		public override void Refresh()
		{
			this.UpdateSensorData();
			base.Refresh();
		}
		/// <summary>
		/// Handles leave events found in controls that display the sensor data.
		/// </summary>
		/// <param name="sender">The sender of the event.</param>
		/// <param name="e">Auxiliary event data.</param>
		protected void HandleLeaveEvents(Object sender, EventArgs e)
		{
			if (sender is TextBox && this.UpdateTextData(sender as TextBox)) this.OnSensorUpdated(new EventArgs());
		}
		/// <summary>
		/// Handles preview key down events found in controls that display the sensor data.
		/// </summary>
		/// <param name="sender">The sender of the event.</param>
		/// <param name="e">Auxiliary event data.</param>
		protected void HandlePreviewKeyDownEvents(Object sender, PreviewKeyDownEventArgs e)
		{
			// KeyData includes modifiers, so only a bare Return commits. Shift+Return and similar
			// keys are ignored.
			if (e.KeyData != Keys.Return) return;
			if (sender is TextBox && this.UpdateTextData(sender as TextBox)) this.OnSensorUpdated(new EventArgs());
			return;
		}
		/// <summary>
		/// Handles selection change committed events found in the type combo box.
		/// </summary>
		/// <param name="sender">The sender of the event.</param>
		/// <param name="e">Auxiliary event data.</param>
		protected void HandleSelectionChangeCommittedEvents(Object sender, EventArgs e)
		{
			if (sender != this.typeComboBox) return;
			this.RecreateSensor();
			this.OnSensorRecreated(new EventArgs());
		}
		/// <summary>
		/// Updates the sensor data found in the controls within this control.
		/// </summary>
		protected void UpdateSensorData()
		{
			// With no sensor the boxes keep whatever they showed before.
			if (this.sensor == null) return;
			// Index 0 is Linear and 1 is Thermistor, as in the combo box items and RecreateSensor.
			// Any other sensor type leaves the previous selection shown.
			if (this.sensor is Noise.DataAcquisition.LinearSensor) this.typeComboBox.SelectedIndex = 0;
			else if (this.sensor is Noise.DataAcquisition.Thermistor) this.typeComboBox.SelectedIndex = 1;
			this.nameTextBox.Text = this.sensor.Name;
			this.quantityTextBox.Text = this.sensor.Quantity;
			this.unitTextBox.Text = this.sensor.Unit;
			this.parametersTextBox.Text = this.sensor.ParameterString;
		}
		/// <summary>
		/// Updates the sensor data found in the controls within this control.
		/// </summary>
		/// <param name="sender">The <see cref="TextBox"/> whose data is to be updated.</param>
		/// <returns><c>True</c> if successful, <c>false</c> if changes are already up to date or if sender cannot be updated.</returns>
		protected bool UpdateTextData(TextBox sender)
		{
			// With no sensor yet, editing any box creates a sensor of the type selected in the
			// combo box. The typed text is not applied, because the refresh in RecreateSensor
			// fills the boxes from the new sensor. Returning true makes the caller raise
			// SensorUpdated after SensorRecreated.
			if (this.sensor == null)
			{
				this.RecreateSensor();
				// RecreateSensor creates no sensor when the combo box has no selection (index -1).
				if (this.sensor == null) return false;
				this.OnSensorRecreated(new EventArgs());
				return true;
			}
			if (sender == this.nameTextBox)
			{
				// Equal text returns false, so committing with Return and then leaving the box
				// raises SensorUpdated only once.
				if (this.sensor.Name == this.nameTextBox.Text) return false;
				this.sensor.Name = this.nameTextBox.Text;
				return true;
			}
			else if (sender == this.quantityTextBox)
			{
				if (this.sensor.Quantity == this.quantityTextBox.Text) return false;
				this.sensor.Quantity = this.quantityTextBox.Text;
				return true;
			}
			else if (sender == this.unitTextBox)
			{
				if (this.sensor.Unit == this.unitTextBox.Text) return false;
				this.sensor.Unit = this.unitTextBox.Text;
				// For a Thermistor the unit is read back after it is set, so the box shows the
				// value the sensor kept rather than the typed one.
				if (this.sensor is Noise.DataAcquisition.Thermistor) this.unitTextBox.Text = this.sensor.Unit;
				// The parameter text is re-read only after a unit change. Name and quantity edits
				// leave it as shown.
				this.parametersTextBox.Text = this.sensor.ParameterString;
				return true;
			}
			return false;
		}
		/// <summary>
		/// Occurs when the control has been invalidated.
		/// </summary>
		/// <param name="e">Auxiliary event arguments.</param>
		[System.ComponentModel.EditorBrowsable]
		protected override void OnInvalidated(InvalidateEventArgs e)
		{
			// Every invalidation reloads the boxes from the sensor, so text not yet committed by
			// Return or Leave is replaced.
			this.UpdateSensorData();
			base.OnInvalidated(e);
		}
		/// <summary>
		/// Occurs when the sensor has been changed to a different sensor type.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		protected virtual void OnSensorRecreated(EventArgs e)
		{
			if (this.SensorRecreated != null) this.SensorRecreated(this, e);
			return;
		}
		/// <summary>
		/// Occurs when the sensor has been updated.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		protected virtual void OnSensorUpdated(EventArgs e)
		{
			if (this.SensorUpdated != null) this.SensorUpdated(this, e);
			return;
		}
		/// <summary>
		/// Recreates the sensor associated with this control.
		/// </summary>
		protected void RecreateSensor()
		{
			// Indices follow the combo box items, Linear then Thermistor, and must match
			// UpdateSensorData. The old sensor object is dropped, not converted. With no selection
			// the sensor is left as it is and nothing is refreshed.
			switch(this.typeComboBox.SelectedIndex)
			{
				case 0:
					this.sensor = new Noise.DataAcquisition.LinearSensor();
					break;
				case 1:
					this.sensor = new Noise.DataAcquisition.Thermistor();
					break;
				default:
					return;
			}
			this.Refresh();
		}
		/// <summary>
		/// Releases the unmanaged resources used by the control and optionally releases the managed resources.
		/// </summary>
		/// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// Initializes the Windows form components.
		/// </summary>
		private void InitializeComponent()
		{
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.parametersTextBox = new System.Windows.Forms.TextBox();
			this.typeComboBox = new System.Windows.Forms.ComboBox();
			this.unitTextBox = new System.Windows.Forms.TextBox();
			this.quantityTextBox = new System.Windows.Forms.TextBox();
			this.nameTextBox = new System.Windows.Forms.TextBox();
			this.parametersLabel = new System.Windows.Forms.Label();
			this.unitLabel = new System.Windows.Forms.Label();
			this.quantityLabel = new System.Windows.Forms.Label();
			this.typeLabel = new System.Windows.Forms.Label();
			this.nameLabel = new System.Windows.Forms.Label();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.AutoSize = true;
			this.groupBox1.Controls.Add(this.parametersTextBox);
			this.groupBox1.Controls.Add(this.typeComboBox);
			this.groupBox1.Controls.Add(this.unitTextBox);
			this.groupBox1.Controls.Add(this.quantityTextBox);
			this.groupBox1.Controls.Add(this.nameTextBox);
			this.groupBox1.Controls.Add(this.parametersLabel);
			this.groupBox1.Controls.Add(this.unitLabel);
			this.groupBox1.Controls.Add(this.quantityLabel);
			this.groupBox1.Controls.Add(this.typeLabel);
			this.groupBox1.Controls.Add(this.nameLabel);
			this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.groupBox1.Location = new System.Drawing.Point(0, 0);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(177, 227);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Sensor";
			// 
			// parametersTextBox
			// 
			this.parametersTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.parametersTextBox.BackColor = System.Drawing.SystemColors.Window;
			this.parametersTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.parametersTextBox.CausesValidation = false;
			this.parametersTextBox.Location = new System.Drawing.Point(7, 135);
			this.parametersTextBox.Multiline = true;
			this.parametersTextBox.Name = "parametersTextBox";
			this.parametersTextBox.ReadOnly = true;
			this.parametersTextBox.Size = new System.Drawing.Size(161, 83);
			this.parametersTextBox.TabIndex = 3;
			// 
			// typeComboBox
			// 
			this.typeComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.typeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.typeComboBox.FormattingEnabled = true;
			this.typeComboBox.Items.AddRange(new object[] {
						"Linear",
						"Thermistor"});
			this.typeComboBox.Location = new System.Drawing.Point(68, 16);
			this.typeComboBox.Name = "typeComboBox";
			this.typeComboBox.Size = new System.Drawing.Size(100, 21);
			this.typeComboBox.TabIndex = 2;
			// 
			// unitTextBox
			// 
			this.unitTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.unitTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.unitTextBox.Location = new System.Drawing.Point(68, 87);
			this.unitTextBox.Name = "unitTextBox";
			this.unitTextBox.Size = new System.Drawing.Size(100, 20);
			this.unitTextBox.TabIndex = 1;
			// 
			// quantityTextBox
			// 
			this.quantityTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.quantityTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.quantityTextBox.Location = new System.Drawing.Point(68, 64);
			this.quantityTextBox.Name = "quantityTextBox";
			this.quantityTextBox.Size = new System.Drawing.Size(100, 20);
			this.quantityTextBox.TabIndex = 1;
			// 
			// nameTextBox
			// 
			this.nameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.nameTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.nameTextBox.Location = new System.Drawing.Point(68, 40);
			this.nameTextBox.Name = "nameTextBox";
			this.nameTextBox.Size = new System.Drawing.Size(100, 20);
			this.nameTextBox.TabIndex = 1;
			// 
			// parametersLabel
			// 
			this.parametersLabel.Location = new System.Drawing.Point(6, 108);
			this.parametersLabel.Name = "parametersLabel";
			this.parametersLabel.Size = new System.Drawing.Size(67, 23);
			this.parametersLabel.TabIndex = 0;
			this.parametersLabel.Text = "Parameters";
			this.parametersLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// unitLabel
			// 
			this.unitLabel.Location = new System.Drawing.Point(6, 85);
			this.unitLabel.Name = "unitLabel";
			this.unitLabel.Size = new System.Drawing.Size(56, 23);
			this.unitLabel.TabIndex = 0;
			this.unitLabel.Text = "Unit";
			this.unitLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// quantityLabel
			// 
			this.quantityLabel.Location = new System.Drawing.Point(6, 62);
			this.quantityLabel.Name = "quantityLabel";
			this.quantityLabel.Size = new System.Drawing.Size(56, 23);
			this.quantityLabel.TabIndex = 0;
			this.quantityLabel.Text = "Quantity";
			this.quantityLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// typeLabel
			// 
			this.typeLabel.Location = new System.Drawing.Point(6, 15);
			this.typeLabel.Name = "typeLabel";
			this.typeLabel.Size = new System.Drawing.Size(56, 23);
			this.typeLabel.TabIndex = 0;
			this.typeLabel.Text = "Type";
			this.typeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// nameLabel
			// 
			this.nameLabel.Location = new System.Drawing.Point(6, 38);
			this.nameLabel.Name = "nameLabel";
			this.nameLabel.Size = new System.Drawing.Size(56, 23);
			this.nameLabel.TabIndex = 0;
			this.nameLabel.Text = "Name";
			this.nameLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// SensorControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.groupBox1);
			this.Name = "SensorControl";
			this.Size = new System.Drawing.Size(177, 227);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
