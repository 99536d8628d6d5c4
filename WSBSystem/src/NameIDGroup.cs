/*
 * Gathers distinct ID strings under a group name from name/ID pairs, then orders them by ID or by
 * how many names a caller-supplied dictionary maps each ID to; IDs can be removed one at a time or
 * as a set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WSBSystem
{
    internal struct NameIDPair
    {
        public string Name;
        public string ID;
        public NameIDPair(string name, string id)
        {
            this.Name = name;
            this.ID = id;
        }
    }

    internal class NameIDGroup
    {
        public string Name;
        public List<string> vID = new List<string>();
        public void Add(NameIDPair aPair)
        {
            // Only the pair's ID is kept and its Name is ignored, so repeats are skipped and vID
            // stays duplicate-free when filled through Add.
            if (!vID.Contains(aPair.ID))
                vID.Add(aPair.ID);
        }
        public void AddRange(List<NameIDPair> l)
        {
            foreach (NameIDPair d in l)
            {
                this.Add(d);
            }
        }
        public void SortByID()
        {
            vID.Sort();
        }
        public void SortByNameCountAndID(Dictionary < string, List<string>> dtName)
        {
            if (String.IsNullOrEmpty(Name))
            {
                vID.Sort();
                return;
            }
            vID.Sort((x, y) =>
            {
                // 排序优先权
                // 1 商品名匹配项多的排序优先
                // 2 商品ID小的排序优先
                List<string> vNameX, vNameY;
                // Every ID in vID must be a key in dtName, or the indexer throws
                // KeyNotFoundException.
                vNameX = dtName[x];
                vNameY = dtName[y];
                int countX = vNameX.Count, countY = vNameY.Count;
                if (countX == countY)
                {
                    return x.CompareTo(y);
                }
                else
                {
                    // Negated so that larger counts sort first: with counts 3 and 1, this returns
                    // -1, placing x ahead.
                    return -countX.CompareTo(countY);
                }
            });
        }
        public void RemoveID(string id)
        {
            vID.RemoveAll(x => x == id);
        }
        internal void RemoveID(List<string> duplicatedID)
        {
            // Except builds a new list, so any earlier reference to vID no longer sees changes.
            vID = vID.Except(duplicatedID).ToList();
        }
    }
}
