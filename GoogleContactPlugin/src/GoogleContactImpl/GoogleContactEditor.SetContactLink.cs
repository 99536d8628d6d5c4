/*
 * Looks up an opened contact by URI and rewrites its tagged website links into a different
 * photo-link format. The first loop handles at most one website whose label contains "[fci]", and
 * the second handles at most one whose label contains "[rci]". In each case the rewritten entry is
 * moved to the end of the websites list, and bModify is set to true. GetString reads a localized
 * UI string by ID from the system's string table.
 */
using System;
using System.Web;

using Google.GData.Contacts;
using Google.GData.Extensions;

using MiriVio;
using WSBSystem;
using WSBUtility;
using GoogleContactPlugin.GoogleContactInterface;


namespace GoogleContactPlugin.GoogleContactImpl
{
    internal partial class GoogleContactEditor : IGoogleContactEditor
    {
        /// <summary>
        /// Returns RS_FAIL only when the URI is not among the opened contacts. Otherwise it returns
        /// RS_SUCCESS, even when no link was rewritten. bModify is only ever set to true, so the
        /// caller's starting value survives when nothing changes.
        /// </summary>
        public RTN_SETCARD SetContactLink(string strURI, ref bool bModify)
        {
            WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.INFO, "SetContactLink()...");

            WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.INFO, "strURI : " + strURI);

            // This placeholder instance is passed by ref and replaced by FindContact when the
            // lookup succeeds.
            IGoogleContact wGooglePluginContact = new GoogleContact();
            if (!openedContacts.FindContact(strURI, ref wGooglePluginContact))
            {
                WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.INFO, "FindContact failed, return RS_FAIL!!!");
                return RTN_SETCARD.RS_FAIL;
            }

            ContactEntry contactEntry = wGooglePluginContact.GetContact().ContactEntry;

            Website oldWebFront = null;
            Website oldWebBack = null;

            // Only hrefs containing this prefix are rewritten. Websites with other hrefs stay
            // untouched even when their label carries the tag.
            string starHead = "https://picasaweb.google.com/";
            string oid = "";
            string pid = "";
            string strtAll = "";
            int last_ = 0;

            for (int i = 0; i < contactEntry.Websites.Count; i++)
            {

                if (contactEntry.Websites[i].Label == null)
                {
                    continue;
                }
                if (contactEntry.Websites[i].Label.IndexOf("[fci]") < 0)
                {
                    continue;
                }

                oldWebFront = contactEntry.Websites[i];

                if (oldWebFront != null)
                {
                    if (oldWebFront.Href != null)
                    {
                        if (oldWebFront.Href.IndexOf(starHead) >= 0)
                        {
                            // Worked example: if the text after the prefix is "123/album#456", oid
                            // becomes "123" (the text before the first "/"), and pid becomes "456"
                            // (the text after the last "#").
                            strtAll = oldWebFront.Href.Substring(starHead.Length);
                            last_ = strtAll.IndexOf("/");
                            oid = strtAll.Substring(0, last_);
                            last_ = strtAll.LastIndexOf("#");
                            pid = strtAll.Substring(last_ + 1);
                            oldWebFront.Href = "https://plus.google.com/photos?pid=" + pid + "&oid=" + oid;
                            // Removing at i and appending moves the edited entry to the end of the
                            // list. Because the list has just changed under the index, the loop
                            // breaks right after.
                            contactEntry.Websites.RemoveAt(i);
                            contactEntry.Websites.Add(oldWebFront);

                            WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.INFO, "wbFront : " + oldWebFront);

                            bModify = true;
                            break;
                        }

                    }
                }
            }

            for (int i = 0; i < contactEntry.Websites.Count; i++)
            {

                if (contactEntry.Websites[i].Label == null)
                {
                    continue;
                }
                if (contactEntry.Websites[i].Label.IndexOf("[rci]") < 0)
                {
                    continue;
                }

                oldWebBack = contactEntry.Websites[i];

                if (oldWebBack != null)
                {
                    if (oldWebBack.Href != null)
                    {
                        if (oldWebBack.Href.IndexOf(starHead) >= 0)
                        {
                            // Same parsing as the front link: oid is the first path segment and
                            // pid is the text after the last "#".
                            strtAll = oldWebBack.Href.Substring(starHead.Length);
                            last_ = strtAll.IndexOf("/");
                            oid = strtAll.Substring(0, last_);
                            last_ = strtAll.LastIndexOf("#");
                            pid = strtAll.Substring(last_ + 1);
                            oldWebBack.Href = "https://plus.google.com/photos?pid=" + pid + "&oid=" + oid;
                            // The "[rci]" scan runs after the "[fci]" rewrite, so it sees the
                            // reordered list.
                            contactEntry.Websites.RemoveAt(i);
                            contactEntry.Websites.Add(oldWebBack);

                            WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.INFO, "wbBack : " + oldWebBack);

                            bModify = true;
                            break;
                        }
                    }
                }

            }

            WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.INFO, "SetContactLink() return RS_SUCCESS...done");

            return RTN_SETCARD.RS_SUCCESS;

        }
        /// <summary>
        /// Returns an empty string when no system instance exists; otherwise the ID is cast to int
        /// to index the resource table.
        /// </summary>
        private string GetString(MLG_WSBCARDFIELD.strID sID)
        {
            if (WSSystem.GetSystem() != null)
            {
                return WSSystem.GetSystem().GetUIString("WSBCARDFIELD.MLG", (int)sID);
            }
            return "";
        }
    }
}
