/*
 * Compares two contact URIs segment by segment, ignoring segments 4 and 6, so URIs that differ
 * only there count as identical.
 */
using System;
using System.Security.Cryptography;

namespace GoogleContactPlugin.GoogleContactUtility
{
    class Utility
    {
        public Utility()
        {
        }


        public void DebugMessage(string in_Message)
        {
        }

        public bool IsGoogleContactURIIdentical(Uri uri1, Uri uri2)
        {

            bool bResult = true;
            // The loop runs over uri1's segments: uri2 needs at least as many, or the index fails;
            // extra segments in uri2 are ignored.
            for (int i = 0; i < uri1.Segments.Length; i++)
            {
                string sz1 = uri1.Segments[i];
                string sz2 = uri2.Segments[i];
                if (i == 4 || i == 6) continue;
                if (sz1.Equals(sz2) == false) bResult = false;
            }
            return bResult;

        }
    }
}
