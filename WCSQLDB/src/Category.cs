using System;

namespace WCSQLDB
{
    /// <summary>One row of the Category table. ParentID is empty for a label's root.</summary>
    public class Category
    {
        public string CategoryID { get; set; }
        public string CategoryName { get; set; }
        public string ParentID { get; set; }
        public int LabelID { get; set; }
        public DateTime CreateTime { get; set; }
        public DateTime ModifyTime { get; set; }

        public Category()
        {
        }

        public Category(string strCategoryID, string strCategoryName)
        {
            CategoryID = strCategoryID;
            CategoryName = strCategoryName;
        }
    }
}
