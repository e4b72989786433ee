/*
 * A user control that pairs a caption label with a text box holding one double value. Typed text
 * is committed when Return is pressed or focus leaves the box. ParseValue then parses the text,
 * clamps it into MinValue..MaxValue, takes the typed number of decimals as the display format,
 * rewrites the text and raises ValueChanged only if the value changed. SetValue is the
 * programmatic path: it clamps and redisplays but never raises the event.
 */
using System;

namespace Edaq530Tools
{
    public class NumericControl : System.Windows.Forms.UserControl
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TextBox textBox;
        private System.Windows.Forms.Label label;

        protected double minValue = double.MinValue;
        protected double maxValue = double.MaxValue;

        /// <summary>
        /// Starts as NaN, so the first successful commit always raises ValueChanged, because NaN
        /// compares unequal to every value.
        /// </summary>
        protected double value = double.NaN;

        protected string format = "N";

        [System.ComponentModel.EditorBrowsable]
        public event EventHandler ValueChanged;

        public NumericControl()
        {
            InitializeComponent();

            // Both handlers lead to ParseValue, so pressing Return and leaving the box commit the
            // text the same way.
            TextBox.Leave += new EventHandler(HandleLeaveEvents);
            TextBox.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(HandlePreviewKeyDownEvents);
        }

        [System.ComponentModel.EditorBrowsable]
        public string Format
        {
            get { return format; }
            set { format = value; }
        }
        [System.ComponentModel.EditorBrowsable]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Content)]
        public System.Windows.Forms.Label Label
        {
            get { return label; }
        }
        [System.ComponentModel.EditorBrowsable]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Content)]
        public System.Windows.Forms.TextBox TextBox
        {
            get { return textBox; }
        }
        /// <summary>
        /// Changing either bound does not reclamp the current value; the new bounds apply only at
        /// the next SetValue or commit.
        /// </summary>
        [System.ComponentModel.EditorBrowsable]
        public double MinValue
        {
            get { return minValue; }
            set { minValue = value; }
        }
        [System.ComponentModel.EditorBrowsable]
        public double MaxValue
        {
            get { return maxValue; }
            set { maxValue = value; }
        }
        public double Value
        {
            get { return value; }
        }

        public void HandlePreviewKeyDownEvents(object sender, System.Windows.Forms.PreviewKeyDownEventArgs e)
        {
            if (sender == textBox && e.KeyData == System.Windows.Forms.Keys.Return)
                ParseValue();
        }
        public void HandleLeaveEvents(object sender, EventArgs e)
        {
            if (sender == textBox)
                ParseValue();
        }

        /// <summary>
        /// Clamps, then shows the value with the current format, or naNString when it is NaN.
        /// </summary>
        public void SetValue(double value, string naNString)
        {
            this.value = value;

            EnsureBounds();

            TextBox.Text = GetText(naNString);
        }
        public void SetValue(double value)
        {
            SetValue(value, string.Empty);
        }

        protected virtual void OnValueChanged(EventArgs e)
        {
            if (ValueChanged != null)
                ValueChanged(this, e);
        }
        protected string GetText(string naNString)
        {
            if (double.IsNaN(value))
                return naNString;
            // An invalid format string makes ToString throw, and the catch falls back to the
            // default representation.
            try { return value.ToString(format); }
            catch { return value.ToString(); }
        }
        protected void EnsureBounds()
        {
            // NaN passes through unclamped, because every comparison with NaN is false.
            if (value < minValue)
                value = minValue;
            if (value > maxValue)
                value = maxValue;
        }
        protected void ParseValue()
        {
            double oldValue;
            double newValue;

            oldValue = value;
            newValue = double.NaN;

            // Parses with the current culture. On failure the else branch puts back the text of
            // the previous value and raises nothing.
            if (double.TryParse(textBox.Text, out newValue))
            {
                value = newValue;
                EnsureBounds();
                // The format is taken from the raw text before it is overwritten, so typing 2.50
                // is redisplayed with two decimals.
                SetNumericFormat(textBox.Text);
                textBox.Text = GetText(string.Empty);

                if (value != oldValue)
                    OnValueChanged(new EventArgs());
            }
            else
            {
                SetValue(oldValue, string.Empty);
            }
        }
        protected void SetNumericFormat(string numericString)
        {
            string decimalSeparator;

            decimalSeparator = System.Threading.Thread.CurrentThread.CurrentUICulture.NumberFormat.NumberDecimalSeparator;

            // The separator comes from the UI culture. For example, "3.140" splits into "3" and
            // "140", giving "F3", while "42" has no separator and gets "N", which uses the
            // culture's default digits and group separators.
            if (numericString.Contains(decimalSeparator))
            {
                int precision;
                precision = numericString.Split(new string[] { decimalSeparator }, StringSplitOptions.None)[1].Trim().Length;
                format = "F" + precision.ToString();
            }
            else
                format = "N";
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.label = new System.Windows.Forms.Label();
            this.textBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // label
            // 
            this.label.Dock = System.Windows.Forms.DockStyle.Top;
            this.label.Location = new System.Drawing.Point(0, 0);
            this.label.Name = "label";
            this.label.Size = new System.Drawing.Size(150, 20);
            this.label.TabIndex = 0;
            this.label.Text = "Label";
            this.label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // textBox
            // 
            this.textBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBox.Location = new System.Drawing.Point(0, 20);
            this.textBox.Name = "textBox";
            this.textBox.Size = new System.Drawing.Size(150, 20);
            this.textBox.TabIndex = 1;
            // 
            // NumericControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.textBox);
            this.Controls.Add(this.label);
            this.Name = "NumericControl";
            this.Size = new System.Drawing.Size(150, 40);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
