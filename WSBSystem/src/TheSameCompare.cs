/*
 * Finds groups of likely duplicate cards among the current project's non-deleted cards on a
 * BackgroundWorker, then publishes them to the global card collection. begin() wires the worker
 * and starts DoWork. DoWork loads the cards and indexes each card's name keys, e-mails, phones and
 * companies. A NameIDGroupList buckets card IDs by name key, and pairs inside each bucket are then
 * confirmed by shared contact data. Confirmed groups become WSCardGroup objects in GroupedCards,
 * and their cards are copied into parallel duplicate and brush lists, with every card after the
 * first checked. Progress moves through fixed bands and reaches the caller through
 * DuplicatedCompareDelegate, while the static isDuplicated applies a similar test to one pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.ComponentModel;
using System.Windows.Media;
using WSBUtility;
using MiriVio;
using WCSQLDB;

namespace WSBSystem
{
    /// <summary>
    /// One instance drives one run; the constructor sets the worker, the flags and the brushes, and
    /// the worker handlers read them.
    /// </summary>
    public class TheSameCompare
    {
        /// <summary>
        /// Receives progress from 0 to 100. ProgressChanged and RunWorkerCompleted call it, and
        /// BackgroundWorker raises both on the context that called RunWorkerAsync, so a WPF caller
        /// gets it on the UI thread. When it is null, progress is not reported.
        /// </summary>
        public theSameCompareDelegate DuplicatedCompareDelegate = null;
        public delegate void theSameCompareDelegate(uint uPercentage);

        /// <summary>
        /// When true, only name keys decide a match, and cards with no name entry are left out of
        /// the search.
        /// </summary>
        bool m_bCompareNameOnly = false;
        Guid m_DBid = Guid.Empty;
        List<WSCardGroup> m_vGCard = new List<WSCardGroup>();
        BackgroundWorker m_CompareBackWorker = null;

        /// <summary>
        /// Holds exactly two colours. Group colour indexes come from getRandomNum modulo this
        /// count, so adding a brush changes the colour cycle.
        /// </summary>
        List<System.Windows.Media.Brush> m_vBrush = new List<Brush>();
        /// <summary>
        /// Passed unchanged to NotifyShowDuplicatedResult when the run completes.
        /// </summary>
        DuplicateResultBarType m_DuplicateResultBarType = DuplicateResultBarType.None;

        /// <summary>
        /// Both arguments default to a full comparison with no result bar type. The worker is
        /// created here, but only begin() wires and starts it.
        /// </summary>
        public TheSameCompare(bool bCompareName = false, DuplicateResultBarType tType = DuplicateResultBarType.None)
        {
            m_bCompareNameOnly = bCompareName;
            m_DuplicateResultBarType = tType;

            m_CompareBackWorker = new System.ComponentModel.BackgroundWorker();

            // Two opaque colours; consecutive groups alternate between them.
            SolidColorBrush c1 = new SolidColorBrush();
            c1.Color = System.Windows.Media.Color.FromArgb(255, 124, 89, 177);
            m_vBrush.Add(c1);

            SolidColorBrush c2 = new SolidColorBrush();
            c2.Color = System.Windows.Media.Color.FromArgb(255, 143, 85, 73);
            m_vBrush.Add(c2);

            m_vGCard.Clear();
        }

        /// <summary>
        /// Starts the search asynchronously and returns true at once. False means there is no
        /// system object, or no database or current project; only the second case is logged.
        /// </summary>
        public bool begin()
        {
            bool bRet = false;
            if (WSSystem.GetSystem() != null)
            {
                if (WSSystem.GetSystem().GetDB() != null && WSSystem.GetSystem().GetCurrProject() != null)
                {
                    m_CompareBackWorker.DoWork += new DoWorkEventHandler(m_CompareBackWorker_DoWork);
                    m_CompareBackWorker.ProgressChanged += new ProgressChangedEventHandler(m_CompareBackWorker_ProgressChanged);
                    m_CompareBackWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(m_CompareBackWorker_RunWorkerCompleted);
                    // Both flags must be set before RunWorkerAsync, because ReportProgress and
                    // CancelAsync throw InvalidOperationException when the matching flag is off.
                    m_CompareBackWorker.WorkerReportsProgress = true;
                    m_CompareBackWorker.WorkerSupportsCancellation = true;
                    m_CompareBackWorker.RunWorkerAsync();
                    bRet = true;
                }
                else
                    WSSystem.GetSystem().WriteLog("TheSameCompare", LOG_LEVEL.ERROR, "DB Connection Error");
            }

            return bRet;
        }

        /// <summary>
        /// Only requests cancellation. DoWork checks CancellationPending at the top of each
        /// iteration in its three loops, sets e.Cancel and returns. RunWorkerCompleted still runs
        /// afterwards.
        /// </summary>
        public void cancel()
        {
            m_CompareBackWorker.CancelAsync();
        }

        /// <summary>
        /// Returns num indexes into m_vBrush that alternate from a random start. With two brushes
        /// and a random start of 5, num 3 gives 1, 0, 1. Only the parity of the start matters, so
        /// with the two constructor brushes neighbouring groups always differ in colour.
        /// </summary>
        int[] getRandomNum(int num, int minValue, int maxValue)
        {
            // Seeded from the clock ticks; the cast keeps only the low 32 bits.
            var _rnd = new Random((int)DateTime.Now.Ticks);

            int[] series = new int[num];
            int highSideValue = _rnd.Next(minValue, maxValue);
            for (int x = 0; x < num; x++)
            {
                series[x] = (highSideValue + x) % m_vBrush.Count;
            }

            return series;
        }

        /// <summary>
        /// Raised after DoWork returns for any reason, including cancellation, a failed card load
        /// or an exception. The duplicate view is therefore switched on, the index letter is cleared
        /// as a category change clears it, the list shows the cards of DuplicatedCollection in its
        /// order (the order of their brushes), and 100 is reported in every case; e.Cancelled and
        /// e.Error are not read.
        /// </summary>
        void m_CompareBackWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            WSDataPackage collection = WSSystem.GetSystem().GetGlobalObj().CardCollection;
            collection.SetDuplicatedCompare(true);
            IndexInfo theInfo = collection.GetIndexInfo();
            WSSystem.GetSystem().GetEvent().NotifyIndexChange(this, theInfo.SettingType, theInfo.MarkSign, "");
            collection.Clear();
            foreach (WSCard card in collection.DuplicatedCollection)
                collection.Add(card);
            WSSystem.GetSystem().GetGlobalObj().IsCompareSearching = true;
            WSSystem.GetSystem().GetEvent().NotifyShowDuplicatedResult(true, m_DuplicateResultBarType);
            WSSystem.GetSystem().GetCommand().RunEnableCompareResult(true);

            if (DuplicatedCompareDelegate != null)
                DuplicatedCompareDelegate(100);
        }

        /// <summary>
        /// A negative percentage only comes from DoWork's failed card load. It is logged, and the
        /// uint cast passes it on as uint.MaxValue.
        /// </summary>
        void m_CompareBackWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (DuplicatedCompareDelegate != null)
            {
                if (e.ProgressPercentage < 0)
                {
                    WSSystem.GetSystem().WriteLog("TheSameCompare", LOG_LEVEL.ERROR, "DB GetCard failed");
                }

                DuplicatedCompareDelegate((uint)e.ProgressPercentage);
             }
        }

        /// <summary>
        /// Runs on a worker thread in four stages. First it indexes every card (progress 0–9), then
        /// confirms pairs inside each name bucket (10–19). Next it turns confirmed groups into
        /// WSCardGroup objects (35–84), and last it fills the brush and checked lists (85–94, then
        /// 95).
        /// </summary>
        void m_CompareBackWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            bool sortByLastName = false;
            // Sets the name order used for names that IsNameBelongAsia accepts; any value other
            // than the two cases keeps first-name-first.
            switch (WSSystem.GetSystem().GetCurrProject().GetProjectSetting().AsiaFullNameArray)
            {
                case XGlobalStorage.NAME_ARRAY.NA_FL:
                    sortByLastName = false;
                    break;

                case XGlobalStorage.NAME_ARRAY.NA_LF:
                    sortByLastName = true;
                    break;
            }

            List<CompareCard> containMultipleNameCards = new List<CompareCard>();
            List<CompareCard> containNoNameCards = new List<CompareCard>();
            Dictionary<string, WSCardGroup> dtGroup = new Dictionary<string, WSCardGroup>();

            // GroupedCards holds only this run's groups.
            WSSystem.GetSystem().GetGlobalObj().CardCollection.GroupedCards.Clear();
            List<WSCard> vCard = null;
            // Only cards not marked deleted are loaded; if the load fails, the else branch reports
            // -1.
            QueryCondiction condition = new QueryCondiction("bDelete = 0");
            Guid DBID = WSSystem.GetSystem().GetCurrProject().DBID;
            WCSQLDB.WSResult GetCardResult = WSSystem.GetSystem().GetDB().GetCard(DBID, condition, out vCard);

            if (GetCardResult.Success)
            {
                int sizeTotal = vCard.Count;

                HashSet<String> vIdSeen = new HashSet<String>();
                int percentage = 0;
                NameIDGroupList ngl = new NameIDGroupList();
                List<WSCard> vForRemoveDupIP = new List<WSCard>();

                // Per-card indexes keyed by CardID, holding tagged name keys, lower-cased e-mails,
                // lower-cased phones and non-empty lower-cased company names. A card with no entry
                // of a kind has no key in that dictionary, and the ContainsKey checks later depend
                // on this.
                Dictionary<string, List<string>> vNameCollection = new Dictionary<string, List<string>>();
                Dictionary<string, List<string>> vEmailCollection = new Dictionary<string, List<string>>();
                Dictionary<string, List<string>> vPhoneCollection = new Dictionary<string, List<string>>();
                Dictionary<string, List<string>> vCompanyCollection = new Dictionary<string, List<string>>();

                for (int i = 0; i < vCard.Count; ++i)
                {
                    if (m_CompareBackWorker.CancellationPending == true)
                    {
                        e.Cancel = true;
                        return;
                    }

                    // Each name yields two keys. key1 is the display-order name, trimmed and
                    // lower-cased, and buckets the card in ngl. key2 is the tagged form, which
                    // ignores name order; bucket members are compared on it later.
                    if (vCard[i].Name.Count > 0)
                    {
                        for (int j = 0; j < vCard[i].Name.Count; ++j)
                        {
                            // For a non-Asian name Ann / Lee, key1 is "ann lee" and key2 is
                            // "first-annlast-lee".
                            string key1 = GetNameI(vCard[i], sortByLastName, j);
                            string key2 = GetNameIWithTag(vCard[i], sortByLastName, j);

                            ngl.AddNameIDPair(new NameIDPair(key1, vCard[i].CardID));
                            if (vNameCollection.ContainsKey(vCard[i].CardID))
                                vNameCollection[vCard[i].CardID].Add(key2);
                            else
                                vNameCollection.Add(vCard[i].CardID, new List<string>() { key2 });
                        }
                    }
                    else
                    {
                        // A card without names joins a shared bucket under the fixed marker key
                        // with an empty name list, so contact data alone can still match it. In
                        // name-only mode such cards are skipped.
                        if (!m_bCompareNameOnly)
                        {
                            ngl.AddNameIDPair(new NameIDPair("�", vCard[i].CardID));
                            vNameCollection.Add(vCard[i].CardID, new List<string>());
                        }
                    }

                    // A list is built only for a card that has entries, which keeps the
                    // ContainsKey tests meaningful. Values are lower-cased so the Intersect checks
                    // below ignore case.
                    if (vCard[i].EMail.Count > 0)
                    {
                        for (int j = 0; j < vCard[i].EMail.Count; ++j)
                        {
                            if (vEmailCollection.ContainsKey(vCard[i].CardID))
                                vEmailCollection[vCard[i].CardID].Add(vCard[i].EMail[j].ToString().ToLower());
                            else
                                vEmailCollection.Add(vCard[i].CardID, new List<string>() { vCard[i].EMail[j].ToString().ToLower() });
                        }
                    }

                    if (vCard[i].Phone.Count > 0)
                    {
                        for (int j = 0; j < vCard[i].Phone.Count; ++j)
                        {
                            if (vPhoneCollection.ContainsKey(vCard[i].CardID))
                                vPhoneCollection[vCard[i].CardID].Add(vCard[i].Phone[j].ToString().ToLower());
                            else
                                vPhoneCollection.Add(vCard[i].CardID, new List<string>() { vCard[i].Phone[j].ToString().ToLower() });
                        }
                    }

                    if (vCard[i].Organization.Count > 0)
                    {
                        for (int j = 0; j < vCard[i].Organization.Count; ++j)
                        {
                            string companyName = vCard[i].Organization[j].Company;
                            // Empty company names are not stored, so a card whose organizations
                            // all lack a company gets no key here.
                            if (!string.IsNullOrEmpty(companyName))
                            {
                                if (vCompanyCollection.ContainsKey(vCard[i].CardID))
                                    vCompanyCollection[vCard[i].CardID].Add(companyName.ToLower());
                                else
                                    vCompanyCollection.Add(vCard[i].CardID, new List<string>() { companyName.ToLower() });
                            }
                        }
                    }

                    // First band. For 200 cards at i = 150, integer division gives 150 * 10 / 200
                    // = 7. Since i stays below sizeTotal, the value is always under 10.
                    percentage = (i * 10 / sizeTotal);
                    if (percentage < 10)
                        m_CompareBackWorker.ReportProgress(percentage);
                }

                // Bucketing happens only after every card is indexed. The loop below reads
                // ngl.vNameIDGroup, where each entry has a Name key and its vID list.
                ngl.GenerateGroupList(vNameCollection);

                percentage = 0;
                foreach (NameIDGroup nidg in ngl.vNameIDGroup)
                {
                    if (m_CompareBackWorker.CancellationPending == true)
                    {
                        e.Cancel = true;
                        return;
                    }

                    // A bucket holding one card cannot contain duplicates.
                    if (nidg.vID.Count < 2)
                        continue;

                    // Each pass takes the first remaining ID as the target, removes it and
                    // compares it with every ID left. ngl.RemoveDuplicatedID then receives the IDs
                    // gathered in deleteOther. Passes repeat while two or more IDs remain.
                    while (nidg.vID.Count > 1)
                    {
                        List<string> deleteOther = new List<string>();

                        string targetCardID = nidg.vID[0];
                        // Key under which matches for this target are reported: the bucket name
                        // and target ID joined by a tab, so the same target in different buckets
                        // gets different keys.
                        string dtGroupKey = nidg.Name + "\t" + targetCardID;
                        nidg.vID.Remove(targetCardID);

                        for (int ii = 0; ii < nidg.vID.Count; ++ii)
                        {
                            // Counts comparisons across all buckets for the second progress band.
                            percentage++;

                            // Named buckets must pass a name-coverage test first. Buckets with the
                            // empty key or the marker key skip it and rely on contact data alone.
                            if (!string.IsNullOrEmpty(nidg.Name) && nidg.Name != "�")
                            {
                                List<string> vName1 = vNameCollection[targetCardID];
                                List<string> vName2 = vNameCollection[nidg.vID[ii]];

                                // Multiset intersection of the tagged name lists; each shared key
                                // counts as often as it appears in the smaller group.
                                var lookup1 = vName1.ToLookup(s => s);
                                var lookup2 = vName2.ToLookup(s => s);
                                var intersectName = (from group1 in lookup1
                                                     let group2 = lookup2[group1.Key]
                                                     where group2.Any()
                                                     let smallerGroup = (group1.Count() >= group2.Count() ? group2 : group1)
                                                     from s in smallerGroup
                                                     select s).ToList();
                                // Passes when every tagged name of either card is covered. For
                                // example, target ["first-annlast-lee"] against
                                // ["first-annlast-lee", "first-ann"] shares one key, equal to the
                                // first list's length, so the pair passes; a failing pair is
                                // skipped. In name-only mode a pass is reported at once, and since
                                // no continue follows, the contact checks below still run.
                                if (intersectName.Count() >= vName1.Count || intersectName.Count() >= vName2.Count)
                                {
                                    if (m_bCompareNameOnly)
                                    {
                                        ngl.updateDtGroup(targetCardID, nidg.vID[ii], dtGroupKey, ref deleteOther);
                                    }
                                }
                                else
                                {
                                    continue;
                                }
                            }

                            // When both cards have e-mails, e-mail alone decides. A shared address
                            // reports the pair; if none is shared, the pair is skipped without
                            // looking at phone or company.
                            if (vEmailCollection.ContainsKey(targetCardID) && vEmailCollection.ContainsKey(nidg.vID[ii]))
                            {
                                List<string> vEmail1 = vEmailCollection[targetCardID];
                                List<string> vEmail2 = vEmailCollection[nidg.vID[ii]];

                                var intersectEmail = vEmail1.Intersect(vEmail2);

                                if (intersectEmail.Count() > 0)
                                {
                                    ngl.updateDtGroup(targetCardID, nidg.vID[ii], dtGroupKey, ref deleteOther);
                                }
                                else
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                // Reached when at least one card has no e-mail. A shared phone
                                // reports the pair and moves on; failing that, a shared company
                                // does the same.
                                if (vPhoneCollection.ContainsKey(targetCardID) && vPhoneCollection.ContainsKey(nidg.vID[ii]))
                                {
                                    List<string> vPhone1 = vPhoneCollection[targetCardID];
                                    List<string> vPhone2 = vPhoneCollection[nidg.vID[ii]];

                                    var intersectPhone = vPhone1.Intersect(vPhone2);

                                    if (intersectPhone.Count() > 0)
                                    {
                                        ngl.updateDtGroup(targetCardID, nidg.vID[ii], dtGroupKey, ref deleteOther);
                                        continue;
                                    }
                                }

                                if (vCompanyCollection.ContainsKey(targetCardID) && vCompanyCollection.ContainsKey(nidg.vID[ii]))
                                {
                                    List<string> vCompany1 = vCompanyCollection[targetCardID];
                                    List<string> vCompany2 = vCompanyCollection[nidg.vID[ii]];

                                    var intersectCompany = vCompany1.Intersect(vCompany2);

                                    if (intersectCompany.Count() > 0)
                                    {
                                        ngl.updateDtGroup(targetCardID, nidg.vID[ii], dtGroupKey, ref deleteOther);
                                        continue;
                                    }
                                }

                                // Last resort, used only when neither card has any e-mail, phone
                                // or company. A named bucket that passed the name test reports the
                                // pair outright, while an unnamed bucket needs the two cards' full
                                // CardFieldToString texts to be equal. A pair where only one side
                                // has contact data and nothing matched is not reported.
                                if (!vEmailCollection.ContainsKey(targetCardID) && !vPhoneCollection.ContainsKey(targetCardID) && !vCompanyCollection.ContainsKey(targetCardID) &&
                                    !vEmailCollection.ContainsKey(nidg.vID[ii]) && !vPhoneCollection.ContainsKey(nidg.vID[ii]) && !vCompanyCollection.ContainsKey(nidg.vID[ii]))
                                {
                                    if (string.IsNullOrEmpty(nidg.Name) || nidg.Name == "�")
                                    {
                                        WSCard card1 = GetCard(vCard, targetCardID);
                                        WSCard card2 = GetCard(vCard, nidg.vID[ii]);

                                        string card1String = WSSystem.GetSystem().GetDB().CardFieldToString(card1);
                                        string card2String = WSSystem.GetSystem().GetDB().CardFieldToString(card2);

                                        if (card1String.Equals(card2String))
                                        {
                                            ngl.updateDtGroup(targetCardID, nidg.vID[ii], dtGroupKey, ref deleteOther);
                                        }
                                    }
                                    else
                                    {
                                        ngl.updateDtGroup(targetCardID, nidg.vID[ii], dtGroupKey, ref deleteOther);
                                    }
                                }
                            }
                        }

                        ngl.RemoveDuplicatedID(deleteOther);

                        // Second band. For 40 comparisons over 200 cards, 10 + 40 * 10 / 200 = 12.
                        // Values of 20 or more are dropped, which keeps this band below the next.
                        int sizeDT = 10 + (percentage * 10 / sizeTotal);
                        if (sizeDT < 20)
                            m_CompareBackWorker.ReportProgress(sizeDT);
                    }
                }

                
                // Builds one WSCardGroup per result key in ngl.dtSearchResultGroup, resolving IDs
                // back to the loaded cards, and appends it to the shared GroupedCards collection.
                for (int i = 0; i < ngl.dtSearchResultGroup.Keys.Count; ++i)
                {
                    if (m_CompareBackWorker.CancellationPending == true)
                    {
                        e.Cancel = true;
                        return;
                    }

                    string cardName = ngl.dtSearchResultGroup.Keys.ElementAt(i);
                    List<String> vCardID = ngl.dtSearchResultGroup[cardName];

                    WSCardGroup sameCardGp = new WSCardGroup();
                    foreach (string cardID in vCardID)
                    {
                        sameCardGp.Add(GetCard(vCard, cardID));
                    }
                    sameCardGp.sortName = cardName;
                    // The time sort decides which card comes first, and the first card is the one
                    // left unchecked in the last stage.
                    sameCardGp.SortByTime();
                    WSSystem.GetSystem().GetGlobalObj().CardCollection.GroupedCards.Add(sameCardGp);

                    // Third band. With 20 groups at i = 10, 35 + 10 * 50 / 20 = 60.
                    int sizeDT = 35 + (i * 50 / ngl.dtSearchResultGroup.Keys.Count);
                    if (sizeDT < 85)
                        m_CompareBackWorker.ReportProgress(35 + (i * 50 / ngl.dtSearchResultGroup.Keys.Count));
                }

                // Empties only the loaded list; cards already placed in groups stay reachable
                // through GroupedCards.
                vCard.Clear();

                WSSystem.GetSystem().WriteLog("TheSameCompare", LOG_LEVEL.DEBUG, "CompareBackWorker: after compare ngl has " + ngl.dtSearchResultGroup.Keys.Count.ToString() + " keys.");
                WSSystem.GetSystem().WriteLog("TheSameCompare", LOG_LEVEL.DEBUG, "CompareBackWorker: after compare dtGroup has " + dtGroup.Keys.Count.ToString() + " keys.");

                m_CompareBackWorker.ReportProgress(95);

                // The three lists are rebuilt from scratch. DuplicatedCollection and
                // BrushCollection are filled in step, so index n of one gives the colour for index
                // n of the other.
                WSSystem.GetSystem().GetGlobalObj().CardCollection.DuplicatedCollection.Clear();
                WSSystem.GetSystem().GetGlobalObj().CardCollection.BrushCollection.Clear();
                WSSystem.GetSystem().GetGlobalObj().CardCollection.CheckedCards.Clear();

                int x = 0;
                sizeTotal = WSSystem.GetSystem().GetGlobalObj().CardCollection.GroupedCards.Count;
                if (WSSystem.GetSystem().GetGlobalObj().CardCollection.GroupedCards.Count > 0)
                {
                    // One colour index per group. The range 0 to 9 only sets the random start, and
                    // getRandomNum reduces it modulo the brush count.
                    int[] brushNum = getRandomNum(WSSystem.GetSystem().GetGlobalObj().CardCollection.GroupedCards.Count, 0, 9);

                    
                    foreach (WSCardGroup card in WSSystem.GetSystem().GetGlobalObj().CardCollection.GroupedCards)
                    {
                        var brush = m_vBrush[brushNum[x]];
                        for (int z = 0; z < card.Count; ++z)
                        {
                            // Every card except the first of its group is set to IsCheck and added
                            // to CheckedCards, so the earliest-sorted card is the one kept by
                            // default.
                            if (z != 0)
                            {
                                card[z].IsCheck = true;
                                WSSystem.GetSystem().GetGlobalObj().CardCollection.CheckedCards.Add(card[z]);
                            }

                            WSSystem.GetSystem().GetGlobalObj().CardCollection.DuplicatedCollection.Add(card[z]);
                            WSSystem.GetSystem().GetGlobalObj().CardCollection.BrushCollection.Add(brush);
                        }

                        x++;
                        // Fourth band. x is incremented first, so the last group computes exactly
                        // 95; the guard drops that value because 95 is reported after this stage.
                        int sizeDT = 85 + (x * 10 / sizeTotal);
                        if (sizeDT < 95)
                            m_CompareBackWorker.ReportProgress(85 + (x * 10 / sizeTotal));
                    }
                }
            }
            else
            {
                // Signals the failed load through the progress channel, where ProgressChanged logs
                // it.
                m_CompareBackWorker.ReportProgress(-1);
            }
        }

        /// <summary>
        /// Records aCurrentCard as a duplicate of targetCard in dtGroup, keyed by the target's
        /// CardID. The first match creates a two-card group and later matches are appended. Both
        /// cards get IsTheSameCard set, a pair with one CardID is ignored, and any exception is
        /// written to the console.
        /// </summary>
        void updateDtGroup(WSCard targetCard, WSCard aCurrentCard, ref Dictionary<string, WSCardGroup> dtGroup)
        {
            try
            {
                if (targetCard.CardID != aCurrentCard.CardID)
                {
                    targetCard.IsTheSameCard = true;
                    aCurrentCard.IsTheSameCard = true;

                    WSCardGroup cGroup = new WSCardGroup();
                    cGroup.Add(targetCard);
                    cGroup.Add(aCurrentCard);

                    if (!dtGroup.Keys.Contains(targetCard.CardID))
                        dtGroup.Add(targetCard.CardID, cGroup);
                    else
                        dtGroup[targetCard.CardID].Add(aCurrentCard);
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e);
            }
        }

        /// <summary>
        /// Pairwise form of the duplicate test that runs outside the background search. Unlike
        /// DoWork, all of its comparisons are exact and case-sensitive.
        /// </summary>
        public static bool isDuplicated(WSCard card1, WSCard card2, bool isCompareNameOnly, bool isLastNameFirst)
        {
            try
            {
                // Two cards with no name, e-mail, phone or company are judged on their full
                // CardFieldToString texts.
                if (isAllFieldEmpty(card1) && isAllFieldEmpty(card2))
                {
                    string card1String = WSSystem.GetSystem().GetDB().CardFieldToString(card1);
                    string card2String = WSSystem.GetSystem().GetDB().CardFieldToString(card2);

                    return card1String.Equals(card2String);
                }

                // A name match is required in both modes; in name-only mode it is also sufficient.
                if (isCompareNameOnly)
                {
                    return CompareName(card1, card2, isLastNameFirst);
                }
                else
                {
                    if (!CompareName(card1, card2, isLastNameFirst))
                        return false;
                    else
                    {
                        // CompareEmail returns 1 for a shared address, 2 when both cards have
                        // e-mails but share none, and 0 when either has none. Only 0 falls through
                        // to the phone and company checks.
                        switch (CompareEmail(card1, card2))
                        {
                            case 1:
                                return true;
                            case 0:
                                break;
                            case 2:
                                return false;
                        }

                        if (ComparePhone(card1, card2))
                            return true;

                        if (CompareCompany(card1, card2))
                            return true;
                    }
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e);
            }

            // Reached when names matched but no contact field did, or after an exception. The pair
            // then counts as duplicate only if neither card has an e-mail, a phone or a non-empty
            // company.
            return (isSubFieldEmpty(card1) && isSubFieldEmpty(card2));
        }

        /// <summary>
        /// True when any name of card1 equals any name of card2, with first and last joined without
        /// a space and all whitespace removed. Names that IsNameBelongAsia accepts follow
        /// isLastNameFirst for order. Two cards with no names match, while one side empty never
        /// matches; for example, "Ann Lee" and "An nLee" both become "AnnLee".
        /// </summary>
        static bool CompareName(WSCard card1, WSCard card2, bool isLastNameFirst)
        {
            if (card1.Name.Count == 0 && card2.Name.Count == 0)
                return true;

            for (int x = 0; x < card1.Name.Count; ++x)
            {
                string card1Name;

                if (card1.Name[x].IsNameBelongAsia())
                {
                    if (isLastNameFirst)
                        card1Name = card1.Name[x].LastName + card1.Name[x].FirstName;
                    else
                        card1Name = card1.Name[x].FirstName + card1.Name[x].LastName;
                }
                else
                    card1Name = card1.Name[x].FirstName + card1.Name[x].LastName;

                for (int y = 0; y < card2.Name.Count; ++y)
                {
                    string card2Name = card2.Name[y].FirstName + card2.Name[y].LastName;
                    if (card2.Name[y].IsNameBelongAsia())
                    {
                        if (isLastNameFirst)
                            card2Name = card2.Name[y].LastName + card2.Name[y].FirstName;
                        else
                            card2Name = card2.Name[y].FirstName + card2.Name[y].LastName;
                    }
                    else
                        card2Name = card2.Name[y].FirstName + card2.Name[y].LastName;

                    card1Name = RemoveWhitespace(card1Name);
                    card2Name = RemoveWhitespace(card2Name);

                    if (card1Name.Equals(card2Name))
                        return true;
                }
            }

            return false;
        }

        static short CompareEmail(WSCard card1, WSCard card2)
        {
            if (card1.EMail.Count == 0 || card2.EMail.Count == 0)
                return 0;

            for (int x = 0; x < card1.EMail.Count; ++x)
            {
                string card1Email = card1.EMail[x].ToString();
                for (int y = 0; y < card2.EMail.Count; ++y)
                {
                    string card2Email = card2.EMail[y].ToString();
                    if (card1Email.Equals(card2Email))
                        return 1;
                }
            }

            return 2;
        }

        /// <summary>
        /// True on the first exact string match between any two phones; false when either card has
        /// none.
        /// </summary>
        static bool ComparePhone(WSCard card1, WSCard card2)
        {
            if (card1.Phone.Count == 0 || card2.Phone.Count == 0)
                return false;

            for (int x = 0; x < card1.Phone.Count; ++x)
            {
                string card1Phone = card1.Phone[x].ToString();
                for (int y = 0; y < card2.Phone.Count; ++y)
                {
                    string card2Phone = card2.Phone[y].ToString();
                    if (card1Phone.Equals(card2Phone))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True on an exact, case-sensitive match between any two non-empty company names.
        /// </summary>
        static bool CompareCompany(WSCard card1, WSCard card2)
        {
            if (card1.Organization.Count == 0 || card2.Organization.Count == 0)
                return false;

            for (int x = 0; x < card1.Organization.Count; ++x)
            {
                for (int y = 0; y < card2.Organization.Count; ++y)
                {
                    if (!string.IsNullOrEmpty(card1.Organization[x].Company) && !string.IsNullOrEmpty(card2.Organization[y].Company) &&
                        card1.Organization[x].Company.Equals(card2.Organization[y].Company))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A null organization entry counts as having no company.
        /// </summary>
        static bool isCompanyNullOrEmpty(WSOrgianGroup org)
        {
            if (org == null)
                return true;

            if (string.IsNullOrEmpty(org.Company))
                return true;

            return false;
        }

        /// <summary>
        /// True when the card has no e-mail, no phone and no organization with a non-empty company;
        /// names are not considered.
        /// </summary>
        static bool isSubFieldEmpty(WSCard card1)
        {
            bool bC1Company = true;

            for (int c1Org = 0; c1Org < card1.Organization.Count; c1Org++)
            {
                if (!isCompanyNullOrEmpty(card1.Organization[c1Org]))
                {
                    bC1Company = false;
                    break;
                }
            }

            return (card1.EMail.Count == 0 && card1.Phone.Count == 0 && bC1Company);
        }

        /// <summary>
        /// Stricter than isSubFieldEmpty, because every name entry must also pass IsNameEmpty. A
        /// card with no names passes that part.
        /// </summary>
        static bool isAllFieldEmpty(WSCard card1)
        {
            bool bC1Name = true;
            bool bC1Org = true;
            foreach (WSNameGroup nameS in card1.Name)
            {
                if (!nameS.IsNameEmpty())
                {
                    bC1Name = false;
                    break;
                }
            }

            foreach (WSOrgianGroup orgS in card1.Organization)
            {
                if (!string.IsNullOrEmpty(orgS.Company))
                {
                    bC1Org = false;
                    break;
                }
            }

            return (bC1Name && card1.EMail.Count == 0 && card1.Phone.Count == 0 && bC1Org);
        }
        
        /// <summary>
        /// Strips every whitespace character, inner ones included, so "Ann Lee" becomes "AnnLee".
        /// </summary>
        static string RemoveWhitespace(string input)
        {
            return new string(input.ToCharArray()
                .Where(c => !Char.IsWhiteSpace(c))
                .ToArray());
        }

        /// <summary>
        /// Only leading and trailing whitespace is trimmed before lower-casing, so inner spaces
        /// stay: " Ann Lee " becomes "ann lee".
        /// </summary>
        static string RemoveWhitespaceAndToLower(string input)
        {
            return input.Trim().ToLower();
        }

        /// <summary>
        /// Linear search by CardID over the loaded list; returns null when no card matches.
        /// </summary>
        WSCard GetCard(List<WSCard> vCard, string cardID)
        {
            foreach (var card in vCard)
            {
                if (card.CardID == cardID)
                    return card;
            }

            return null;
        }

        /// <summary>
        /// Display-order name used for bucketing. Asian names are joined without a space in the
        /// configured order; others become "First Last" with a space, or whichever part exists. If
        /// both parts are empty the result is an empty string, which places the card in the
        /// empty-key bucket that skips the name test.
        /// </summary>
        static string GetNameString(WSNameGroup name, bool isLastNameFirst)
        {
            string s = string.Empty;

            if (name.IsNameBelongAsia())
            {
                if (isLastNameFirst)
                    s = name.LastName + name.FirstName;
                else
                    s = name.FirstName + name.LastName;
            }
            else
            {
                if (!string.IsNullOrEmpty(name.FirstName) && !string.IsNullOrEmpty(name.LastName))
                    s = name.FirstName + " " + name.LastName;
                else if (!string.IsNullOrEmpty(name.FirstName))
                    s = name.FirstName;
                else if (!string.IsNullOrEmpty(name.LastName))
                    s = name.LastName;
            }

            return s;
        }

        /// <summary>
        /// Order-independent tagged form: FirstName Ann and LastName Lee give "First-AnnLast-Lee".
        /// The tags keep a lone first name distinct from an equal lone last name.
        /// </summary>
        static string GetNameStringWithTag(WSNameGroup name)
        {
            string s = string.Empty;

            if (!string.IsNullOrEmpty(name.FirstName) && !string.IsNullOrEmpty(name.LastName))
                s = "First-" + name.FirstName + "Last-" + name.LastName;
            else if (!string.IsNullOrEmpty(name.FirstName))
                s = "First-" + name.FirstName;
            else if (!string.IsNullOrEmpty(name.LastName))
                s = "Last-" + name.LastName;

            return s;
        }

        /// <summary>
        /// Key for the i-th name, trimmed and lower-cased; an index out of range yields an empty
        /// string.
        /// </summary>
        string GetNameI(WSCard aCard, bool isLastNameFirst, int i)
        {
            if (aCard.Name.Count > 0 && i < aCard.Name.Count)
            {
                string tempName = GetNameString(aCard.Name[i], isLastNameFirst);

                return RemoveWhitespaceAndToLower(tempName);
            }

            return string.Empty;
        }

        /// <summary>
        /// Tagged key for the i-th name. isLastNameFirst is not used, so the key is the same under
        /// either order setting.
        /// </summary>
        string GetNameIWithTag(WSCard aCard, bool isLastNameFirst, int i)
        {
            if (aCard.Name.Count > 0 && i < aCard.Name.Count)
            {
                string tempName = GetNameStringWithTag(aCard.Name[i]);

                return RemoveWhitespaceAndToLower(tempName);
            }

            return string.Empty;
        }
    }
}
