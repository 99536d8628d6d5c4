/*
 * Keeps contacts in memory as an ArrayList of IGoogleContact and finds or removes one by matching
 * a URI against each contact's server URI or temporary URI. ResetContactPool stores the caller's
 * list itself rather than a copy, so later adds and removes through the pool change that same
 * list.
 */
using System;
using System.Collections;
using GoogleContactPlugin.GoogleContactInterface;
using WSBSystem;
using WSBUtility;
namespace GoogleContactPlugin.GoogleContactImpl
{
    class GoogleContactPool : IGoogleContactPool
    {
        private ArrayList googleContacts;


        public GoogleContactPool()
        {
            googleContacts = new ArrayList();
        }

        /// <summary>
        /// After this call the pool and the caller share one list object.
        /// </summary>
        public bool ResetContactPool(ArrayList newContacts)
        {
            googleContacts = newContacts;
            return true;
        }

        /// <summary>
        /// Add a contact to contatc pool
        /// </summary>
        /// <param name="googleContact">a contact to add to contact pool</param>
        public bool AddContact(IGoogleContact googleContact)
        {
            try
            {
                googleContacts.Add(googleContact);
            }
            catch (Exception e)
            {
                // Any exception from Add is reported as false without logging.
                string str = e.Message.ToString();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Scans in list order and returns the first hit. For each contact the server URI is tested
        /// before the temporary URI, and a temporary URI equal to the empty string is never
        /// matched. When nothing matches, googleContact keeps the value it came in with.
        /// </summary>
        public bool FindContact(string strTargerURI, ref IGoogleContact googleContact)
        {
            try
            {
                IGoogleContact IGetContact = new GoogleContact();
                string strInnerTmpURI = string.Empty;
                string strInnerURI = string.Empty;
                for (int i = 0; i < googleContacts.Count; i++)
                {
                    IGetContact = (IGoogleContact)googleContacts[i];
                    if (IGetContact != null)
                    {
                        strInnerTmpURI = IGetContact.GetTempURI();
                        strInnerURI = IGetContact.GetURI();

                        if (strInnerURI != null && strTargerURI.Equals(strInnerURI))
                        {
                            googleContact = IGetContact;
                            return true;
                        }
                        else if (((strInnerTmpURI != "") && (strTargerURI.Equals(strInnerTmpURI))))
                        {
                            googleContact = IGetContact;
                            return true;
                        }

                    }
                }
                return false;
            }
            catch (Exception e)
            {
                WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.WARNING, "FindContact" + e.Message);
                return false;
            }
        }

        /// <summary>
        /// FindContact's result is ignored, so when nothing matches, the blank GoogleContact made
        /// here is what gets passed to Remove. At most the first matching contact is removed.
        /// </summary>
        public void RemoveContact(string strURI)
        {
            IGoogleContact googleContact = new GoogleContact();
            FindContact(strURI, ref googleContact);
            googleContacts.Remove(googleContact);
        }

        public int GetContactCount()
        {
            return googleContacts.Count;
        }
    }
}
