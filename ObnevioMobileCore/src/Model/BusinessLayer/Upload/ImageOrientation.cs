/*
 * Mirrored values sit 4 above their plain direction, as RightMirrored 6 = Right 2 + 4;
 * Orientation_0 is 0 and the default.
 */
namespace Obnevio.Mobile.Core.Model.BusinessLayer.Upload
{
    public enum ImageOrientation
    {
        Orientation_0 = 0,
        Up = 1,
        Right = 2,
        Down = 3,
        Left = 4,
        UpMirrored = 5,
        RightMirrored = 6,
        DownMirrored = 7,
        LeftMirrored = 8,
    }
}
