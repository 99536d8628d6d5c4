using System.Collections.Generic;
using MiriVio;

namespace WCSQLDB
{
    /// <summary>A label with the special categories that OpenDB makes sure the database holds.</summary>
    public class DBLabel : List<WCSpecCategory>
    {
        public WCLabelID LabelID { get; private set; }

        public DBLabel(WCLabelID nLabelID)
        {
            LabelID = nLabelID;
        }
    }
}
