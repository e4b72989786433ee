using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace RennoVex.Controls
{
	/// <summary>
	/// A control containing controls describing the parameters and status of a level-crossing detector.
	/// </summary>
	public class LevelCrossingControl : UserControl
	{

		#region Event definitions

		/// <summary>
		/// Raised after the user changes a value or the active state, and when disabling the
		/// control deactivates the detector.
		/// </summary>
		public event EventHandler Updated;

		#endregion

		#region Protected fields

		/// <summary>
		/// If true, the level-crossing detector is active.
		/// </summary>
		protected bool isActive = false;

		/// <summary>
		/// The level of the level-crossing detector.
		/// </summary>
		protected double level;
		
		/// <summary>
		/// The hysteresis of the level-crossing detector.
		/// </summary>
		protected double hysteresis;

		/// <summary>
		/// The object length.
		/// </summary>
		protected double length;
	
		#endregion

		private GroupBox groupBox;
		private System.Windows.Forms.CheckBox activeCheckBox;
		private NumericControl levelNumericControl;
		private NumericControl hysteresisNumericControl;
		private NumericControl lengthNumericControl;
		private System.ComponentModel.Container components = null;

		public LevelCrossingControl ( )
		{

			InitializeComponent ( );


			// The checkbox is wired to Click rather than CheckedChanged, so setting Checked in
			// code (in Set and OnEnabledChanged) does not run this handler or raise Updated.
			activeCheckBox.Click += new EventHandler ( HandleCheckBoxClickEvents );

			// These formats replace the "N" set by InitializeComponent, which must run first.
			levelNumericControl.Format = "f2";
			levelNumericControl.ValueChanged += new EventHandler ( HandleValueChangedEvents );

			hysteresisNumericControl.Format = "f2";
			hysteresisNumericControl.ValueChanged += new EventHandler ( HandleValueChangedEvents );

			lengthNumericControl.Format = "f3";
			lengthNumericControl.ValueChanged += new EventHandler ( HandleValueChangedEvents );

			// Starts inactive with level 1, hysteresis 0 and an object length of 0.1 m, after the
			// handlers are attached.
			Set ( false, 1, 0, 0.1 );

		}

		#region Public properties

		/// <summary>
		/// Gets the activity state of the level-crossing detector.
		/// </summary>
		public bool IsActive
		{
			get { return isActive; }
		}

		/// <summary>
		/// Gets the level-crossing detector level.
		/// </summary>
		public double Level
		{
			get { return level; }
		}

		/// <summary>
		/// Gets the level-crossing detector hysteresis.
		/// </summary>
		public double Hysteresis
		{
			get { return hysteresis; }
		}

		/// <summary>
		/// Gets the object length.
		/// </summary>
		public double Length
		{
			get { return length; }
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Creates an equivalent level-crossing detector object.
		/// </summary>
		/// <returns>A level-crossing detector object with this control's settings.</returns>
		public RennoVex.SignalAnalysis.LevelCrossingDetector CreateLevelCrossingDetector ( )
		{
			// The object length is not part of the detector and is available only through Length.
			return new RennoVex.SignalAnalysis.LevelCrossingDetector ( level ) { Hysteresis = hysteresis, IsActive = isActive };
		}

		/// <summary>
		/// Sets the controlling variables to the given parameters.
		/// </summary>
		/// <param name="isActive">If true, the level crossing detector is active.</param>
		/// <param name="level">The level-crossing detector level.</param>
		/// <param name="hysteresis">The level-crossing detector hysteresis.</param>
		/// <param name="length">The length of the object.</param>
		public void Set ( bool isActive, double level, double hysteresis, double length )
		{

			// The fields are set before the child controls so that they already hold the new
			// values if the controls report changes back through HandleValueChangedEvents.
			this.isActive = isActive;
			this.level = level;
			this.hysteresis = hysteresis;
			this.length = length;

			activeCheckBox.Checked = isActive;
			// The numeric inputs are enabled only while the detector is active.
			SetActiveState ( );

			levelNumericControl.SetValue ( level );
			hysteresisNumericControl.SetValue ( hysteresis );
			lengthNumericControl.SetValue ( length );

		}

		/// <summary>
		/// Sets the controlling variables from the given level-crossing detector and object length.
		/// </summary>
		public void Set ( RennoVex.SignalAnalysis.LevelCrossingDetector detector, double objectLength )
		{
			Set ( detector.IsActive, detector.Level, detector.Hysteresis, objectLength );
		}

		/// <summary>
		/// Sets the level-crossing parameters with the values from the control.
		/// </summary>
		/// <param name="detector">The level-crossing detector to set.</param>
		public void SetLevelCrossingDetector ( RennoVex.SignalAnalysis.LevelCrossingDetector detector )
		{
			detector.IsActive = isActive;
			detector.Level = level;
			detector.Hysteresis = hysteresis;
		}

		#endregion

		#region Protected methods

		protected void HandleCheckBoxClickEvents ( object sender, EventArgs e )
		{

			if ( sender == activeCheckBox )
			{
				// Click fires after the checkbox has toggled, so Checked already holds the new
				// state.
				isActive = activeCheckBox.Checked;
				SetActiveState ( );
				OnUpdated ( new EventArgs ( ) );
			}

		}

		/// <summary>
		/// Handles the value changed events from the various numeric controls.
		/// </summary>
		protected void HandleValueChangedEvents ( object sender, EventArgs e )
		{

			// Only the three numeric controls are handled; any other sender returns without
			// raising Updated.
			if ( sender == levelNumericControl )
				level = levelNumericControl.Value;
			else if ( sender == hysteresisNumericControl )
				hysteresis = hysteresisNumericControl.Value;
			else if ( sender == lengthNumericControl )
				length = lengthNumericControl.Value;
			else
				return;

				OnUpdated ( new EventArgs ( ) );

		}

		/// <summary>
		/// Implements Control.OnEnabledChanged.
		/// </summary>
		/// <remarks>
		/// When the enabled setting is false, the detector is deactivated.
		/// </remarks>
		[EditorBrowsable]
		protected override void OnEnabledChanged ( EventArgs e )
		{

			// The base call raises EnabledChanged to its subscribers while isActive still holds
			// its old value.
			base.OnEnabledChanged ( e );

			// Disabling turns the detector off and reports it. Enabling again leaves it off until
			// the user checks the box.
			if ( !Enabled && isActive )
			{
				isActive = false;
				SetActiveState ( );
				OnUpdated ( new EventArgs ( ) );
			}

			// Keeps the checkbox in step with isActive; setting Checked does not raise Click, so
			// no second Updated follows.
			activeCheckBox.Checked = isActive;

		}

		/// <summary>
		/// Dispatches the Updated event.
		/// </summary>
		protected virtual void OnUpdated ( EventArgs e )
		{
			// Updated is null when there are no subscribers.
			if ( Updated != null )
				Updated ( this, e );
		}

		/// <summary>
		/// Sets the enabled state for the various controls.
		/// </summary>
		protected void SetActiveState ( )
		{

			// The checkbox itself stays enabled so the user can reactivate the detector.
			levelNumericControl.Enabled = isActive;
			hysteresisNumericControl.Enabled = isActive;
			lengthNumericControl.Enabled = isActive;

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
			// The Format values set below are overwritten in the constructor.
			this.groupBox = new System.Windows.Forms.GroupBox ( );
			this.lengthNumericControl = new RennoVex.Controls.NumericControl ( );
			this.hysteresisNumericControl = new RennoVex.Controls.NumericControl ( );
			this.levelNumericControl = new RennoVex.Controls.NumericControl ( );
			this.activeCheckBox = new System.Windows.Forms.CheckBox ( );
			this.groupBox.SuspendLayout ( );
			this.SuspendLayout ( );
			// 
			// groupBox
			// 
			this.groupBox.Controls.Add ( this.lengthNumericControl );
			this.groupBox.Controls.Add ( this.hysteresisNumericControl );
			this.groupBox.Controls.Add ( this.levelNumericControl );
			this.groupBox.Controls.Add ( this.activeCheckBox );
			this.groupBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.groupBox.Location = new System.Drawing.Point ( 0, 0 );
			this.groupBox.Name = "groupBox";
			this.groupBox.Size = new System.Drawing.Size ( 179, 195 );
			this.groupBox.TabIndex = 0;
			this.groupBox.TabStop = false;
			this.groupBox.Text = "Level-crossing detector";
			// 
			// lengthNumericControl
			// 
			this.lengthNumericControl.Format = "N";
			// 
			// lengthNumericControl.Label
			// 
			this.lengthNumericControl.Label.Dock = System.Windows.Forms.DockStyle.Top;
			this.lengthNumericControl.Label.Location = new System.Drawing.Point ( 0, 0 );
			this.lengthNumericControl.Label.Name = "label";
			this.lengthNumericControl.Label.Size = new System.Drawing.Size ( 129, 20 );
			this.lengthNumericControl.Label.TabIndex = 0;
			this.lengthNumericControl.Label.Text = "Object length [m]";
			this.lengthNumericControl.Label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lengthNumericControl.Location = new System.Drawing.Point ( 15, 132 );
			// The bounds span the full double range, so all three inputs accept negative values.
			this.lengthNumericControl.MaxValue = double.MaxValue;
			this.lengthNumericControl.MinValue = double.MinValue;
			this.lengthNumericControl.Name = "lengthNumericControl";
			this.lengthNumericControl.Size = new System.Drawing.Size ( 129, 40 );
			this.lengthNumericControl.TabIndex = 1;
			// 
			// lengthNumericControl.TextBox
			// 
			this.lengthNumericControl.TextBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lengthNumericControl.TextBox.Location = new System.Drawing.Point ( 0, 20 );
			this.lengthNumericControl.TextBox.Name = "textBox";
			this.lengthNumericControl.TextBox.Size = new System.Drawing.Size ( 129, 20 );
			this.lengthNumericControl.TextBox.TabIndex = 1;
			// 
			// hysteresisNumericControl
			// 
			this.hysteresisNumericControl.Format = "N";
			// 
			// hysteresisNumericControl.Label
			// 
			this.hysteresisNumericControl.Label.Dock = System.Windows.Forms.DockStyle.Top;
			this.hysteresisNumericControl.Label.Location = new System.Drawing.Point ( 0, 0 );
			this.hysteresisNumericControl.Label.Name = "label";
			this.hysteresisNumericControl.Label.Size = new System.Drawing.Size ( 129, 20 );
			this.hysteresisNumericControl.Label.TabIndex = 0;
			this.hysteresisNumericControl.Label.Text = "Hysteresis";
			this.hysteresisNumericControl.Label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.hysteresisNumericControl.Location = new System.Drawing.Point ( 15, 86 );
			this.hysteresisNumericControl.MaxValue = double.MaxValue;
			this.hysteresisNumericControl.MinValue = double.MinValue;
			this.hysteresisNumericControl.Name = "hysteresisNumericControl";
			this.hysteresisNumericControl.Size = new System.Drawing.Size ( 129, 40 );
			this.hysteresisNumericControl.TabIndex = 1;
			// 
			// hysteresisNumericControl.TextBox
			// 
			this.hysteresisNumericControl.TextBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.hysteresisNumericControl.TextBox.Location = new System.Drawing.Point ( 0, 20 );
			this.hysteresisNumericControl.TextBox.Name = "textBox";
			this.hysteresisNumericControl.TextBox.Size = new System.Drawing.Size ( 129, 20 );
			this.hysteresisNumericControl.TextBox.TabIndex = 1;
			// 
			// levelNumericControl
			// 
			this.levelNumericControl.Format = "N";
			// 
			// levelNumericControl.Label
			// 
			this.levelNumericControl.Label.Dock = System.Windows.Forms.DockStyle.Top;
			this.levelNumericControl.Label.Location = new System.Drawing.Point ( 0, 0 );
			this.levelNumericControl.Label.Name = "label";
			this.levelNumericControl.Label.Size = new System.Drawing.Size ( 129, 20 );
			this.levelNumericControl.Label.TabIndex = 0;
			this.levelNumericControl.Label.Text = "Level";
			this.levelNumericControl.Label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.levelNumericControl.Location = new System.Drawing.Point ( 15, 40 );
			this.levelNumericControl.MaxValue = double.MaxValue;
			this.levelNumericControl.MinValue = double.MinValue;
			this.levelNumericControl.Name = "levelNumericControl";
			this.levelNumericControl.Size = new System.Drawing.Size ( 129, 40 );
			this.levelNumericControl.TabIndex = 1;
			// 
			// levelNumericControl.TextBox
			// 
			this.levelNumericControl.TextBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.levelNumericControl.TextBox.Location = new System.Drawing.Point ( 0, 20 );
			this.levelNumericControl.TextBox.Name = "textBox";
			this.levelNumericControl.TextBox.Size = new System.Drawing.Size ( 129, 20 );
			this.levelNumericControl.TextBox.TabIndex = 1;
			// 
			// activeCheckBox
			// 
			this.activeCheckBox.Location = new System.Drawing.Point ( 15, 19 );
			this.activeCheckBox.Name = "activeCheckBox";
			this.activeCheckBox.Size = new System.Drawing.Size ( 104, 24 );
			this.activeCheckBox.TabIndex = 0;
			this.activeCheckBox.Text = "Active";
			this.activeCheckBox.UseVisualStyleBackColor = true;
			// 
			// LevelCrossingControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF ( 6F, 13F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add ( this.groupBox );
			this.Name = "LevelCrossingControl";
			this.Size = new System.Drawing.Size ( 179, 195 );
			this.groupBox.ResumeLayout ( false );
			this.ResumeLayout ( false );

		}
		#endregion
	}
}
