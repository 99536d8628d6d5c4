/*
 * Pairs a character-set ID with a name, which ToString returns.
 */
using System;

namespace WKernelObj
{
    public class WSCharSet
    {
        public WRECOG_CharSet uID;
        public String Name { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
