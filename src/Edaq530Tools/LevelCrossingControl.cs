/*
 * Collects the settings of a level-crossing detector through an Active check box and three numeric
 * fields (level, hysteresis, object length), and raises Updated when the user changes any of them.
 * The protected fields mirror the widgets. The Set overloads write both the fields and the
 * widgets, and the edit handlers copy widget values back into the fields.
 * CreateLevelCrossingDetector and SetLevelCrossingDetector pass the level, hysteresis and active
 * flag to a LevelCrossingDetector; the object length stays in this control. The numeric fields are
 * enabled only while Active is checked.
 */
using Noise.DataAcquisition;
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace Edaq530Tools
{
    /// <summary>
    /// A <c>LevelCrossingControl</c> is a control used to gather user input
    /// which defines a level-crossing detector.
    /// </summary>
    public class LevelCrossingControl : UserControl
    {

        #region Designer Fields

        /// <summary>
        /// Stays null here; Dispose checks for that before disposing it.
        /// </summary>
        private IContainer components = null;
        private CheckBox activeCheckBox;
        private NumericControl hysteresisNumericControl;
        private NumericControl levelNumericControl;
        private NumericControl lengthNumericControl;
        private GroupBox groupBox;

        #endregion

        #region Constructors
        public LevelCrossingControl()
        {
            InitializeComponent();
            // Click rather than CheckedChanged: assigning Checked in Set does not raise Click, so
            // setting values in code raises no Updated event from the check box.
            this.activeCheckBox.Click += HandleCheckBoxClickEvents;
            // These formats replace the "N" assigned in InitializeComponent, so they must be set
            // after it runs.
            levelNumericControl.Format = "f2";
            levelNumericControl.ValueChanged += HandleValueChangedEvents;
            hysteresisNumericControl.Format = "f2";
            hysteresisNumericControl.ValueChanged += HandleValueChangedEvents;
            lengthNumericControl.Format = "f3";
            lengthNumericControl.ValueChanged += HandleValueChangedEvents;
            // Starts inactive with level 1.0 and hysteresis 0.0, which are the same fallbacks
            // LevelCrossingDetector.FromXml uses when parsing fails.
            this.Set(false, 1.0d, 0.0d, 0.1);
        }
        #endregion

        #region Public Definitions
        /// <summary>
        /// Raised after a check-box click or a confirmed edit of any numeric field, once the
        /// matching field holds the new value.
        /// </summary>
        public event EventHandler Updated;
        #endregion

        #region Protected Instance Fields
        /// <summary>
        /// Mirrors of the widget values, kept so the properties and detector methods do not have to
        /// read the controls.
        /// </summary>
        protected bool isActive;
        protected double level;
        protected double hysteresis;
        protected double length;
        #endregion

        #region Instance Properties
        
        /// <summary>
        /// Without creating and manipulating the detector, provide
        /// information about its state.
        /// </summary>
        public bool IsActive { get { return isActive; } }
        
        /// <summary>
        /// Without creating and manipulating the detector, provide
        /// information about its Level setting.
        /// </summary>
        public double Level { get { return level; } }
        
        /// <summary>
        /// Without creating and manipulating the detector, provide
        /// information about its Hysteresis setting.
        /// </summary>
        public double Hysteresis { get { return hysteresis; } }

        /// <summary>
        /// The object length entered by the user.
        /// </summary>
        public double Length { get { return length; } }

        #endregion

        #region Instance Methods
        /// <summary>
        /// Create a <c>LevelCrossingDetector</c> based on the contents of the control.
        /// </summary>
        /// <returns><c>LevelCrossingDetector</c></returns>
        public LevelCrossingDetector CreateLevelCrossingDetector()
        {
            // The new detector has no history, so its first Test call only records the sample and
            // reports no crossing.
            return new LevelCrossingDetector(level){Hysteresis = this.hysteresis, IsActive = this.isActive};
        }

        /// <summary>
        /// Set the contents of the control.
        /// </summary>
        /// <param name="isActive"></param>
        /// <param name="level"></param>
        /// <param name="hysteresis"></param>
        /// <param name="length"></param>
        public void Set(bool isActive, double level, double hysteresis, double length)
        {
            this.isActive = isActive;
            this.level = level;
            this.hysteresis = hysteresis;
            this.length = length;
            // The fields are assigned first, then the widgets, and SetActiveState runs last so the
            // enabled state follows the new isActive.
            this.activeCheckBox.Checked = isActive;
            this.levelNumericControl.SetValue(level);
            this.hysteresisNumericControl.SetValue(hysteresis);
            this.lengthNumericControl.SetValue(length);
            SetActiveState();
        }

        /// <summary>
        /// Length is passed separately because LevelCrossingDetector carries no object length.
        /// </summary>
        public void Set(LevelCrossingDetector detector, double objectLength)
        {
            this.isActive = detector.IsActive;
            this.level = detector.Level;
            this.hysteresis = detector.Hysteresis;
            this.length = objectLength;
            this.activeCheckBox.Checked = isActive;
            this.levelNumericControl.SetValue(level);
            this.hysteresisNumericControl.SetValue(hysteresis);
            this.lengthNumericControl.SetValue(length);
            SetActiveState();
        }

        /// <summary>
        /// Writes into an existing detector without clearing its previous sample or pending up/down
        /// state, unlike CreateLevelCrossingDetector, which starts from scratch.
        /// </summary>
        public void SetLevelCrossingDetector(LevelCrossingDetector detector)
        {
            detector.IsActive = this.isActive;
            detector.Level = this.level;
            detector.Hysteresis = this.hysteresis;
        }
        #endregion

        #region Event Handlers
        protected void HandleCheckBoxClickEvents(object sender, EventArgs e)
        {
			if (sender == activeCheckBox)
			{
                // By the time Click fires the check box has already toggled, so Checked holds the
                // new state.
                isActive = activeCheckBox.Checked;
                SetActiveState();
                OnUpdated(new EventArgs());
			}
		}
		
		/// <summary>
		/// Dispatches on the sender, so one handler can serve all three numeric fields.
		/// </summary>
		protected void HandleValueChangedEvents(object sender, EventArgs e)
		{
            if( sender == levelNumericControl)
            {
                level = levelNumericControl.Value;
            }
            else if (sender == hysteresisNumericControl)
            {
                hysteresis = hysteresisNumericControl.Value;
            }
            else if (sender == lengthNumericControl)
            {
                length = lengthNumericControl.Value;
            }
            else
            {
                // An unknown sender leaves every field unchanged and raises no Updated.
                return;
            }
            OnUpdated(new EventArgs());
        }
        #endregion

        #region Protected Instance Methods

        protected virtual void OnUpdated(EventArgs e)
        {
            if (Updated != null)
            {
                Updated(this, e);
            }
        }

        /// <summary>
        /// Only the numeric fields are disabled; the check box stays enabled so the user can turn
        /// the detector back on.
        /// </summary>
        protected void SetActiveState()
        {
            this.levelNumericControl.Enabled = this.isActive;
            this.hysteresisNumericControl.Enabled = this.isActive;
            this.lengthNumericControl.Enabled = this.isActive;
        }
        #endregion

        #region Clean Up Any Resources Being Used
        protected override void Dispose( bool disposing )
        {
            if( disposing )
                if( components != null )
                    components.Dispose();
            // base.Dispose runs whether or not disposing is true.
            base.Dispose( disposing );
        }
        #endregion

        #region Designer generated code
        /// <summary>
        /// The numeric fields get MinValue and MaxValue of minus and plus double.MaxValue, so in
        /// practice their range is unlimited.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox = new System.Windows.Forms.GroupBox();
            this.lengthNumericControl = new Edaq530Tools.NumericControl();
            this.hysteresisNumericControl = new Edaq530Tools.NumericControl();
            this.levelNumericControl = new Edaq530Tools.NumericControl();
            this.activeCheckBox = new System.Windows.Forms.CheckBox();
            this.groupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox
            // 
            this.groupBox.Controls.Add(this.lengthNumericControl);
            this.groupBox.Controls.Add(this.hysteresisNumericControl);
            this.groupBox.Controls.Add(this.levelNumericControl);
            this.groupBox.Controls.Add(this.activeCheckBox);
            this.groupBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox.Location = new System.Drawing.Point(0, 0);
            this.groupBox.Name = "groupBox";
            this.groupBox.Size = new System.Drawing.Size(179, 195);
            this.groupBox.TabIndex = 0;
            this.groupBox.TabStop = false;
            this.groupBox.Text = "Level-crossing detector";
            // 
            // lengthNumericControl
            // 
            this.lengthNumericControl.Format = "N";
            this.lengthNumericControl.Label.Dock = System.Windows.Forms.DockStyle.Top;
            this.lengthNumericControl.Label.Location = new System.Drawing.Point(0, 0);
            this.lengthNumericControl.Label.Name = "label";
            this.lengthNumericControl.Label.Size = new System.Drawing.Size(129, 20);
            this.lengthNumericControl.Label.TabIndex = 0;
            this.lengthNumericControl.Label.Text = "Object length [m]";
            this.lengthNumericControl.Label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lengthNumericControl.Location = new System.Drawing.Point(15, 132);
            this.lengthNumericControl.MaxValue = 1.7976931348623157E+308D;
            this.lengthNumericControl.MinValue = -1.7976931348623157E+308D;
            this.lengthNumericControl.Name = "lengthNumericControl";
            this.lengthNumericControl.Size = new System.Drawing.Size(129, 40);
            this.lengthNumericControl.TabIndex = 1;
            this.lengthNumericControl.TextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lengthNumericControl.TextBox.Location = new System.Drawing.Point(0, 20);
            this.lengthNumericControl.TextBox.Name = "textBox";
            this.lengthNumericControl.TextBox.Size = new System.Drawing.Size(129, 20);
            this.lengthNumericControl.TextBox.TabIndex = 1;
            // 
            // hysteresisNumericControl
            // 
            this.hysteresisNumericControl.Format = "N";
            this.hysteresisNumericControl.Label.Dock = System.Windows.Forms.DockStyle.Top;
            this.hysteresisNumericControl.Label.Location = new System.Drawing.Point(0, 0);
            this.hysteresisNumericControl.Label.Name = "label";
            this.hysteresisNumericControl.Label.Size = new System.Drawing.Size(129, 20);
            this.hysteresisNumericControl.Label.TabIndex = 0;
            this.hysteresisNumericControl.Label.Text = "Hysteresis";
            this.hysteresisNumericControl.Label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.hysteresisNumericControl.Location = new System.Drawing.Point(15, 86);
            this.hysteresisNumericControl.MaxValue = 1.7976931348623157E+308D;
            this.hysteresisNumericControl.MinValue = -1.7976931348623157E+308D;
            this.hysteresisNumericControl.Name = "hysteresisNumericControl";
            this.hysteresisNumericControl.Size = new System.Drawing.Size(129, 40);
            this.hysteresisNumericControl.TabIndex = 1;
            this.hysteresisNumericControl.TextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.hysteresisNumericControl.TextBox.Location = new System.Drawing.Point(0, 20);
            this.hysteresisNumericControl.TextBox.Name = "textBox";
            this.hysteresisNumericControl.TextBox.Size = new System.Drawing.Size(129, 20);
            this.hysteresisNumericControl.TextBox.TabIndex = 1;
            // 
            // levelNumericControl
            // 
            this.levelNumericControl.Format = "N";
            this.levelNumericControl.Label.Dock = System.Windows.Forms.DockStyle.Top;
            this.levelNumericControl.Label.Location = new System.Drawing.Point(0, 0);
            this.levelNumericControl.Label.Name = "label";
            this.levelNumericControl.Label.Size = new System.Drawing.Size(129, 20);
            this.levelNumericControl.Label.TabIndex = 0;
            this.levelNumericControl.Label.Text = "Level";
            this.levelNumericControl.Label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.levelNumericControl.Location = new System.Drawing.Point(15, 40);
            this.levelNumericControl.MaxValue = 1.7976931348623157E+308D;
            this.levelNumericControl.MinValue = -1.7976931348623157E+308D;
            this.levelNumericControl.Name = "levelNumericControl";
            this.levelNumericControl.Size = new System.Drawing.Size(129, 40);
            this.levelNumericControl.TabIndex = 1;
            this.levelNumericControl.TextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.levelNumericControl.TextBox.Location = new System.Drawing.Point(0, 20);
            this.levelNumericControl.TextBox.Name = "textBox";
            this.levelNumericControl.TextBox.Size = new System.Drawing.Size(129, 20);
            this.levelNumericControl.TextBox.TabIndex = 1;
            // 
            // activeCheckBox
            // 
            this.activeCheckBox.Location = new System.Drawing.Point(15, 19);
            this.activeCheckBox.Name = "activeCheckBox";
            this.activeCheckBox.Size = new System.Drawing.Size(104, 24);
            this.activeCheckBox.TabIndex = 0;
            this.activeCheckBox.Text = "Active";
            this.activeCheckBox.UseVisualStyleBackColor = true;
            // 
            // LevelCrossingControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox);
            this.Name = "LevelCrossingControl";
            this.Size = new System.Drawing.Size(179, 195);
            this.groupBox.ResumeLayout(false);
            this.ResumeLayout(false);
        }
		#endregion
    }
}
