/*
 * Groups two enumerations under one static class: the kinds of value a field can hold, and status
 * codes running from Success = 1 to 7.
 */
using System;

namespace WSBSystem
{
    public static class ActCommmon
    {
    public enum FieldType
    {
        String,
        DateTime,
        Boolean,
        Int32,
        Currency,
        ByteArray
    };

    public enum eStatusMsg
    {
        Success = 1,
        AP_NotFound = 2,
        Wrong_ID_PW = 3,
        Other_Error = 4,
        InsufficientPermissions = 5,
        Path_Not_Found = 6,
        DoNet_TooLow = 7,
    };
    }
}
