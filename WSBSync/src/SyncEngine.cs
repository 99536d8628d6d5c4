using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MiriVio;
using WCSQLDB;
using WSBSystem;

namespace WSBSync
{
    /// <summary>
    /// The contacts of an outside service as a sync sees them: each contact's ID with its update
    /// time, and reading, writing and deleting one contact as a card.
    /// </summary>
    public abstract class SyncTarget
    {
        public abstract Dictionary<string, DateTime> GetContacts();
        public abstract WSCard ReadContact(string strID);
        /// <summary>Writes the card to the contact, to a new one when strID is null; returns the
        /// contact's ID, or null when it failed.</summary>
        public abstract string WriteContact(string strID, WSCard rCard);
        /// <summary>True after a WriteContact that wrote the card but left its pictures for a later sync.</summary>
        public bool PicturesWait { get; protected set; }
        public abstract bool DeleteContact(string strID);
    }

    /// <summary>
    /// One sync of the cards of the setting's label with the contacts of a SyncTarget. The sync map
    /// file pairs card and contact IDs with their update times at the last sync: what is new on one
    /// side is added to the other, what changed on one side since is copied over, what changed on
    /// both goes by the setting's conflict rule, and what was deleted on one side is deleted on the
    /// other (cards into the recycle bin).
    /// </summary>
    public class SyncEngine
    {
        private class MapItem
        {
            public string CardID, ContactID;
            public DateTime CardTime, ContactTime;
            // PicturesWait: the card's pictures have still to go up, so the card counts as changed, but wins no conflict for it.
            public bool Written, PicturesWait;
        }

        private readonly AppSetting m_Setting;
        private readonly SyncTarget m_Target;
        private readonly XBackgroundWorkerEX m_Worker;
        // True after a ToCard that left the card its own pictures, which the contact lacks.
        private bool m_bPicturesKept;

        private static readonly WCFieldID[] s_vPicture = { WCFieldID.Front_Pic_Name, WCFieldID.Front_Pic_Name_Thumb, WCFieldID.Front_Pic_Name_Google,
            WCFieldID.Front_Pic_Local_Mdy_Time, WCFieldID.Front_Pic_Web_Mdy_Time, WCFieldID.Front_CardHeight, WCFieldID.Front_CardWidth,
            WCFieldID.Back_Pic_Name, WCFieldID.Back_Pic_Name_Thumb, WCFieldID.Back_Pic_Name_Google, WCFieldID.Back_Pic_Local_Mdy_Time,
            WCFieldID.Back_Pic_Web_Mdy_Time, WCFieldID.Back_CardHeight, WCFieldID.Back_CardWidth };

        public int CardsWritten { get; private set; }
        public int ContactsWritten { get; private set; }
        public int Deleted { get; private set; }
        public int Failed { get; private set; }

        public SyncEngine(AppSetting setting, SyncTarget target, XBackgroundWorkerEX worker = null)
        {
            m_Setting = setting;
            m_Target = target;
            m_Worker = worker;
        }

        private bool IsCancel
        {
            get
            {
                if (m_Worker == null)
                    return false;
                m_Worker.CheckPause();
                return m_Worker.CancellationPending;
            }
        }

        private void Report(int nDone, int nAll)
        {
            if (m_Worker != null && m_Worker.WorkerReportsProgress && nAll > 0)
                m_Worker.ReportProgress(nDone * 100 / nAll);
        }

        /// <summary>Runs the sync; false when the cards or contacts could not be read or it was cancelled.</summary>
        public bool Run()
        {
            WSSystem sys = WSSystem.GetSystem();
            DBLayer db = sys.GetDB();
            List<WSCard> vCard;
            db.InitialQueryCondiction();
            db.SetQueryLabelID(m_Setting.CurrTargetLabel);
            WSResult result = db.GetCard(sys.GetCurrProject().DBID, db.CompleteQueryCondiction(null, true), out vCard);
            db.InitialQueryCondiction();
            if (!result.Success)
                return false;
            Dictionary<string, WSCard> vCards = vCard.ToDictionary(c => c.CardID);
            Dictionary<string, DateTime> vContacts = m_Target.GetContacts();
            if (vContacts == null)
                return false;

            List<MapItem> vOld = LoadMap(), vMap = new List<MapItem>();
            int nAll = vOld.Count + vCards.Count + vContacts.Count, nDone = 0;
            foreach (MapItem item in vOld)
            {
                Report(nDone++, nAll);
                if (IsCancel)
                {
                    vMap.Add(item);
                    continue;
                }
                WSCard card;
                DateTime dtContact;
                bool bCard = vCards.TryGetValue(item.CardID, out card);
                bool bContact = vContacts.TryGetValue(item.ContactID, out dtContact);
                vCards.Remove(item.CardID);
                vContacts.Remove(item.ContactID);
                if (!bCard && !bContact)
                    continue;
                if (!bCard || !bContact)
                {
                    if (bContact ? m_Target.DeleteContact(item.ContactID) : sys.DeleteCard(card, true))
                        Deleted++;
                    else
                    {
                        Failed++;
                        vMap.Add(item);
                    }
                    continue;
                }
                bool bCardChanged = card.LastModifytime > item.CardTime;
                bool bContactChanged = dtContact > item.ContactTime;
                if (bCardChanged && bContactChanged)
                {
                    if (m_Setting.CurrConfilteRule == SNConfilteRule.CR_APPWIN)
                        bCardChanged = false;
                    else if (m_Setting.CurrConfilteRule == SNConfilteRule.CR_WCWIN)
                        bContactChanged = false;
                    else if (card.LastModifytime.ToUniversalTime() >= dtContact.ToUniversalTime())
                        bContactChanged = false;
                    else
                        bCardChanged = false;
                }
                bCardChanged |= item.PicturesWait && !bContactChanged;
                // A write that fails keeps the item as it was, for the next sync to try again; a write that leaves the card's
                // pictures waiting, or a read that leaves the card pictures that the contact lacks, marks them as waiting.
                if (bCardChanged && (item.Written = ToContact(item.ContactID, card) != null))
                {
                    item.CardTime = card.LastModifytime;
                    item.PicturesWait = m_Target.PicturesWait;
                }
                else if (bContactChanged && (card = ToCard(item.ContactID, card)) != null)
                {
                    item.CardTime = card.LastModifytime;
                    item.PicturesWait = m_bPicturesKept;
                    item.ContactTime = dtContact;
                }
                vMap.Add(item);
            }
            foreach (WSCard card in vCards.Values)
            {
                Report(nDone++, nAll);
                if (IsCancel)
                    break;
                string strID = ToContact(null, card);
                if (strID != null)
                    vMap.Add(new MapItem { CardID = card.CardID, ContactID = strID, CardTime = card.LastModifytime, PicturesWait = m_Target.PicturesWait, Written = true });
            }
            foreach (string strID in vContacts.Keys)
            {
                Report(nDone++, nAll);
                if (IsCancel)
                    break;
                WSCard card = ToCard(strID, null);
                if (card != null)
                    vMap.Add(new MapItem { CardID = card.CardID, ContactID = strID, CardTime = card.LastModifytime, ContactTime = vContacts[strID] });
            }

            // The times of the contacts written, as the service gives them after the writes.
            Dictionary<string, DateTime> vAfter = m_Target.GetContacts() ?? new Dictionary<string, DateTime>();
            foreach (MapItem item in vMap)
            {
                DateTime dt;
                if (item.Written && vAfter.TryGetValue(item.ContactID, out dt))
                    item.ContactTime = dt;
            }
            SaveMap(vMap);
            return !(m_Worker != null && m_Worker.CancellationPending);
        }

        /// <summary>The one-way import: each contact becomes a new card of the label; false when cancelled or unreadable.</summary>
        public bool Import()
        {
            Dictionary<string, DateTime> vContacts = m_Target.GetContacts();
            if (vContacts == null)
                return false;
            int nDone = 0;
            foreach (string strID in vContacts.Keys)
            {
                Report(nDone++, vContacts.Count);
                if (IsCancel)
                    return false;
                ToCard(strID, null);
            }
            return true;
        }

        /// <summary>The one-way export: each card becomes a new contact; false when cancelled.</summary>
        public bool Export(List<WSCard> vCard)
        {
            for (int i = 0; i < vCard.Count; i++)
            {
                Report(i, vCard.Count);
                if (IsCancel)
                    return false;
                ToContact(null, vCard[i]);
            }
            return true;
        }

        private string ToContact(string strID, WSCard card)
        {
            string strNew = m_Target.WriteContact(strID, card);
            if (strNew == null)
                Failed++;
            else
                ContactsWritten++;
            return strNew;
        }

        /// <summary>Reads the contact into the card, or into a new card of the label when card is null.</summary>
        private WSCard ToCard(string strID, WSCard card)
        {
            WSCard read = m_Target.ReadContact(strID);
            bool bDone = false;
            if (read != null)
            {
                read.LabelID = m_Setting.CurrTargetLabel;
                if (card == null)
                {
                    read.CardID = null;
                    bDone = WSSystem.GetSystem().AddCard(ref read, false);
                }
                else
                {
                    read.CardID = card.CardID;
                    if (read.Category.Count == 0)
                        for (int i = 0; i < card.Category.Count; i++)
                            read.Category.AddCate(card.Category[i].ID, card.Category[i].Name);
                    m_bPicturesKept = read.Front_Pic.Length + read.Back_Pic.Length == 0 && card.Front_Pic.Length + card.Back_Pic.Length > 0;
                    for (int i = 0; m_bPicturesKept && i < s_vPicture.Length; i++)
                    {
                        WSField field = card.GetField(s_vPicture[i]);
                        if (field != null)
                            read.SetField(ref field);
                    }
                    bDone = WSSystem.GetSystem().ModifyCard(read);
                }
            }
            if (!bDone)
            {
                Failed++;
                return null;
            }
            CardsWritten++;
            return read;
        }

        private List<MapItem> LoadMap()
        {
            List<MapItem> vMap = new List<MapItem>();
            string strFile = m_Setting.SyncMapFile;
            if (string.IsNullOrEmpty(strFile) || !File.Exists(strFile))
                return vMap;
            foreach (string strLine in File.ReadAllLines(strFile))
            {
                string[] v = strLine.Split('\t');
                if (v.Length == 5)
                    vMap.Add(new MapItem { CardID = v[0], ContactID = v[1], CardTime = new DateTime(long.Parse(v[2])), ContactTime = new DateTime(long.Parse(v[3])),
                        PicturesWait = bool.Parse(v[4]) });
            }
            return vMap;
        }

        private void SaveMap(List<MapItem> vMap)
        {
            string strFile = m_Setting.SyncMapFile;
            if (string.IsNullOrEmpty(strFile))
                return;
            Directory.CreateDirectory(strFile.Substring(0, strFile.LastIndexOfAny(new[] { '\\', '/' })));
            File.WriteAllLines(strFile, vMap.Select(m => m.CardID + "\t" + m.ContactID + "\t" + m.CardTime.Ticks + "\t" + m.ContactTime.Ticks + "\t" + m.PicturesWait));
        }
    }
}
