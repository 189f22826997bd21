/*
 * Lists field data types numbered 0 through 9 in sequence; FIELD_TYPE_UNKNOWN is 0, so an
 * uninitialized FieldType reads as unknown.
 */
namespace Obnevio.Mobile.Core.Model.BusinessLayer.Metadata
{
    public enum FieldType
    {
        FIELD_TYPE_UNKNOWN = 0,

        FIELD_TYPE_STRING = 1,

        FIELD_TYPE_LIST = 2,

        FIELD_TYPE_NUMBER = 3,

        FIELD_TYPE_LONG = 4,

        FIELD_TYPE_SHORT = 5,

        FIELD_TYPE_DATE = 6,

        FIELD_TYPE_DATETIME = 7,

        FIELD_TYPE_TIME = 8,

        FIELD_TYPE_BLOB = 9,
    }
}
