namespace Obnevio.Mobile.Core.Model.BusinessLayer.Annotation
{
    /// <summary>
    /// Where the pointer of a callout leaves its box, seen from the box; Wrong when the focus point
    /// lies inside the box.
    /// </summary>
    public enum CalloutBasePoint
    {
        Up,
        Down,
        Left,
        Right,
        UpLeft,
        UpRight,
        DownLeft,
        DownRight,
        Wrong
    }
}
