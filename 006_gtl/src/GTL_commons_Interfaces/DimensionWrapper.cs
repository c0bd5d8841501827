/*
 * Pairs a float with a unit and converts it to pixels at the DPI that GTLGraphView.getDPI reports;
 * cleanup drops event subscribers.
 */
namespace GTL_commons_Interfaces
{
    // A value with its unit; points and inches convert to pixels at the platform DPI.
    public class DimensionWrapper : IDimension
    {
        public DimensionWrapper(float value, DimensionUnit unit)
        {
            this.value = value;
            this.unit = unit;
        }

        public DimensionUnit unit { get; set; }
        public float value { get; set; }

        public float asPixels()
        {
            switch (unit)
            {
                // A point is a seventy-second of an inch: 12 points at 96 DPI give 16 pixels.
                case DimensionUnit.POINTS: return value * GTLGraphView.getDPI() / 72.0f;
                case DimensionUnit.INCHES: return value * GTLGraphView.getDPI();
                // Pixels and any other unit are returned unchanged.
                default: return value;
            }
        }

        public event EventCallbackDelegate All;

        public void cleanup()
        {
            All = null;
        }

        public string getNameStringForEventType(int type)
        {
            return type.ToString();
        }
    }
}
