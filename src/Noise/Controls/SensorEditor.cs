/*
 * Provides a form that either calibrates a sensor from measured voltage and quantity pairs or
 * edits its parameters directly. The constructor wires the events and calls ChangeMode, which
 * resizes the layout, then SetDataGridView rebuilds the grid and the point lists, and UpdateGraph
 * redraws the plot. In Calibrate mode with a device, a 300 ms timer writes the live channel
 * voltage into the last grid row. Add point stores that row's pair and recalibrates once two pairs
 * exist. In Edit mode, parsed cell values are written back into LinearSensor or Thermistor
 * properties.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Noise.DataAcquisition;
using Edaq530Tools;
using RennoVex.Controls;
namespace Noise.Controls {
  /// <summary>Sensor editing form.</summary>
  public class SensorEditor:Form {
    protected Sensor          sensor;
    protected Edaq530         device;
    protected Int32           channelIndex;
    protected SensorEditorMode mode;
    /// <summary>
    /// Graph width saved on entering Edit mode, so that returning to Calibrate mode can give the
    /// form back its former width.
    /// </summary>
    protected Int32           lastGraphWidth;
    /// <summary>
    /// Created anew by SetDataGridView only in Calibrate mode with a device; stopped at the next
    /// rebuild and when the form closes.
    /// </summary>
    protected Timer           timer;
    /// <summary>
    /// Parallel lists: index i in both lists is the pair shown in read-only grid row i in Calibrate
    /// mode, with the editable entry row after them.
    /// </summary>
    List<Double> voltageValues;
    List<Double> quantityValues;
    private System.ComponentModel.IContainer components;
    private NoiseGraph graph;
    private Label channelLabel;
    private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
    private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
    private DataGridView dataGridView1;
    private Button removePointButton;
    private Button addPointButton;
    private ComboBox modeComboBox;
    private Label label2;
    private Label label1;
    private SensorControl sensorControl1;
    private Panel panel2;
    private Button okButton;
    private Button cancelButton;
    private Panel panel1;
    private TableLayoutPanel tableLayoutPanel2;
    private TableLayoutPanel tableLayoutPanel1;

    public SensorEditor(SensorEditorMode mode,Sensor sensor,Edaq530 device,Int32 channelIndex) {
      InitializeComponent();
      // Combo index 0 is Calibrate and 1 is Edit. SelectionChangeCommitted fires only on user
      // selection, so this assignment does not call ChangeMode; the explicit call below does.
      modeComboBox.SelectedIndex=(mode==SensorEditorMode.Calibrate) ? 0 : 1;
      modeComboBox.SelectionChangeCommitted+=HandleSelectionChangeCommittedEvents;
      channelLabel.Text=Edaq530.ChannelNames[channelIndex];
      sensorControl1.Sensor=sensor;
      sensorControl1.SensorRecreated+=HandleSensorRecreatedEvents;
      dataGridView1.CellValueChanged+=HandleCellValueChangedEvents;
      // These fields must be set before ChangeMode, because SetDataGridView and UpdateGraph read
      // sensor and device.
      this.sensor=sensor;
      this.device=device;
      this.channelIndex=channelIndex;
      ChangeMode(mode);
    }

    /// <summary>
    /// Opens in Edit mode with no sensor, so the grid shows "No sensor defined." and is disabled;
    /// channel 0's name is shown.
    /// </summary>
    public SensorEditor():this(SensorEditorMode.Edit,null,null,0) {
    }

    public Edaq530 Device {
      get { return device; }
      set { device=value; }
    }

    public Sensor Sensor {
      get { return sensor; }
    }

    /// <summary>Changes the mode of the calibrator.</summary>
    /// <param name="mode">New mode.</param>
    public void ChangeMode(SensorEditorMode mode) {
      TableLayoutColumnStyleCollection columnStyles=tableLayoutPanel1.ColumnStyles;
      this.mode=mode;
      SetDataGridView();
      UpdateGraph();

      if(mode==SensorEditorMode.Calibrate) {
        // Client width is the fixed right column plus the larger of the saved and current graph
        // widths, e.g. 250 + max(370, 0) = 620. The graph column then takes all remaining space.
        SetClientSizeCore((Int32)columnStyles[1].Width+Math.Max(lastGraphWidth,graph.Width),ClientSize.Height);
        columnStyles[0].SizeType=SizeType.Percent;
        columnStyles[0].Width=100.0f;
        FormBorderStyle=FormBorderStyle.Sizable;
        Location=new Point(0,0);
        label1.Enabled=true;
        addPointButton.Enabled=true;
        removePointButton.Enabled=true;
      } else if(mode==SensorEditorMode.Edit) {
        // Saving the graph width and collapsing column 0 to zero absolute width leaves only the
        // fixed-width parameter panel visible.
        lastGraphWidth=graph.Width;
        if(WindowState==FormWindowState.Maximized) WindowState=FormWindowState.Normal;
        SetClientSizeCore((Int32)columnStyles[1].Width,ClientSize.Height);
        columnStyles[0].SizeType=SizeType.Absolute;
        columnStyles[0].Width=0.0f;
        FormBorderStyle=FormBorderStyle.FixedToolWindow;
        label1.Enabled=false;
        addPointButton.Enabled=false;
        removePointButton.Enabled=false;
      }
    }

    protected void HandleCellValueChangedEvents(Object sender,DataGridViewCellEventArgs e) {
      if(sender==dataGridView1) {
        // Only value-column edits in Edit mode with a sensor are applied; Calibrate-mode edits are
        // read by the Add point button instead.
        if(e.ColumnIndex==0) return;
        if(sensor==null) return;
        if(mode==SensorEditorMode.Calibrate) return;
        if(mode==SensorEditorMode.Edit) {
          Double oldValue=Double.NaN;
          Double newValue=Double.NaN;
          Boolean valueParsed=false;
          try {
            newValue=Convert.ToDouble(dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value);
            valueParsed=(dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value!=null);
          } catch { valueParsed=false; }

          // Row indexes must match the row order that SetDataGridView writes: Linear uses
          // intercept and slope, Thermistor uses reference resistance, coefficient and probe
          // resistance.
          if(sensor is LinearSensor) {
            LinearSensor linearSensor=sensor as LinearSensor;
            if(e.RowIndex==0) {
              oldValue=linearSensor.Intercept;
              if(valueParsed) linearSensor.Intercept=newValue;
            } else if(e.RowIndex==1) {
              oldValue=linearSensor.Slope;
              if(valueParsed) linearSensor.Slope=newValue;
            }
          } else if(sensor is Thermistor) {
            Thermistor thermistor=sensor as Thermistor;
            if(e.RowIndex==0) {
              oldValue=thermistor.ReferenceResistance;
              if(valueParsed) thermistor.ReferenceResistance=newValue;
            } else if(e.RowIndex==1) {
              oldValue=thermistor.Coefficient;
              if(valueParsed) thermistor.Coefficient=newValue;
            } else if(e.RowIndex==2) {
              oldValue=thermistor.ProbeResistance;
              if(valueParsed) thermistor.ProbeResistance=newValue;
            }
          }
          // Writing oldValue back raises this event again, and that pass parses and reassigns the
          // same value. For other sensor types, oldValue stays NaN.
          if(valueParsed) sensorControl1.Refresh();
          else dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value=oldValue;
        }
      }
    }

    /// <summary>
    /// Shared by all four buttons; the sender selects the action.
    /// </summary>
    protected void HandleClickEvents(Object sender,EventArgs e) {
      if(sender==okButton) DialogResult=DialogResult.OK;
      else if(sender==cancelButton) DialogResult=DialogResult.Cancel;
      else if(sender==addPointButton) {
        Boolean valueParsed=false;
        Double quantityValue=Double.NaN;
        Double voltageValue=Double.NaN;
        try {
          // The last row is the entry row. Column 0 holds the polled voltage and column 1 holds
          // the typed quantity. Only the quantity cell is checked for null.
          voltageValue=Convert.ToDouble(dataGridView1.Rows[dataGridView1.Rows.Count-1].Cells[0].Value);
          quantityValue=Convert.ToDouble(dataGridView1.Rows[dataGridView1.Rows.Count-1].Cells[1].Value);
          valueParsed=(dataGridView1.Rows[dataGridView1.Rows.Count-1].Cells[1].Value!=null);
        } catch { valueParsed=false; }

        if(valueParsed) {
          voltageValues.Add(voltageValue);
          quantityValues.Add(quantityValue);
          // Freezing the accepted row and appending a fresh entry row keeps grid rows 0..n-1
          // aligned with list indexes 0..n-1.
          dataGridView1.Rows[dataGridView1.Rows.Count-1].ReadOnly=true;
          dataGridView1.Rows.Add();
          // Calibrate needs at least two pairs; with one pair only its point is plotted.
          if(voltageValues.Count>1) { sensor.Calibrate(voltageValues,quantityValues); sensorControl1.Refresh(); }
          UpdateGraph();
        } else dataGridView1.Rows[dataGridView1.Rows.Count-1].Cells[1].Value=null;
      } else if(sender==removePointButton) {
        DataGridViewSelectedCellCollection selectedCells=dataGridView1.SelectedCells;
        if(selectedCells==null) return;
        foreach(DataGridViewCell cell in selectedCells) {
          // The bound excludes the entry row, whose index equals Count, so only stored points are
          // removed, together with their list entries.
          if(cell.RowIndex>=0 && cell.RowIndex<voltageValues.Count) {
            voltageValues.RemoveAt(cell.RowIndex);
            quantityValues.RemoveAt(cell.RowIndex);
            dataGridView1.Rows.RemoveAt(cell.RowIndex);
          }
        }
        // With fewer than two points left, the sensor keeps its previous calibration and only the
        // plot changes.
        if(voltageValues.Count>1) { sensor.Calibrate(voltageValues,quantityValues); sensorControl1.Refresh(); }
        UpdateGraph();
      }
    }

    protected void HandleSelectionChangeCommittedEvents(Object sender,EventArgs e) {
      if(sender==modeComboBox) {
        switch(modeComboBox.SelectedIndex) {
          case 0:
            ChangeMode(SensorEditorMode.Calibrate); break;
          default:
            // Any index other than 0 falls back to Edit.
            ChangeMode(SensorEditorMode.Edit); break;
        }
      }
    }

    protected void HandleSensorRecreatedEvents(Object sender,EventArgs e) {
      if(sender==sensorControl1) {
        // A replaced sensor object is adopted and the grid is rebuilt, which discards any
        // collected calibration points.
        sensor=sensorControl1.Sensor;
        SetDataGridView();
        UpdateGraph();
      }
    }

    protected void HandleVoltageUpdatedEvents(Object sender,EventArgs e) {
      if(device==null) return;
      // Takes one measurement and writes the element at channelIndex into the voltage cell of the
      // entry row.
      Double[] values=device.Measure(1);
      dataGridView1.Rows[dataGridView1.Rows.Count-1].Cells[0].Value=values[channelIndex];
    }

    /// <summary>Handles closing events.</summary>
    /// <param name="e">Calibrator form closing events.</param>
    [System.ComponentModel.EditorBrowsable]
    protected override void OnFormClosing(FormClosingEventArgs e) {
      // Stops polling so that ticks no longer write into the grid while the form closes.
      if(timer!=null) timer.Stop();
      base.OnFormClosing(e);
    }

    protected void SetDataGridView() {
      // Splits the grid's client width between two columns, e.g. (226 - 3) / 2 = 111. Edit mode
      // then shifts 25 pixels to the label column, giving 136 and 86.
      Int32 width=(dataGridView1.ClientSize.Width-3)/2;
      Int32 unitWidth=25;
      // Stops the old timer before rows are cleared, because its tick writes into the last row.
      if(timer!=null) timer.Stop();
      dataGridView1.Rows.Clear();
      dataGridView1.Columns.Clear();
      dataGridView1.Enabled=true;
      // Both lists are emptied on every rebuild, so changing mode or sensor drops collected
      // points.
      if(voltageValues==null) voltageValues=new List<Double>();
      else voltageValues.Clear();
      if(quantityValues==null) quantityValues=new List<Double>();
      else quantityValues.Clear();

      if(mode==SensorEditorMode.Calibrate) {
        dataGridView1.SelectionMode=DataGridViewSelectionMode.CellSelect;
        dataGridView1.AllowUserToAddRows=false;
        dataGridView1.Columns.Add("VoltageColumn","Voltage [V]");
        dataGridView1.Columns[0].ReadOnly=true;
        dataGridView1.Columns[0].Width=width;
        dataGridView1.Columns[0].DefaultCellStyle.Format="g3";
        dataGridView1.Columns.Add("QuantityColumn",String.Empty);
        dataGridView1.Columns[1].ReadOnly=false;
        dataGridView1.Columns[1].Width=width;

        if(sensor==null) {
          dataGridView1.Rows.Add();
          dataGridView1.Rows[0].Cells[0].Value="No sensor defined.";
          dataGridView1.Enabled=false;
          return;
        }

        // The header comes from the sensor: a quantity "Temperature" with unit "°C" gives
        // "Temperature [°C]", and an empty quantity gives "Sensor voltage [V]".
        if(String.IsNullOrEmpty(sensor.Quantity)) dataGridView1.Columns[1].HeaderText="Sensor voltage [V]";
        else {
          dataGridView1.Columns[1].HeaderText=sensor.Quantity;
          if(!String.IsNullOrEmpty(sensor.Unit)) dataGridView1.Columns[1].HeaderText+=String.Format(" [{0}]",sensor.Unit);
        }

        // This single row is the entry row that the timer fills and Add point reads.
        dataGridView1.Rows.Add();

        if(device==null) {
          dataGridView1.Rows[0].Cells[0].Value="No device defined.";
          dataGridView1.Enabled=false;
          return;
        }
        timer=new Timer();
        timer.Interval=300;
        timer.Tick+=HandleVoltageUpdatedEvents;
        timer.Start();
        return;

      } else if(mode==SensorEditorMode.Edit) {
        dataGridView1.AllowUserToAddRows=false;
        dataGridView1.Columns.Add("ParameterColumn","Parameter");
        dataGridView1.Columns[0].ReadOnly=true;
        dataGridView1.Columns[0].Width=width+unitWidth;
        dataGridView1.Columns.Add("ValueColumn","Value");
        dataGridView1.Columns[1].ReadOnly=false;
        dataGridView1.Columns[1].Width=width-unitWidth;

        if(sensor==null) {
          dataGridView1.Rows.Add();
          dataGridView1.Rows[0].Cells[0].Value="No sensor defined.";
          dataGridView1.Enabled=false;
          return;
        }

        // Sensors of any other type get no parameter rows.
        if(sensor is LinearSensor) {
          LinearSensor linearSensor=sensor as LinearSensor;
          // With unit "°C" the labels read "Intercept [°C]" and "Slope [(°C)/V]"; without a unit
          // they read "Intercept" and "Slope [1/V]".
          dataGridView1.Rows.Add("Intercept"+(String.IsNullOrEmpty(sensor.Unit) ? String.Empty : String.Format(" [{0}]",sensor.Unit)),linearSensor.Intercept);
          dataGridView1.Rows.Add("Slope"+(String.IsNullOrEmpty(sensor.Unit) ? " [1/V]" : String.Format(" [({0})/V]",sensor.Unit)),linearSensor.Slope);
        } else if(sensor is Thermistor) {
          Thermistor thermistor=sensor as Thermistor;
          dataGridView1.Rows.Add("Reference resistance [Ω]",thermistor.ReferenceResistance);
          dataGridView1.Rows.Add("B coefficient [K]",thermistor.Coefficient);
          dataGridView1.Rows.Add("Probe resistance [Ω]",thermistor.ProbeResistance);
        }
      }
    }

    protected void UpdateGraph() {
      // Plots the stored pairs as grey circles, then samples sensor.GetValue across their voltage
      // range as an orange line.
      Int32 count=Math.Min(voltageValues.Count,quantityValues.Count);
      Int32 curveCount=1024;
      // Starting at opposite extremes lets the first point set both bounds.
      Double minimumVoltage=Double.MaxValue;
      Double maximumVoltage=Double.MinValue;
      Double step;
      Curve calibrationCurve=new Curve(count);
      Curve completeCurve=new Curve(curveCount);

      graph.Curves.Clear();
      graph.AxisX.Title.Text="Voltage [V]";
      graph.AxisY.Title.Text=sensor!=null ? sensor.GetLabel() : String.Empty;

      for(Int32 i=0;i<count;i++) {
        calibrationCurve.Points.Add(voltageValues[i],quantityValues[i]);
        if(voltageValues[i]<minimumVoltage) minimumVoltage=voltageValues[i];
        if(voltageValues[i]>maximumVoltage) maximumVoltage=voltageValues[i];
      }
      // A line width of 0 leaves only the symbols visible for the measured points.
      calibrationCurve.Line.Width=0.0f;
      calibrationCurve.Symbol=Symbol.Circle;
      calibrationCurve.Symbol.Size=10.0f;
      calibrationCurve.Symbol.Border.Color=Color.Gray;
      graph.Curves.Add(calibrationCurve);

      if(count>1) {
        // Samples 1024 evenly spaced voltages; a range of 0 to 1.023 V gives a step of 0.001 V.
        // Equal voltages give a step of 0, so every sample lands at one voltage.
        step=(maximumVoltage-minimumVoltage)/(curveCount-1);
        for(Int32 i=0;i<curveCount;i++) completeCurve.Points.Add(minimumVoltage+i*step,sensor.GetValue(minimumVoltage+i*step));
        completeCurve.Symbol=null;
        completeCurve.Line.Width=3.0f;
        completeCurve.Line.Color=Color.DarkOrange;
        graph.Curves.Add(completeCurve);
      }
      graph.Refresh();
    }
    protected override void Dispose(bool disposing) {
      if(disposing && (components!=null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the fixed layout. The grid's Column1 and Column2 are replaced whenever
    /// SetDataGridView runs, and the three buttons are wired here to HandleClickEvents.
    /// </summary>
    private void InitializeComponent() {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SensorEditor));
      this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
      this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
      this.panel1 = new System.Windows.Forms.Panel();
      this.cancelButton = new System.Windows.Forms.Button();
      this.okButton = new System.Windows.Forms.Button();
      this.panel2 = new System.Windows.Forms.Panel();
      this.channelLabel = new System.Windows.Forms.Label();
      this.dataGridView1 = new System.Windows.Forms.DataGridView();
      this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.removePointButton = new System.Windows.Forms.Button();
      this.addPointButton = new System.Windows.Forms.Button();
      this.label2 = new System.Windows.Forms.Label();
      this.sensorControl1 = new SensorControl();
      this.modeComboBox = new System.Windows.Forms.ComboBox();
      this.label1 = new System.Windows.Forms.Label();
      this.graph = new NoiseGraph();
      this.tableLayoutPanel1.SuspendLayout();
      this.tableLayoutPanel2.SuspendLayout();
      this.panel1.SuspendLayout();
      this.panel2.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
      this.SuspendLayout();
      // 
      // tableLayoutPanel1
      // 
      this.tableLayoutPanel1.ColumnCount = 2;
      this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 250F));
      this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 1, 0);
      this.tableLayoutPanel1.Controls.Add(this.graph, 0, 0);
      this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
      this.tableLayoutPanel1.Name = "tableLayoutPanel1";
      this.tableLayoutPanel1.RowCount = 1;
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tableLayoutPanel1.Size = new System.Drawing.Size(626, 629);
      this.tableLayoutPanel1.TabIndex = 0;
      // 
      // tableLayoutPanel2
      // 
      this.tableLayoutPanel2.ColumnCount = 1;
      this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tableLayoutPanel2.Controls.Add(this.panel1, 0, 1);
      this.tableLayoutPanel2.Controls.Add(this.panel2, 0, 0);
      this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tableLayoutPanel2.Location = new System.Drawing.Point(379, 3);
      this.tableLayoutPanel2.Name = "tableLayoutPanel2";
      this.tableLayoutPanel2.RowCount = 2;
      this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
      this.tableLayoutPanel2.Size = new System.Drawing.Size(244, 623);
      this.tableLayoutPanel2.TabIndex = 0;
      // 
      // panel1
      // 
      this.panel1.Controls.Add(this.cancelButton);
      this.panel1.Controls.Add(this.okButton);
      this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panel1.Location = new System.Drawing.Point(3, 586);
      this.panel1.Name = "panel1";
      this.panel1.Size = new System.Drawing.Size(238, 34);
      this.panel1.TabIndex = 0;
      // 
      // cancelButton
      // 
      this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.cancelButton.Location = new System.Drawing.Point(156, 5);
      this.cancelButton.Name = "cancelButton";
      this.cancelButton.Size = new System.Drawing.Size(75, 23);
      this.cancelButton.TabIndex = 0;
      this.cancelButton.Text = "Cancel";
      this.cancelButton.UseVisualStyleBackColor = true;
      this.cancelButton.Click += new System.EventHandler(this.HandleClickEvents);
      // 
      // okButton
      // 
      this.okButton.Location = new System.Drawing.Point(16, 5);
      this.okButton.Name = "okButton";
      this.okButton.Size = new System.Drawing.Size(75, 23);
      this.okButton.TabIndex = 0;
      this.okButton.Text = "OK";
      this.okButton.UseVisualStyleBackColor = true;
      this.okButton.Click += new System.EventHandler(this.HandleClickEvents);
      // 
      // panel2
      // 
      this.panel2.Controls.Add(this.channelLabel);
      this.panel2.Controls.Add(this.dataGridView1);
      this.panel2.Controls.Add(this.removePointButton);
      this.panel2.Controls.Add(this.addPointButton);
      this.panel2.Controls.Add(this.label2);
      this.panel2.Controls.Add(this.sensorControl1);
      this.panel2.Controls.Add(this.modeComboBox);
      this.panel2.Controls.Add(this.label1);
      this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panel2.Location = new System.Drawing.Point(3, 3);
      this.panel2.Name = "panel2";
      this.panel2.Size = new System.Drawing.Size(238, 577);
      this.panel2.TabIndex = 1;
      // 
      // channelLabel
      // 
      this.channelLabel.Location = new System.Drawing.Point(56, 35);
      this.channelLabel.Name = "channelLabel";
      this.channelLabel.Size = new System.Drawing.Size(19, 23);
      this.channelLabel.TabIndex = 7;
      this.channelLabel.Text = "A";
      this.channelLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // dataGridView1
      // 
      this.dataGridView1.AllowUserToResizeColumns = false;
      this.dataGridView1.AllowUserToResizeRows = false;
      this.dataGridView1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2});
      this.dataGridView1.Location = new System.Drawing.Point(6, 323);
      this.dataGridView1.Name = "dataGridView1";
      this.dataGridView1.RowHeadersVisible = false;
      this.dataGridView1.Size = new System.Drawing.Size(226, 240);
      this.dataGridView1.TabIndex = 6;
      // 
      // Column1
      // 
      this.Column1.HeaderText = "Parameter";
      this.Column1.Name = "Column1";
      this.Column1.ReadOnly = true;
      this.Column1.Width = 150;
      // 
      // Column2
      // 
      this.Column2.HeaderText = "Value";
      this.Column2.Name = "Column2";
      // 
      // removePointButton
      // 
      this.removePointButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.removePointButton.Enabled = false;
      this.removePointButton.Location = new System.Drawing.Point(149, 294);
      this.removePointButton.Name = "removePointButton";
      this.removePointButton.Size = new System.Drawing.Size(82, 23);
      this.removePointButton.TabIndex = 5;
      this.removePointButton.Text = "Remove point";
      this.removePointButton.UseVisualStyleBackColor = true;
      this.removePointButton.Click += new System.EventHandler(this.HandleClickEvents);
      // 
      // addPointButton
      // 
      this.addPointButton.Enabled = false;
      this.addPointButton.Location = new System.Drawing.Point(5, 294);
      this.addPointButton.Name = "addPointButton";
      this.addPointButton.Size = new System.Drawing.Size(70, 23);
      this.addPointButton.TabIndex = 5;
      this.addPointButton.Text = "Add point";
      this.addPointButton.UseVisualStyleBackColor = true;
      this.addPointButton.Click += new System.EventHandler(this.HandleClickEvents);
      // 
      // label2
      // 
      this.label2.Location = new System.Drawing.Point(5, 9);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(45, 23);
      this.label2.TabIndex = 4;
      this.label2.Text = "Mode:";
      this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // sensorControl1
      // 
      this.sensorControl1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.sensorControl1.Location = new System.Drawing.Point(6, 61);
      this.sensorControl1.Name = "sensorControl1";
      this.sensorControl1.ReadOnly = false;
      this.sensorControl1.Sensor = null;
      this.sensorControl1.Size = new System.Drawing.Size(227, 227);
      this.sensorControl1.TabIndex = 2;
      // 
      // modeComboBox
      // 
      this.modeComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.modeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.modeComboBox.FormattingEnabled = true;
      this.modeComboBox.Items.AddRange(new object[] {
            "Calibrate",
            "Edit"});
      this.modeComboBox.Location = new System.Drawing.Point(56, 11);
      this.modeComboBox.Name = "modeComboBox";
      this.modeComboBox.Size = new System.Drawing.Size(176, 21);
      this.modeComboBox.TabIndex = 1;
      // 
      // label1
      // 
      this.label1.Enabled = false;
      this.label1.Location = new System.Drawing.Point(5, 35);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(52, 23);
      this.label1.TabIndex = 0;
      this.label1.Text = "Channel:";
      this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // graph
      // 
      this.graph.Dock = System.Windows.Forms.DockStyle.Fill;
      this.graph.Location = new System.Drawing.Point(3, 3);
      this.graph.Name = "graph";
      this.graph.Padding = new System.Windows.Forms.Padding(20);
      this.graph.ScaleFont = new System.Drawing.Font("Trebuchet MS", 12F);
      this.graph.Size = new System.Drawing.Size(370, 623);
      this.graph.TabIndex = 1;
      this.graph.LineSmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
      this.graph.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
      // 
      // SensorEditor
      // 
      this.AcceptButton = this.okButton;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.cancelButton;
      this.ClientSize = new System.Drawing.Size(626, 629);
      this.Controls.Add(this.tableLayoutPanel1);
      this.Name = "SensorEditor";
      this.Text = "Edit or calibrate sensor";
      this.tableLayoutPanel1.ResumeLayout(false);
      this.tableLayoutPanel2.ResumeLayout(false);
      this.panel1.ResumeLayout(false);
      this.panel2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
      this.ResumeLayout(false);

    }
  }
}
