/*
 * Writes a list of cards to a file in the current project's temp folder with BinaryFormatter and
 * reads it back, so copied cards are kept in a file rather than only in memory. WriteCard replaces
 * that file on each call. GetCard returns the stored list, or an empty one when there is nothing
 * usable. Both need a current project and log errors instead of throwing.
 */
using System;
using System.Collections.Generic;
using MiriVio;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

namespace WSBSystem
{
    /// <summary>
    /// Needed so BinaryFormatter can write this type; the object held in data must be serializable
    /// too.
    /// </summary>
    [Serializable]
    public class WSClipboardData
    {
        static public String ToDataString()
        {
            return "WSCLIPDATA";
        }

        public WSCLIPDATA_STATUS status;
        public Object data;
    }
    public class WSClipboardFile
    {
        static public void WriteCard(List<WSCard> vCard)
        {
            if (vCard == null)
                return;
            // The file name is appended directly to the folder path returned for WCP_TEMP.
            string clipName = WSSystem.GetSystem().GetCurrProject().GetPath(WCProject.ProjectFolderID.WCP_TEMP);
            clipName += "wsclip.dat_";
            try
            {
                // The old file is deleted first because FileMode.CreateNew throws when the file
                // already exists.
                if (File.Exists(clipName))
                {
                    File.Delete(clipName);
                }
                using (FileStream fs = new FileStream(clipName, FileMode.CreateNew, FileAccess.ReadWrite))
                {
                    BinaryFormatter b = new BinaryFormatter();
                    if (b != null)
                    {
                        b.Serialize(fs, vCard);
                        b = null;
                    }
                }
            }
            catch (Exception err)
            {
                WSSystem.GetSystem().WriteLog("WSClipboardFile", WSBUtility.LOG_LEVEL.ERROR, err.Message);
            }
        }

       /// <summary>
       /// Never returns null: a missing file, a read or deserialize error, or a stored object that
       /// is not a List&lt;WSCard&gt; all give an empty list.
       /// </summary>
       static public List<WSCard> GetCard()
        {
            List<WSCard> vCard = new List<WSCard>();

            if (vCard == null)
                return null;

            string clipName = WSSystem.GetSystem().GetCurrProject().GetPath(WCProject.ProjectFolderID.WCP_TEMP);
            clipName += @"\wsclip.dat_";


            if (File.Exists(clipName))
            {
                try
                {
                    using (FileStream fs = new FileStream(clipName, FileMode.Open, FileAccess.Read))
                    {
                        BinaryFormatter b = new BinaryFormatter();
                        if (b != null)
                        {
                            object temp = b.Deserialize(fs);
                            if (temp != null)
                            {
                                if (temp is List<WSCard>)
                                {
                                    vCard = (List<WSCard>)temp;
                                }
                            }
                            b = null;
                        }
                    }
                }
                catch(Exception err)
                {
                    WSSystem.GetSystem().WriteLog("WSClipboardFile", WSBUtility.LOG_LEVEL.ERROR, err.Message);
                }
            }
            return vCard;
        }

    }
}
