/*
 * Orders integers: the sign of their difference gives their order.
 */
using System.Collections.Generic;
using System.Security.Cryptography;

public class CompareIntegers : IComparer<int>
{
    #region IComparer<int> Members

    public int Compare(int i1, int i2)
    {
        return i1 - i2;
    }

    #endregion
}
