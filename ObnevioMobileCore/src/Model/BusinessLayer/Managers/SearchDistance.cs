/*
 * Holds a distance as a number and a unit, formats it for display and converts it to meters.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers
{
    public class SearchDistance
    {
        public double Number { get; set; }
        public DistanceUnit Unit { get; set; }

        public override string ToString()
        {
            // Shows at most two decimals: 1.256 in Kilometer gives "1.26 Kilometer".
            return string.Format("{0:0.##} {1}", Number, Unit);
        }

        public double ToMeter()
        {
            switch (Unit)
            {
                case DistanceUnit.Meter:
                    return Number;
                case DistanceUnit.Kilometer:
                    return 1000 * Number;
                case DistanceUnit.Mile:
                    return 1609.34 * Number;
                // Any unit not listed is treated as meters.
                default:
                    return Number;
            }
        }
    }
}
