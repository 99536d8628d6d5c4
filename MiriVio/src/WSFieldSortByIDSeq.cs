using System.Collections.Generic;

namespace MiriVio
{
    internal class WSFieldSortByIDSeq : IComparer<WSField>
    {
        public int Compare(WSField x, WSField y)
        {
            if (x.GetSeq() < y.GetSeq())
            {
                return -1;
            }
            else if (x.GetSeq() > y.GetSeq())
            {
                return 1;
            }
            return 0;
        }
    }


}
