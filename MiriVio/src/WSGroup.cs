/*
 * Keeps a group of WSField entries, each looked up by its field category through the indexer.
 * Lookups, merges, removals, sequence changes and replacements take a private lock, while IsEmpty,
 * CardSide and Count read the list without it. Update merges another group's fields into this one.
 * SetFieldString either edits an existing field or creates one and adds it through SetField.
 * Subclasses fill the protected list directly and override ToText to render their fields.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace MiriVio
{
    public class WSGroup
    {
        //Held as its number, so that the card model loads where WPF is absent (Mono).
        private int mFlowDirections;
        /// <summary>
        /// Shared with subclasses, which may fill or replace the list directly, as the serializing
        /// subclass does.
        /// </summary>
        protected List<WSField> m_rField;

        public FlowDirection FlowDirections
        {
            get { return (FlowDirection)mFlowDirections; }
            set { mFlowDirections = (int)value; }
        }

        /// <summary>
        /// Guards m_rField. Monitor locks are re-entrant, so Update and the Set/Get helpers can
        /// call the indexer, which locks again, on the same thread without blocking.
        /// </summary>
        private Object thislock = new Object();

        public WSGroup()
        {
            m_rField = new List<WSField>();
        }

        /// <summary>
        /// True when every field reports empty, so a group with no fields also counts as empty;
        /// bIncSpace is passed on to each field's own test.
        /// </summary>
        public bool IsEmpty(bool bIncSpace = false)
        {
            foreach (WSField rField in m_rField)
            {
                if (!(rField.IsEmpty(bIncSpace)))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Returns an empty string here; subclasses override it.
        /// </summary>
        public virtual string ToText()
        {
            return "";
        }

        /// <summary>
        /// Returns the first field whose category matches, or null when none does.
        /// </summary>
        public WSField this[WCFieldCateID fCateID]
        {
            get
            {
                lock (thislock)
                {
                    foreach (WSField fTemp in m_rField)
                    {
                        if (fTemp.GetCateID() == fCateID)
                            return fTemp;
                    }

                    return null;
                }
            }
        }

        /// <summary>
        /// For each field of otherws, an existing field of the same category is updated from it;
        /// otherwise that field object itself is appended, so both groups then hold the same
        /// instance.
        /// </summary>
        public void Update(WSGroup otherws)
        {
            lock (thislock)
            {
                foreach (WSField fnew in otherws.m_rField)
                {
                    WSField fold = this[fnew.GetCateID()];

                    if (fold != null)
                    {
                        fold.Update(fnew);
                    }
                    else
                        m_rField.Add(fnew);
                }
            }
        }

        public WSField GetField(WCFieldCateID fid)
        {
            return this[fid];
        }

        /// <summary>
        /// An absent category yields an empty string rather than null.
        /// </summary>
        protected string GetFieldString(WCFieldCateID fid)
        {
            WSField rField = this[fid];
            if (rField != null)
            {
                return rField.ToString();
            }
            else
                return "";
        }

        /// <summary>
        /// Edits the existing field's value in place; only a missing category leads to a new field
        /// being built and added through SetField.
        /// </summary>
        protected void SetFieldString(WCFieldCateID  fid, string strValue)
        {
            WSField rField = this[fid];
            if (rField != null)
            {
                rField.SetValue(strValue);
                return;
            }
            WSField field = new WSField(fid, 0, strValue);
            SetField(fid, ref field);

        }
        /// <summary>
        /// Side of the first field that has bin info with a linked side; CS_NOLINK when no field
        /// qualifies or the group is empty.
        /// </summary>
        public CARDSIDE CardSide
        {
            get
            {
                foreach (WSField rField in m_rField)
                {
                    if (rField.GetBinInfo() != null && rField.GetBinInfo().Side != CARDSIDE.CS_NOLINK)
                        return rField.GetBinInfo().Side;
                }
                return CARDSIDE.CS_NOLINK;
            }
        }

        /// <summary>
        /// Appends each field's ID to the caller's list without clearing it first.
        /// </summary>
        public void GetAllFieldID(ref System.Collections.Generic.List<WCFieldID> lFieldID)
        {
            lock (thislock)
            {
                foreach (WSField ws in m_rField)
                {
                    lFieldID.Add(ws.GetID());
                }
            }
        }

        public Int32 Count
        {
            get { return m_rField.Count; }
        }

        /// <summary>
        /// Scans from the end and removes only the last field of that category, returning true;
        /// false when none matches.
        /// </summary>
        public Boolean RemoveField(WCFieldCateID fCateID)
        {
            lock (thislock)
            {
                for (int i = m_rField.Count - 1; i >= 0; --i)
                {
                    if (m_rField[i].GetCateID() == fCateID)
                    {
                        m_rField.RemoveAt(i);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Sequence of the first field, taken as the group's; -1 for an empty group.
        /// </summary>
        public int GetCurrSeq()
        {
            lock (thislock)
            {
                foreach(WSField wfd in m_rField)
                {
                    return wfd.GetSeq();
                }
            }
            return -1;
        }

        /// <summary>
        /// Gives every field the same sequence number, which GetCurrSeq then reads back from the
        /// first field.
        /// </summary>
        public void SetSeq(int nSeq)
        {
            lock (thislock) 
            {
                foreach (WSField wfd in m_rField)
                {
                    wfd.SetSeq(nSeq);
                }
            }
        }

        /// <summary>
        /// Removes at most one field of that category, the last one found, then appends rField at
        /// the end, so a replaced field moves to the end of the list; the result is always true.
        /// </summary>
        public  bool SetField(WCFieldCateID fCateID, ref WSField rField)
        {
            lock (thislock) 
            {
                for (int i = m_rField.Count - 1; i >= 0; --i)
                {
                    if (m_rField[i].GetCateID() == fCateID)
                    {
                        m_rField.RemoveAt(i);
                        break;
                    }
                }
                m_rField.Add(rField);
            }
            return true;
        }

        /// <summary>
        /// Passes nIdx to each field's Finial in list order.
        /// </summary>
        public void Finial(int nIdx)
        {
            lock (thislock) 
            {
                foreach (WSField wsfd in m_rField)
                {
                    wsfd.Finial(nIdx);
                }
            }
        }
    }


}
