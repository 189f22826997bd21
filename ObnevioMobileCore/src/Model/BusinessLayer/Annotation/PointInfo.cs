namespace Obnevio.Mobile.Core.Model.BusinessLayer.Annotation
{
    /// <summary>
    /// A point of an annotation in page image coordinates.
    /// </summary>
    public class PointInfo
    {
        public PointInfo()
        {
        }

        public PointInfo(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; set; }

        public int Y { get; set; }
    }
}
