/*
 * Orders two strings alphabetically, ignoring case; a null sorts before any string.
 */
using System.Collections.Generic;
using System.Security.Cryptography;

public class CompareStrings : IComparer<string>
{
    #region IComparer<string> Members

    public int Compare(string s1, string s2)
    {
        return string.Compare(s1, s2, true);
    }

    #endregion
}
