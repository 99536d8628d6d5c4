using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using MiriVio;

namespace WSBSystem
{
    /// <summary>
    /// Sorts WSCard objects
    /// </summary>
    public class WSCardComparer : IComparer<WSCard>
    {
        #region Constructors and destructors
        ///<summary>
        /// Takes the direction, ascending or descending, of the sort.
        ///</summary>
        public WSCardComparer(ListSortDirection direction)
        {
            this.m_direction = direction;
        }
        public WSCardComparer()
        {
            WSSystem system = WSSystem.GetSystem();
            this.m_direction = (system == null) ? ListSortDirection.Ascending : system.ListSortDirection;
        }
        #endregion
        #region Public member methods
        /// <summary>
        ///  Compares WSCard objects.
        /// </summary>
        /// <param name="x">An WSCard.</param>
        /// <param name="y">An WSCard.</param>
        /// <returns>Less than 0 if x less than y, 0 if x = y, and greater than 0 if x greater than y.</returns>
        public int Compare(WSCard x, WSCard y)
        {
            if (x == null && y == null)
                return 0;
            else if (x == null)
                return -1;
            else if (y == null)
                return 1;
            else
            {
                if (this.m_direction == ListSortDirection.Ascending)
                    return x.CompareTo(y);
                else
                    return (-1) * x.CompareTo(y);
            }
        }
        #endregion
        #region Private members
        private readonly ListSortDirection m_direction;
        #endregion
    }

    /// <summary>
    /// Sorts WSCard objects.
    /// </summary>
    public class WSCardSorter : IComparer
    {
        #region Constructors and destructors
        ///<summary>
        /// Takes the direction, ascending or descending, of the sort.
        ///</summary>
        public WSCardSorter(ListSortDirection direction)
        {
            this.m_direction = direction;
        }

        #endregion
        #region Public member methods


        #region IComparer Members

        /// <summary>
        ///  Compares WSCard objects.
        /// </summary>
        /// <param name="x">A WSCard.</param>
        /// <param name="y">A WSCard.</param>
        /// <returns>Less than 0 if x less than y, 0 if x = y, and greater than 0 if x greater than y.</returns>
        public int Compare(object x, object y)
        {
            WSCard cardX = x as WSCard;
            WSCard cardY = y as WSCard;
            if (cardX != null && cardY != null)
            {
                if (this.m_direction == ListSortDirection.Ascending)
                    return cardX.CompareTo(cardY);
                else
                    return (-1) * cardX.CompareTo(cardY);
            }
            else
                throw new ArgumentException("WSCardSorter can only sort WSCard objects.");
        }
        #endregion
        #endregion
        #region Private members
        private readonly ListSortDirection m_direction;
        #endregion
    }
}
