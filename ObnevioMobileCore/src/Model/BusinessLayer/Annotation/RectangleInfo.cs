namespace Obnevio.Mobile.Core.Model.BusinessLayer.Annotation
{
    /// <summary>
    /// A rectangle of an annotation in page image coordinates, given by its four edges; Width and
    /// Height are derived from them.
    /// </summary>
    public class RectangleInfo
    {
        public RectangleInfo()
        {
        }

        public RectangleInfo(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public int Left { get; set; }

        public int Top { get; set; }

        public int Right { get; set; }

        public int Bottom { get; set; }

        public int Width
        {
            get { return Right - Left; }
        }

        public int Height
        {
            get { return Bottom - Top; }
        }
    }
}
