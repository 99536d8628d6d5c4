/*
 * Holds one set of search criteria: three field selections with their texts, three category
 * selections, a time choice with two dates, and flags for how fields and categories are joined.
 */
using System;
using System.Windows.Controls;
using System.Windows.Ink;

using WSBSystem;
namespace WSAUtilityUI
{
    public class SearchCondiction
    {
        public int Field1Index { get; set; }
        public int Field2Index { get; set; }
        public int Field3Index { get; set; }
        public string szField1 { get; set; }
        public string szField2 { get; set; }
        public string szField3 { get; set; }
        public bool bFieldAnd { get; set; }
        public int Cate1Index { get; set; }
        public int Cate2Index { get; set; }
        public int Cate3Index { get; set; }
        public bool bCateAnd { get; set; }
        public int TimeIndex { get; set; }
        public DateTime Date1 { get; set; }
        public DateTime Date2 { get; set; }
        /// <summary>
        /// Field indexes default to 1, 3 and 4 with empty texts and both join flags true; category
        /// and time indexes stay 0 and both dates stay DateTime.MinValue.
        /// </summary>
        public SearchCondiction()
        {
            this.Field1Index = 1;
            this.Field2Index = 3;
            this.Field3Index = 4;
            this.szField1 = "";
            this.szField2 = "";
            this.szField3 = "";
            this.bFieldAnd = true;

            this.bCateAnd = true;
        }
        /// <summary>
        /// Stores this object as the current project's "SearchCondiction" setting. With no system
        /// or no open project, nothing is saved and no error is raised.
        /// </summary>
        public void Init()
        {
            if (WSSystem.GetSystem() != null)
            {
                if( WSSystem.GetSystem().GetCurrProject() != null)
                {
                    WSSystem.GetSystem().GetCurrProject().SetSettingValue<SearchCondiction>("SearchCondiction", this);
                }
            }
        }
    }
}
