/*
 * Pairs a category's display name with its ID so that lists of categories can be sorted by name
 * through the non-generic IComparable.
 */
using System;
using System.Windows;

namespace WSAUtilityUI
{
    /// <summary>
    /// カテゴリを管理するクラス(並べ替えを行うためにIComparableの通知を受けるように設定しておく)
    /// </summary>
    internal class WSCategory : IComparable
    {
        public string CategoryName;
        public string CategoryID;

        public WSCategory(string strCategoryName, string strCategoryID)
        {
            CategoryName = strCategoryName;
            CategoryID = strCategoryID;
        }
        public int CompareTo(object obj)
        {
            WSCategory category = obj as WSCategory;
            // Comparing with null or a non-WSCategory throws ArgumentException; otherwise order
            // follows the culture-sensitive string.CompareTo on the names.
            if (category != null)
                return this.CategoryName.CompareTo(category.CategoryName);
            else
                throw new ArgumentException("Object is invalid");
        }
    }
}
