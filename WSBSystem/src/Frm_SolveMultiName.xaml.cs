/*
 * Groups IDs that share a name and holds card collections used when resolving duplicate names.
 * NameIDGroupList collects name/ID pairs through AddNameIDPair into a name-keyed, ordinally sorted
 * dictionary of ID sets. GenerateGroupList then turns each name with more than one ID into a
 * NameIDGroup, sorted with a name-count dictionary. updateDtGroup records search matches, and
 * RemoveDuplicatedID passes those recorded IDs to each group's RemoveID. WSCardGroup keeps cards
 * unique by CardID, and CompareCard orders entries by case-insensitive target string with empty
 * strings first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using MiriVio;
using Microsoft.VisualBasic;

namespace WSBSystem
{
    class NameIDGroupList
    {
        // search Result, Name<Group of ID>
        public List<NameIDGroup> vNameIDGroup = new List<NameIDGroup>();
        /// <summary>
        /// On the first match for a name, this stores both the base and the target ID; later
        /// matches append only the target, so a list can hold an ID more than once.
        /// </summary>
        public SortedDictionary<string, List<string>> dtSearchResultGroup = new SortedDictionary<string, List<string>>(StringComparer.Ordinal);
        // NameID Dictionary, Name<HashSet of ID>

        SortedDictionary<string, HashSet<string>> dtNameIDGroup = new SortedDictionary<string, HashSet<string>>(StringComparer.Ordinal);

        // Add new NameID Pair
        public void AddNameIDPair(NameIDPair aPair)
        {
            // In order to avoid sorting the empty string, set all empty string to Chinese "无"
            if (string.IsNullOrEmpty(aPair.Name)) aPair.Name = "无";
            // The HashSet drops a repeated ID under one name, so ("A","1"), ("A","1"), ("A","2")
            // leaves A → {1, 2}.
            if (dtNameIDGroup.ContainsKey(aPair.Name))
            {
                dtNameIDGroup[aPair.Name].Add(aPair.ID);
            }
            else
            {
                dtNameIDGroup.Add(aPair.Name, new HashSet<string>() { aPair.ID });
            }

        }

        /// <summary>
        /// Groups are appended in ordinal name order and the list is never cleared, so each call
        /// adds its groups after any already present.
        /// </summary>
        public void GenerateGroupList(Dictionary<string, List<string>> dtName)
        {
            // Convert the SortedDictionary to list
            List<string> lName = dtNameIDGroup.Keys.ToList();
            foreach (var pair in dtNameIDGroup.Keys)
            {

                NameIDGroup aNameIDGroup = new NameIDGroup();

                // Get a group List<string> of same Name string
                aNameIDGroup.Name = pair;
                // HashSet enumeration order is not defined, so the next step's sort is what fixes
                // the ID order.
                aNameIDGroup.vID = dtNameIDGroup[pair].ToList();

                // If count of Group count > 1, we will add this group to result list
                if (aNameIDGroup.vID.Count > 1)
                {
                    // Sort by the number of the name
                    aNameIDGroup.SortByNameCountAndID(dtName);
                    vNameIDGroup.Add(aNameIDGroup);
                }
            }
        }

        /// <summary>
        /// Every ID placed into a search group is also pushed to duplicatedID, which is the list
        /// later handed to RemoveDuplicatedID.
        /// </summary>
        public void updateDtGroup(string baseID, string targetID, string name, ref List<string> duplicatedID)
        {
            // update the search result group by adding new found ID to the Group Name
            if (dtSearchResultGroup.ContainsKey(name))
            {
                dtSearchResultGroup[name].Add(targetID);
                duplicatedID.Add(targetID);
            }
            else
            {
                dtSearchResultGroup.Add(name, new List<string>() { baseID, targetID });
                duplicatedID.Add(baseID);
                duplicatedID.Add(targetID);
            }
        }

        public void RemoveDuplicatedID(List<string> duplicatedID)
        {
            for (int n = 0; n < vNameIDGroup.Count; n++)
            {
                vNameIDGroup[n].RemoveID(duplicatedID);
            }
        }
    }

    public class WSCardGroup
    {
        public List<WSCard> vCard;
        public string sortName;

        public WSCardGroup()
        {
            vCard = new List<WSCard>();
        }

        public int Count
        {
            get
            {
                return vCard.Count;
            }
        }

        /// <summary>
        /// Uniqueness is by CardID through a linear scan, so a different object with an existing
        /// CardID is silently skipped, while Remove and Contains rely on the list's own equality
        /// test.
        /// </summary>
        public void Add(WSCard aCard)
        {
            bool exists = false;
            foreach (WSCard card in vCard)
            {
                if (card.CardID == aCard.CardID)
                {
                    exists = true;
                    break;
                }
            }
            if (!exists)
                vCard.Add(aCard);
        }

        public void Remove(WSCard aCard)
        {
            vCard.Remove(aCard);
        }

        public void RemoveAt(int index)
        {
            vCard.RemoveAt(index);
        }

        public bool Contains(WSCard aCard)
        {
            return vCard.Contains(aCard);
        }

        // Indexer, returns null past the end of the list.
        public WSCard this[int index]
        {
            get
            {
                // Only the upper bound is checked; a negative index still reaches the list and
                // throws.
                if (index < vCard.Count)
                    return vCard[index];
                else
                    return null;
            }
        }

        public void SortByTime()
        {
            vCard.Sort((x, y) => {
                // Negating the comparison puts the newest LastModifytime first, and equal times
                // fall back to ascending CardID; times 5 and 9 give the card with 9 first.
                int result = -x.LastModifytime.CompareTo(y.LastModifytime);
                if (result == 0)
                    result = x.CardID.CompareTo(y.CardID);
                return result;
            });
        }
    }

    public class CompareCard : IComparable
    {
        public string TargetString;
        public string CardID;
        public bool IsTheSame;
        public WSCard targetWSCard;
        public int CompareTo(object obj)
        {
            string src = "";
            string dest = "";
            CompareCard compareCard = obj as CompareCard;
            if (compareCard != null)
            {
                src = this.TargetString;
                dest = compareCard.TargetString;
                // Two empty strings compare equal, and an empty string sorts before any non-empty
                // one.
                if (string.IsNullOrEmpty(dest))
                    return string.IsNullOrEmpty(src) ? 0 : 1;
                if (string.IsNullOrEmpty(src))
                    return -1;
                // Ignore case sensitive
                src = src.ToLower();
                dest = dest.ToLower();
                // Both sides are lowercased first, then compared with the culture-sensitive
                // string.Compare.
                return string.Compare(src, dest);
            }
            else
            {
                // Any object that is not a CompareCard, null included, makes this instance compare
                // as greater.
                return 1;
            }

        }
    }
}
