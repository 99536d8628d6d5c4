using System;

namespace ForceWrapper
{
    /// <summary>
    /// Logger writes a message when its level is at or below the level read from the registry,
    /// so the levels run from the most to the least important. Off means no level is set yet;
    /// with none set, Logger uses Info.
    /// </summary>
    internal enum LOG_LEVEL
    {
        Off = 0,
        Error,
        LL_SERIOUS_ERROR,
        Info,
        LL_SUB_FUNC,
        LL_NORMAL_LOG,
        LL_TRACE_LOG,
    }

    /// <summary>
    /// Outcome of a data call. Apart from OK and Unknown each value is the HTTP status it stands
    /// for, since TryParseError casts a response's status code to this type.
    /// </summary>
    public enum ForceError
    {
        Unknown = 0,
        OK = 200,
        NotModified = 304,
        BadRequest = 400,
        Unauthorized = 401,
        Forbidden = 403,
        NotFound = 404,
        NotAllowed = 405,
        Timeout = 408,
        Unsupported = 415,
        InternalError = 500,
        ServiceUnavailable = 503,
    }

    public enum LoginResponce
    {
        Success,
        UnsupportedIE,
        UserCancelled,
        InvalidClientID,
        InvalidGrant,
        InactiveUser,
        InactiveOrg,
        Unsupported,
        RateLimitExceeded,
        InvalidClient,
        UnknownError,
    }

    [Flags]
    public enum SupportedObject
    {
        None = 0,
        Account = 1,
        Contact = 2,
        Lead = 4,
        All = Account | Contact | Lead,
    }
}
