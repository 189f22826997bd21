// Stands in for MvvmCross 6.4: MvvmCross.Plugin.Location.MvxCoordinates (namespace MvvmCross.Plugin.Location).
namespace MvvmCross.Plugin.Location
{
    public class MvxCoordinates
    {
        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public double? Altitude { get; set; }

        public double? Accuracy { get; set; }

        public double? AltitudeAccuracy { get; set; }

        public double? Heading { get; set; }

        public double? HeadingAccuracy { get; set; }

        public double? Speed { get; set; }
    }
}
