/*
 * Stand-in for the Salesforce REST client's exceptions (Salesforce.Common), which no registry
 * serves.
 */
using System;
using System.Net;
using Salesforce.Common.Models.Json;

namespace Salesforce.Common
{
    public class ForceException : Exception
    {
        public Error Error { get; }
        public HttpStatusCode HttpStatusCode { get; }

        public ForceException(Error error, string description, HttpStatusCode status = HttpStatusCode.BadRequest)
            : base(description)
        {
            Error = error;
            HttpStatusCode = status;
        }

        /// <summary>
        /// Takes an error code as a server writes it, such as "invalid_grant".
        /// </summary>
        public ForceException(string error, string description)
            : this(Parse(error), description)
        {
        }

        internal static Error Parse(string error)
        {
            return Enum.TryParse(error?.Replace("_", ""), true, out Error value) ? value : Error.ProcessingError;
        }
    }

    public class ForceAuthException : Exception
    {
        public Error Error { get; }

        public ForceAuthException(Error error, string description)
            : base(description)
        {
            Error = error;
        }
    }
}
