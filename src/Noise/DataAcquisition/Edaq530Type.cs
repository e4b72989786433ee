namespace Noise.DataAcquisition
{
  /// <summary>
  /// Device type -> 530a, 530b, 530c
  /// </summary>
  public class Edaq530Type
  {
    #region Fields

    protected double minVoltage;
    protected double maxVoltage;
    protected bool hasPhotosensor;
    protected bool hasResistanceOutput;
    protected bool hasDifferentialMode;
    protected bool hasWheatstoneMode;
    /// <summary>
    /// Ids 0, 1 and 2 are used by A, B and C in that order.
    /// </summary>
    protected int id;

    #endregion

    #region Constructors

    /// <summary>
    /// Protected, so instances come only from A, B, C or a subclass; with no public setters, values
    /// stay fixed after construction.
    /// </summary>
    protected Edaq530Type(int id, 
      double minVoltage, 
      double maxVoltage, 
      bool hasPhotosensor, 
      bool hasResistanceOutput, 
      bool hasDifferentialMode, 
      bool hasWheatstoneMode)
    {
      this.id = id;
      this.minVoltage = minVoltage;
      this.maxVoltage = maxVoltage;
      this.hasPhotosensor = hasPhotosensor;
      this.hasResistanceOutput = hasResistanceOutput;
      this.hasDifferentialMode = hasDifferentialMode;
      this.hasWheatstoneMode = hasWheatstoneMode;
    }

    #endregion

    #region Public members

    /// <summary>
    /// An ID identifying the device type.
    /// </summary>
    public int Id
    {
      get { return id; }
    }

    /// <summary>
    /// Voltage output at zero signal.
    /// </summary>
    public double MinVoltage
    {
      get { return minVoltage; }
    }

    /// <summary>
    /// Voltage output at maximum signal.
    /// </summary>
    public double MaxVoltage
    {
      get { return maxVoltage; }
    }

    /// <summary>
    /// Indicates if this device has a photosensor.
    /// </summary>
    public bool HasPhotosensor
    {
      get { return hasPhotosensor; }
    }

    /// <summary>
    /// Indicates if this device has a resistance output.
    /// </summary>
    public bool HasResistanceOutput
    {
      get { return hasResistanceOutput; }
    }

    /// <summary>
    /// Indicates if this device supports differential mode.
    /// </summary>
    public bool HasDifferentialMode
    {
      get { return hasDifferentialMode; }
    }

    /// <summary>
    /// Indicates if this device supports Wheatstone mode.
    /// </summary>
    public bool HasWheatstoneMode
    {
      get { return hasWheatstoneMode; }
    }

    #endregion

    #region Predefined versions

    /// <summary>
    /// Each read builds a new instance, so two reads of A are different references; compare Id
    /// instead.
    /// </summary>
    public static Edaq530Type A
    {
      get { return new Edaq530Type(0, 0, 5, false, false, false, false); }
    }

    public static Edaq530Type B
    {
      // B has the same features as A, but its output spans 0 to 3.3 V instead of 0 to 5 V.
      get { return new Edaq530Type(1, 0, 3.3, false, false, false, false); }
    }

    public static Edaq530Type C
    {
      // Only C enables all four optional features.
      get { return new Edaq530Type(2, 0, 3.3, true, true, true, true); }
    }

    #endregion
  }
}
