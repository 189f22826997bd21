/*
 * Upload rotation choices: None, Left, Right, Flip or Auto.
 */
namespace Obnevio.Mobile.Core.ViewModel.Upload
{
    public enum RotateState
    {
        None,
        Left,
        Right,
        Flip,
        Auto
    }
}
