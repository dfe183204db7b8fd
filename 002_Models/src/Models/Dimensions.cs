/*
 * Length, width and height as strings, plus a UnitOfMeasurements code.
 */
namespace Models
{
    public class Dimensions
    {
        public UnitOfMeasurements UnitOfMeasurement { get; set; }
        public string Length { get; set; }
        public string Width { get; set; }
        public string Height { get; set; }
    }
}
