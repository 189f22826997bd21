namespace Obnevio.Mobile.Core.Util
{
    /// <summary>
    /// An axis-aligned rectangle given by its top-left corner and its size, in image or page
    /// units.
    /// </summary>
    public class Rectangle
    {
        public Rectangle()
        {
        }

        public Rectangle(float x, float y, float width, float height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public float X { get; set; }

        public float Y { get; set; }

        public float Width { get; set; }

        public float Height { get; set; }

        public float Left => X;

        public float Top => Y;

        public float Right => X + Width;

        public float Bottom => Y + Height;
    }
}
