/*
 * Declares a scale of Count double values, named and with a unit, beginning at StartValue and
 * readable by index or as a whole array, and it can clone itself. EndValue, Increment and
 * IsLogarithmic offer only getters here.
 */
using RennoVex.Core;

namespace RennoVex.SignalAnalysis
{
    public interface IScale : IXmlConvertible
    {
        int Count
        {
            get;
            set;
        }
        string Name
        {
            get;
            set;
        }
        string Unit
        {
            get;
            set;
        }
        double StartValue
        {
            get;
            set;
        }
        /// <summary>
        /// Unlike StartValue, callers cannot set this through the interface.
        /// </summary>
        double EndValue
        {
            get;
        }
        double Increment
        {
            get;
        }
        double this[int index]
        {
            get;
        }
        double[] GetValues();
        bool IsLogarithmic
        {
            get;
        }

        IScale Clone();


    }
}
