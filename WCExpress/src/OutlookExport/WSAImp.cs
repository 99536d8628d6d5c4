using System;

namespace OutlookExport
{
    public class WSAImp
    {
        // Define the status messages.
        public enum eStatusMsg
        {
            Success = 1,
            AP_NotFound = 2,
            Wrong_ID_PW = 3,
            Other_Error = 4,
            InsufficientPermissions = 5,
            Path_Not_Found = 6
        }

        // Initialize the class.
        public virtual WSAImp.eStatusMsg Init()
        {
            return default(WSAImp.eStatusMsg);
        }

        // Initialize with store ID and contact name.
        public virtual bool Init(ref string strStoreID, ref string strEntryID, ref string strContactName, bool bKeepID = true)
        {
            return false;
        }

        // Sign in with the given key, username, and password.
        public virtual WSAImp.eStatusMsg SignIn(ref string strKey, ref string UserName, ref string PassWord)
        {
            return default(WSAImp.eStatusMsg);
        }

        // Sign off.
        public virtual bool SignOff()
        {
            return false;
        }

        // Get the count of contacts.
        public virtual bool GetContactCount(out int out_Count)
        {
            out_Count = 0;
            return false;
        }

        // Get contact ID by index.
        public virtual bool GetContactIDByIndex(int index, out string strID, out DateTime updatetime)
        {
            strID = "";
            updatetime = new DateTime();
            return false;
        }

        // Set contact by card.
        public virtual bool SetContactByCard(string strID, MiriVio.WSCard rCard, ref DateTime daUpdateTime, bool IsKeepImg)
        {
            return false;
        }

        // Get contact by card.
        public virtual bool GetContactByCard(string strID, ref MiriVio.WSCard rCard, bool IsKeepCategoryInfo)
        {
            return false;
        }

        // Create a new contact.
        public virtual bool CreateContact(out string strTempID)
        {
            strTempID = "0";
            return false;
        }

        // Delete a contact.
        public virtual WSAImp.eStatusMsg DeleteContact(string strID)
        {
            return default(WSAImp.eStatusMsg);
        }
    }
}
