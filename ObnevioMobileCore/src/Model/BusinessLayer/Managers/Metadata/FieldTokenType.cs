/*
 * Enumerates field token kinds with explicit numbers running 0 through 16 without gaps; being 0,
 * Count is what default(FieldTokenType) yields.
 */
namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Metadata
{
    public enum FieldTokenType
    {
        Count = 0,
        GCount = 1,
        Username = 2,
        Name = 3,
        Id = 4,
        ParentId = 5,
        ParentName = 6,
        Parent = 7,
        Date = 8,
        Time = 9,
        DateTime = 10,
        FileName = 11,
        FileExtension = 12,
        FileModified = 13,
        GeoLocation = 14,
        DeviceName = 15,
        OperatingSystem = 16,
    }
}
