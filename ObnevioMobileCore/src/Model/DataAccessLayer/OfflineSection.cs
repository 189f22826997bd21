/*
 * File is explicitly 0, and Form follows implicitly as 1.
 */
namespace Obnevio.Mobile.Core.Model.DataAccessLayer
{
    public enum OfflineSection
    {
        File = 0,
        Form
    }
}
