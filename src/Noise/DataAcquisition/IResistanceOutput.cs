/*
 * Exposes a read-only characteristic resistance plus a settable reference-resistor flag, reference
 * voltage and voltage divider.
 */
using System.Diagnostics.CodeAnalysis;

namespace Noise.DataAcquisition
{
    public interface IResistanceOutput
    {
        double CharacteristicResistance { get; }
        bool HasReferenceResistor { get; set; }
        double ReferenceVoltage { get; set; }
        VoltageDivider VoltageDivider { get; set; }
    }
}
