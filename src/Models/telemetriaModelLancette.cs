/*
 * Holds one named reading with its value and unit, set through the only constructor.
 */
namespace Zennelix.Models
{
    public class telemetriaModelLancette
    {
        public string parametroTelemetria { get; set; }
        public double valore { get; set; }
        public string uom { get; set; }

        /// <summary>
        /// No parameterless constructor exists, so every instance must be created with all three
        /// values.
        /// </summary>
        public telemetriaModelLancette(string parTel,double val,string unitOfMeasure)
        {
            this.parametroTelemetria = parTel;
            this.valore = val;
            this.uom = unitOfMeasure;
        }

    }
}
