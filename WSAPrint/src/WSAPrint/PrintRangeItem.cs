using System;

namespace WSAPrint
{
    /// <summary>
    /// Class PrintRangeItem.
    /// </summary>
    public class PrintRangeItem
    {
        private Sel_Range m_RangeID;
        private string m_strName;

        /// <summary>
        /// Initializes a new instance of the <see cref="PrintRangeItem" /> class.
        /// </summary>
        /// <param name="Name">The name.</param>
        /// <param name="rangeID">The range identifier.</param>
        public PrintRangeItem(string Name, Sel_Range rangeID)
        {
            m_strName = Name;
            m_RangeID = rangeID;
        }
        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get { return m_strName; }
        }
        /// <summary>
        /// Gets the range.
        /// </summary>
        /// <value>The range.</value>
        public Sel_Range Range
        {
            get { return m_RangeID; }
        }
        /// <summary>
        /// Converts to string.
        /// </summary>
        /// <returns>System.String.</returns>
        public override string ToString()
        {
            return m_strName;
        }
    }
}
