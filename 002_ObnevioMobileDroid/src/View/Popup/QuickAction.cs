namespace Obnevio.Mobile.Droid.View.Popup
{
    /// <summary>
    /// Values start at 1 rather than 0.
    /// </summary>
    public enum QuickActionAnimationStyle
    {
        GrowLeft = 1,
        GrowRight = 2,
        GrowFromCenter = 3,
        Reflect = 4,
        Auto = 5
    }

    public enum QuickActionLayout
    {
        Horizontal,
        Vertical
    }
}
