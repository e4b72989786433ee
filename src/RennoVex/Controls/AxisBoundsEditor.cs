/*
 * Dialog for editing an axis's minimum, maximum and autoscale flag. The properties write both the
 * fields and the controls, wrapping each control update in suppressEvents so the change handlers
 * don't feed the formatted text back into the fields. User edits flow the other way: the handlers
 * parse the text boxes and the check box into the same fields, which the caller reads back
 * together with DialogResult.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RennoVex.Controls
{
    public class AxisBoundsEditor : Form
    {
        protected double minimum;

        protected double maximum;

        protected bool autoscaled;

        /// <summary>
        /// True while a property setter updates controls; the change handlers return early then, so
        /// programmatic updates never overwrite the fields.
        /// </summary>
        protected bool suppressEvents;

        private IContainer components;

        private Button cancelButton;

        private Button okButton;

        private Label label2;

        private Label label1;

        private TextBox textBox2;

        private TextBox textBox1;

        private CheckBox checkBox;

        /// <summary>
        /// Used only for display; the field keeps full precision, so a minimum of 1.234 shows as
        /// 1.23 while Minimum stays 1.234 until the user edits the box.
        /// </summary>
        protected string numberFormat = "F2";

        public AxisBoundsEditor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Goes through the properties so the controls show the values; this must run after
        /// InitializeComponent, which creates those controls.
        /// </summary>
        public AxisBoundsEditor(double minimum, double maximum, bool autoscaled) : this()
        {
            Minimum = minimum;
            Maximum = maximum;
            Autoscaled = autoscaled;
        }

        public double Minimum
        {
            get
            {
                return minimum;
            }

            set
            {
                minimum = value;
                suppressEvents = true;
                // Formatted with the format in force now; changing NumberFormat later does not
                // reformat boxes already filled.
                textBox1.Text = minimum.ToString(numberFormat);
                suppressEvents = false;
            }
        }

        public double Maximum
        {
            get
            {
                return maximum;
            }

            set
            {
                maximum = value;
                suppressEvents = true;
                textBox2.Text = maximum.ToString(numberFormat);
                suppressEvents = false;
            }
        }

        public string NumberFormat
        {
            get
            {
                return numberFormat;
            }

            set
            {
                numberFormat = value;
            }
        }

        public bool Autoscaled
        {
            get
            {
                return autoscaled;
            }

            set
            {
                autoscaled = value;
                suppressEvents = true;
                checkBox.Checked = autoscaled;
                // Bound boxes are editable only while autoscaling is off.
                textBox1.Enabled = !autoscaled;
                textBox2.Enabled = !autoscaled;
                suppressEvents = false;
            }
        }

        protected void HandleButtonClickEvents(object sender, EventArgs e)
        {
            // Any sender other than the OK button counts as cancel.
            if (sender == okButton)
            {
                DialogResult = DialogResult.OK;
            }
            else
            {
                DialogResult = DialogResult.Cancel;
            }
            // Closes in both cases, so a modal caller returns with the result just set.
            Close();
        }

        protected void HandleCheckedChangedEvents(object sender, EventArgs e)
        {
            if (suppressEvents) return;

            if (sender == checkBox)
            {
                autoscaled = checkBox.Checked;
                textBox1.Enabled = !autoscaled;
                textBox2.Enabled = !autoscaled;
            }
        }

        protected void HandleTextChangedEvents(object sender, EventArgs e)
        {
            // Skips updates made by the property setters.
            if (suppressEvents) return;

            TextBox textBox = sender as TextBox;
            if (textBox == null) return;

            double value;
            // Parsed with the current culture; text that fails, such as a half-typed number,
            // leaves the last good value in place.
            bool success = double.TryParse(textBox.Text, out value);

            if (success)
            {
                // One handler serves both boxes, told apart by sender.
                if (textBox == textBox1)
                {
                    minimum = value;
                }
                else if (textBox == textBox2)
                {
                    maximum = value;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.checkBox = new System.Windows.Forms.CheckBox();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.textBox2 = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // checkBox
            // 
            this.checkBox.Location = new System.Drawing.Point(12, 12);
            this.checkBox.Name = "checkBox";
            this.checkBox.Size = new System.Drawing.Size(163, 24);
            this.checkBox.TabIndex = 0;
            this.checkBox.Text = "Autoscale";
            this.checkBox.UseVisualStyleBackColor = true;
            this.checkBox.CheckedChanged += new System.EventHandler(this.HandleCheckedChangedEvents);
            // 
            // textBox1
            // 
            this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox1.Location = new System.Drawing.Point(12, 43);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(100, 13);
            this.textBox1.TabIndex = 1;
            this.textBox1.TextChanged += new System.EventHandler(this.HandleTextChangedEvents);
            // 
            // textBox2
            // 
            this.textBox2.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox2.Location = new System.Drawing.Point(12, 69);
            this.textBox2.Name = "textBox2";
            this.textBox2.Size = new System.Drawing.Size(100, 13);
            this.textBox2.TabIndex = 1;
            this.textBox2.TextChanged += new System.EventHandler(this.HandleTextChangedEvents);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(118, 38);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(57, 23);
            this.label1.TabIndex = 2;
            this.label1.Text = "Minimum";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(118, 64);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(57, 23);
            this.label2.TabIndex = 2;
            this.label2.Text = "Maximum";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(12, 99);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(61, 23);
            this.okButton.TabIndex = 3;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.HandleButtonClickEvents);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(114, 99);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(61, 23);
            this.cancelButton.TabIndex = 3;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.HandleButtonClickEvents);
            // 
            // AxisBoundsEditor
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(184, 137);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBox2);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.checkBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "AxisBoundsEditor";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Edit axis bounds";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
