/*
 * Shared base for record types. It holds the record Id and the created and last-modified
 * timestamps, exposes UTC views of those timestamps, and requires each subclass to supply a copy
 * that leaves Id unset.
 */
using System;

namespace ForceWrapper
{
    public abstract class ForceObject
    {
        public string Id { get; set; }


        public DateTime? CreatedDate { get; set; }

        /// <summary>
        /// ToUniversalTime converts a Local or Unspecified value as if it were local time and
        /// returns a Utc value unchanged; null stays null.
        /// </summary>
        public DateTime? CreatedDateUTC
        {
            get
            {
                if (CreatedDate == null)
                    return null;
                return ((DateTime)CreatedDate).ToUniversalTime();
            }
        }

        public DateTime? LastModifiedDate { get; set; }

        public DateTime? LastModifiedDateUTC
        {
            get
            {
                if (LastModifiedDate == null)
                    return null;
                return ((DateTime)LastModifiedDate).ToUniversalTime();
            }
        }

        public abstract ForceObject CloneWithoutID();

        protected ForceObject()
        {
        }

        protected ForceObject(ForceObject copyThis) : this()
        {
        }

    }
}
