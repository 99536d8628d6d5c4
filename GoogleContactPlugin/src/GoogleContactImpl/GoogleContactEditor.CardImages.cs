/*
 * Stores a contact's front and back card images as online photos and records where they are inside
 * the contact entry itself. Uploading through m_album returns user, album and photo IDs; a link
 * goes into a website whose label carries the side's tag, and the IDs are packed into "[ciid]" or
 * "[ppext2]" extended properties as "&KEY=value*" segments. The Set, Clear, Replace and
 * CusValueToID helpers write and parse those segments, so replacing or deleting an image can read
 * the old IDs back and delete the old photo. GetCardImageByID downloads by ID to a temp file, the
 * date-field methods act on contacts found in openedContacts, and LoginPicasa must create m_album
 * before the image calls.
 */
using System;
using System.Collections.Generic;
using GoogleContactPlugin.GoogleContactInterface;
using WSBUtility;
using Google.GData.Contacts;
using Google.GData.Extensions;
using System.IO;
using WSBSystem;

namespace GoogleContactPlugin.GoogleContactImpl
{
	partial class GoogleContactEditor : IGoogleContactEditor
	{
      /// <summary>
      /// Returns true only when the side's website tag is present and the first "[ciid]" property
      /// parses through CusValueToID; strAlbumID can already be written when the result is false.
      /// </summary>
      public bool GetAlbumIDPhotoID(bool bFront, ContactEntry contactEntry,
      ref string strAlbumID, ref string strPhotoID)
      {
         string strValue = null;
         if (bFront)
            strValue = GetWebField(contactEntry, "[fci]");
         else
            strValue = GetWebField(contactEntry, "[rci]");
         
         // With no website link for this side no image is recorded, so the extended properties are
         // not searched.
         if (string.IsNullOrEmpty(strValue))
            return false;

         string strCusValue = null;
         for (int i = 0; i < contactEntry.ExtendedProperties.Count; i++)
         {
				ExtendedProperty exCur = contactEntry.ExtendedProperties[i];
            if (exCur.Name != null && exCur.Name.Length > 0)
            {
               // Only the first property whose name contains "[ciid]" is used, and it is matched
               // anywhere in the name.
               if (exCur.Name.IndexOf("[ciid]") >= 0)
               {
                  strCusValue = exCur.Value;
                  break;
               }
            }
         }

         // The value holds segments for both sides, and CusValueToID picks out this side's pair.
         if (strCusValue != null && strCusValue.Length > 0)
         {
            bool bRtn = false;
            if (bFront)
               bRtn = CusValueToID(strCusValue, true, ref strAlbumID, ref strPhotoID);
            else
               bRtn = CusValueToID(strCusValue, false, ref strAlbumID, ref strPhotoID);
            if (bRtn)
            {
               return true;
            }

         }

         return false;
      }

      public bool GetPhotoEtag(ref string strEtag, string strAlbumID, string strPhotoID)
      {
         // m_album is used without a null check, so LoginPicasa must have run first.
         if (m_album.GetPhotoEtag(ref strEtag, strAlbumID, strPhotoID))
         {
            return true;
         }
         return false;
      }

      /// <summary>
      /// Downloads one photo into the temp folder and hands back its local path in strFieldGet,
      /// which is set only when GetPhoto reports GPR_SUCCESS; with no album it returns GRP_FAIL at
      /// once.
      /// </summary>
      public PicasaAlbum.GetPhotoRtn GetCardImageByID(bool bFront, string strAlbumID, string strPhotoID,
         ref string strFieldGet)
      {
         PicasaAlbum.GetPhotoRtn nRtn;
			string strPath = "";

			if (m_album != null)
         {
				strPath = tempPath;

            if (!Directory.Exists(strPath))
               Directory.CreateDirectory(strPath);

				// tempPath is joined by plain concatenation, so it must end with a separator; a
				// new GUID per call gives each download its own file name.
				strPath = strPath + Guid.NewGuid().ToString();
				strPath = strPath + ".jpg";

				// The path goes in by ref, so strFieldGet receives whatever path GetPhoto leaves
				// in it.
				nRtn = m_album.GetPhoto(strAlbumID, strPhotoID, ref strPath);

            if (nRtn == PicasaAlbum.GetPhotoRtn.GPR_SUCCESS)
            {
               strFieldGet = strPath;
               return nRtn;
            }
         }
         else
            return PicasaAlbum.GetPhotoRtn.GRP_FAIL;

         return nRtn;
      }

      /// <summary>
      /// Builds a photo-page link from photo and user IDs; the album ID is accepted but not used.
      /// Example: user "u1", photo "p9" gives a query ending in pid=p9&amp;oid=u1.
      /// </summary>
      private string GetGooglePlusPath(string strUserID, string strAlbumID, string strPhotoID)
      {
         string strPath = "";
         string strPre = "https://plus.google.com/photos?pid=";
			strPath = strPre + strPhotoID + "&oid=" + strUserID;
         return strPath;
      }

		/// <summary>
		/// The Drive-style link needs only the file ID, here passed as the photo ID.
		/// </summary>
		private string GetGoogleDrivePath(string strPhotoID)
		{
			return String.Format("https://drive.google.com/file/d/{0}/view", strPhotoID);
		}
	
		/// <summary>
		/// A non-empty path to an existing file uploads and records the image for one side; a null,
		/// empty or missing path takes the delete branch. An upload failure returns AddPhoto's code
		/// with the contact untouched, and the delete branch always returns APF_SUCCESS.
		/// </summary>
		public PicasaAlbum.AddPhotoFail UpdateCardImage(string strFile, bool bFront,
	ContactEntry contactEntry, ref string strEtag, ref string strMsg)
		{
			#region check image file
			if (!string.IsNullOrEmpty(strFile))
			{
				// A missing file becomes null here, so it deletes the side's image instead of
				// failing.
				if (!File.Exists(strFile))
					strFile = null;
			}
			#endregion

			// Checked after the file test, so with no album neither upload nor delete changes the
			// contact.
			if (m_album == null)
				return PicasaAlbum.AddPhotoFail.APF_FAIL;

			//upload image
			if (strFile != null && strFile.Length > 0)
			{
				string strUserID = null;
				string strAlbumID = null;
				string strPhotoID = null;
				string strError = null;
				PicasaAlbum.AddPhotoFail nRtn = m_album.AddPhoto(strFile, ref strUserID,
					ref strAlbumID, ref strPhotoID, ref strError, ref strMsg);
				// Logs the upload result before it is checked, so failures are logged too.
				WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.DEBUG, "UpdateCardImage nRtn =  " + nRtn.ToString());

				string strGetPath = "";
				// Empty user and album IDs select the Drive-style link built from the photo ID
				// alone; any other result gets the photo-page link.
				if (string.IsNullOrEmpty(strUserID) && string.IsNullOrEmpty(strAlbumID))
					strGetPath = GetGoogleDrivePath(strPhotoID);
				else
					strGetPath = GetGooglePlusPath(strUserID, strAlbumID, strPhotoID);

				if (nRtn == PicasaAlbum.AddPhotoFail.APF_SUCCESS)
				{
					#region record url
					// The new photo's etag is returned to the caller by ref; the call's result is
					// not checked.
					GetPhotoEtag(ref strEtag, strAlbumID, strPhotoID);

					bool bFind = false;
					bool bFind2 = false;
					// Only the first website whose label contains the side's tag gets the new
					// link, and the loop stops there.
					foreach (Website website in contactEntry.Websites)
					{
						if (bFront)
						{
							if (website.Label != null)
							{
								if (website.Label.IndexOf("[fci]") >= 0) //fci
								{
									website.Href = strGetPath;
									bFind = true;
									bFind2 = true;
								}
							}
						}
						else
						{
							if (website.Label != null)
							{
								if (website.Label.IndexOf("[rci]") >= 0) //rci
								{
									website.Href = strGetPath;
									bFind = true;
									bFind2 = true;
								}
							}
						}
						if (bFind)
							break;
						if (bFind2)
							break;
					}

					// With no tagged website yet, one is added whose label ends in the side's tag,
					// so later lookups by tag find it.
					if ((bFind == false) || (bFind2 == false))
					{
						Website website2 = new Website();
						if (bFront)
						{
							website2.Label = "Front Side Image[fci]";
						}
						else
						{
							website2.Label = "Back Side Image[rci]";
						}
						website2.Href = strGetPath;
						if (strError != null && strError.Length > 0)
							contactEntry.Websites.Add(website2);
						else if ((strGetPath != null) && (strGetPath.Length > 0))
							contactEntry.Websites.Add(website2);
					}
					#endregion


					#region record path
					bFind = false;
					bFind2 = false;
					// Each property is checked for both tags, so the album and Drive records are
					// updated in the same pass.
					foreach (ExtendedProperty cusValue in contactEntry.ExtendedProperties)
					{
						if (cusValue.Name != null)
						{
							if (cusValue.Name.IndexOf("[ciid]") >= 0) //[ciid]
							{
								// Replacement runs in three steps: clear this side's old segments
								// while reading the old IDs, delete the old photo, write the new
								// IDs. Example, front side: "&FAID=a1*&FPID=p1*&BAID=a2*&BPID=p2*"
								// clears to "&BAID=a2*&BPID=p2*" with old IDs a1 and p1, then
								// becomes "&BAID=a2*&BPID=p2*&FAID=a9*&FPID=p9*".
								string strValue = cusValue.Value;
								if (!string.IsNullOrEmpty(strValue))
								{
									string OldAlbumID = null;
									string OldPhotoID = null;
									if (!string.IsNullOrEmpty(strValue))
									{
										if (bFront)
											ClearCusValue(ref strValue, true, ref OldAlbumID, ref OldPhotoID);
										else
											ClearCusValue(ref strValue, false, ref OldAlbumID, ref OldPhotoID);
									}
									// The old album photo is deleted only when both old IDs were
									// found.
									if (!string.IsNullOrEmpty(OldAlbumID) && !string.IsNullOrEmpty(OldPhotoID))
									{
										m_album.DeletePhoto(OldAlbumID, OldPhotoID);
									}

									if (bFront)
										SetIDtoCusValue(ref strValue, true, strAlbumID, strPhotoID);
									else
										SetIDtoCusValue(ref strValue, false, strAlbumID, strPhotoID);

									cusValue.Value = strValue;

									bFind = true;
								}
							}
						}

						//support google drive
						if (cusValue.Name != null)
						{
							// Same replace sequence for the Drive record, but its old file is
							// deleted by photo ID alone through DriveRestApi.
							if (cusValue.Name.IndexOf("[ppext2]") >= 0) //ppext2
							{
								string strValue = cusValue.Value;
								if (!string.IsNullOrEmpty(strValue))
								{
									string OldAlbumID = null;
									string OldPhotoID = null;
									if (!string.IsNullOrEmpty(strValue))
									{
										if (bFront)
											ClearCusValue2GDrive(ref strValue, true, ref OldAlbumID, ref OldPhotoID);
										else
											ClearCusValue2GDrive(ref strValue, false, ref OldAlbumID, ref OldPhotoID);
									}
									if (!string.IsNullOrEmpty(OldPhotoID))
									{
										GoogleLoginInfo.DriveRestApi.DeleteFile(OldPhotoID);
									}

									if (bFront)
										SetGDIDtoCusValue(ref strValue, true, strAlbumID, strPhotoID);
									else
										SetGDIDtoCusValue(ref strValue, false, strAlbumID, strPhotoID);

									cusValue.Value = strValue;

									bFind2 = true;
								}
							}
						}
					}

					// No "[ciid]" property with a value existed, so one is built from nothing.
					// Trace: null becomes "&FAID=a9*", then "&FPID=" is absent and "&FPID=p9*" is
					// appended, giving "&FAID=a9*&FPID=p9*". A null album ID still yields
					// "&FAID=*".
					if (bFind == false)
					{
						string strVoid = null;
						if (bFront)
							SetIDtoCusValue(ref strVoid, true, strAlbumID, strPhotoID);
						else
							SetIDtoCusValue(ref strVoid, false, strAlbumID, strPhotoID);

						ExtendedProperty cusValue = new ExtendedProperty();
						cusValue.Name = "CardImageID[ciid]";
						cusValue.Value = strVoid;
						if (strVoid.Length > 0)
							contactEntry.ExtendedProperties.Add(cusValue);
					}

					if (bFind2 == false)
					{
						// A new Drive record is created only when the upload returned no album ID,
						// while the "[ciid]" record above is created in either case.
						if (string.IsNullOrEmpty(strAlbumID))
						{
							string strVoid = null;
							if (bFront)
								SetGDIDtoCusValue(ref strVoid, true, strAlbumID, strPhotoID);
							else
								SetGDIDtoCusValue(ref strVoid, false, strAlbumID, strPhotoID);

							ExtendedProperty cusValue = new ExtendedProperty();
							cusValue.Name = "CardImageID[ppext2]";
							cusValue.Value = strVoid;
							if (strVoid.Length > 0)
								contactEntry.ExtendedProperties.Add(cusValue);
						}
					}
					#endregion

					return PicasaAlbum.AddPhotoFail.APF_SUCCESS;
				}
				else
				{
					// Any code other than APF_SUCCESS is passed back with no website or property
					// changed.
					return nRtn;
				}
			}
			else//delete image
			{
				#region remove image id
				bool bFind = false;
				string OldAlbumID = null;
				string OldPhotoID = null;
				// Delete branch: the side's website link is removed first, then its ID segments,
				// then the stored photos.
				foreach (Website website in contactEntry.Websites)
				{
					if (bFront)
					{
						if (website.Label != null)
						{
							if (website.Label.IndexOf("[fci]") >= 0) //fci
							{
								bFind = true;
								// break follows the Remove at once, so the foreach does not go on
								// over the changed collection.
								contactEntry.Websites.Remove(website);
								break;
							}
						}
					}
					else
					{
						if (website.Label != null)
						{
							if (website.Label.IndexOf("[rci]") >= 0) //rci
							{
								contactEntry.Websites.Remove(website);
								bFind = true;
								break;
							}
						}
					}
				}

				// The flags and old IDs are reset so the album pass starts fresh.
				bFind = false;
				OldAlbumID = null;
				OldPhotoID = null;
				foreach (ExtendedProperty cusValue in contactEntry.ExtendedProperties)
				{
					if (cusValue.Name != null)
					{
						if (cusValue.Name.IndexOf("[ciid]") >= 0) //[ciid]
						{
							string strValue = cusValue.Value;
							if (!string.IsNullOrEmpty(strValue))
							{
								if (bFront)
									ClearCusValue(ref strValue, true, ref OldAlbumID, ref OldPhotoID);
								else
									ClearCusValue(ref strValue, false, ref OldAlbumID, ref OldPhotoID);
								// If clearing leaves nothing, as when the value held only this
								// side's segments, the property is removed; otherwise the other
								// side's segments stay.
								if (strValue.Length > 0)
									cusValue.Value = strValue;
								else
									contactEntry.ExtendedProperties.Remove(cusValue);

								bFind = true;
								break;
							}
						}
					}
				}
				// Deletion follows any processed "[ciid]" property, so the IDs passed are null
				// when the value held no segments for this side.
				if (bFind)
				{
					m_album.DeletePhoto(OldAlbumID, OldPhotoID);
				}


				//support google drive
				bFind = false;
				OldAlbumID = null;
				OldPhotoID = null;
				foreach (ExtendedProperty cusValue in contactEntry.ExtendedProperties)
				{
					if (cusValue.Name != null)
					{
						if (cusValue.Name.IndexOf("[ppext2]") >= 0) //ppext2
						{
							string strValue = cusValue.Value;
							if (!string.IsNullOrEmpty(strValue))
							{
								if (bFront)
									ClearCusValue2GDrive(ref strValue, true, ref OldAlbumID, ref OldPhotoID);
								else
									ClearCusValue2GDrive(ref strValue, false, ref OldAlbumID, ref OldPhotoID);

								if (strValue.Length > 0)
									cusValue.Value = strValue;
								else
									contactEntry.ExtendedProperties.Remove(cusValue);

								bFind = true;
								break;
							}
						}
					}
				}

				if (bFind)
				{
					// The Drive file is deleted only when an old photo ID was read.
					if (!string.IsNullOrEmpty(OldPhotoID))
						GoogleLoginInfo.DriveRestApi.DeleteFile(OldPhotoID);
				}

				#endregion

				// Reached whether or not any link or record was found for this side.
				return PicasaAlbum.AddPhotoFail.APF_SUCCESS;
			}
		}

		/// <summary>
		/// Writes the side's album segment and then its photo segment, each as "&amp;KEY=value*",
		/// replacing a present key or appending.
		/// </summary>
		private void SetIDtoCusValue(ref string strURLCOM, bool bFrontSide, string strAlbumID, string strPhotoID)
		{
			string strKeyValue = null;
			string strNeedValue = null;
			if (bFrontSide)
			{
				strKeyValue = "&FAID=";
				strNeedValue = strKeyValue + strAlbumID + "*";
			}
			else
			{
				strKeyValue = "&BAID=";
				strNeedValue = strKeyValue + strAlbumID + "*";
			}
			ReplaceValue(ref strURLCOM, strKeyValue, strNeedValue);

			if (bFrontSide)
			{
				strKeyValue = "&FPID=";
				strNeedValue = strKeyValue + strPhotoID + "*";
			}
			else
			{
				strKeyValue = "&BPID=";
				strNeedValue = strKeyValue + strPhotoID + "*";
			}
			ReplaceValue(ref strURLCOM, strKeyValue, strNeedValue);
		}

		/// <summary>
		/// Only the photo ID is written, under the side's Drive key; strAlbumID is not used.
		/// </summary>
		private void SetGDIDtoCusValue(ref string strURLCOM, bool bFrontSide, string strAlbumID, string strPhotoID)
		{
			string strKeyValue = null;
			string strNeedValue = null;
			if (bFrontSide)
			{
				strKeyValue = "&FGDID=";
				strNeedValue = strKeyValue + strPhotoID + "*";
			}
			else
			{
				strKeyValue = "&BGDID=";
				strNeedValue = strKeyValue + strPhotoID + "*";
			}
			ReplaceValue(ref strURLCOM, strKeyValue, strNeedValue);
		}

		/// <summary>
		/// A null or empty value becomes the new segment itself. UpdateCardImage clears the side's
		/// segments first, so there the key is normally absent and the segment is appended to the
		/// end.
		/// </summary>
		private void ReplaceValue(ref string strURLCOM, string strKey, string strValue)
		{
			if ((strURLCOM == null) || (strURLCOM.Length == 0))
			{
				strURLCOM = strValue;
			}
			else
			{
				var nPos = strURLCOM.IndexOf(strKey);
				if (nPos >= 0)
				{
					int nEndPos = strURLCOM.IndexOf("*", nPos);
					if (nEndPos > 0)
					{
						strURLCOM = strURLCOM.Substring(0, nPos) + strValue + strURLCOM.Substring(nEndPos, strURLCOM.Length - nEndPos);
					}
					else
					{
						strURLCOM = strURLCOM + strValue;
					}
				}
				else
				{
					strURLCOM = strURLCOM + strValue;
				}
			}
		}


		/// <summary>
		/// Reads this side's album and photo IDs and cuts their segments, "*" included, out of
		/// strURLCOM. Example, back side: "&amp;BAID=a2*&amp;BPID=p2*" gives album "a2", leaving
		/// "&amp;BPID=p2*", then photo "p2", leaving "". A missing key leaves that ID unchanged.
		/// strURLCOM must not be null, which callers check.
		/// </summary>
		private void ClearCusValue(ref string strURLCOM, bool bFrontSide, ref string strAlbumID, ref string strPhotoID)
		{
			string strKeyID = null;
			string strKeyPhotoID = null;
			if (bFrontSide)
			{
				strKeyID = "&FAID=";
				strKeyPhotoID = "&FPID=";
			}
			else
			{
				strKeyID = "&BAID=";
				strKeyPhotoID = "&BPID=";
			}
			var nPosID = strURLCOM.IndexOf(strKeyID);
			if (nPosID >= 0)
			{
				int nPosIDEND = strURLCOM.IndexOf("*", nPosID);
				// IndexOf returns -1 when no "*" follows, so an unterminated segment is neither
				// read nor removed.
				if (nPosIDEND >= nPosID)
				{
					int nPosValueBegin = nPosID + strKeyID.Length;
					strAlbumID = strURLCOM.Substring(nPosValueBegin, nPosIDEND - nPosValueBegin);
					// The length runs from the key through the "*", so the whole segment goes.
					// Example: key at 0 and "*" at 8 remove 9 characters.
					RemoveString(ref strURLCOM, nPosID, nPosIDEND - nPosID + 1);
				}
			}

			// The photo key is looked up again in the shortened string, since removing the album
			// segment moved the positions.
			var nPosLinkID = strURLCOM.IndexOf(strKeyPhotoID);
			if (nPosLinkID >= 0)
			{
				int nPosLinkIDEND = strURLCOM.IndexOf("*", nPosLinkID);
				if (nPosLinkIDEND >= nPosLinkID)
				{
					int nPosValueBegin = nPosLinkID + strKeyPhotoID.Length;
					strPhotoID = strURLCOM.Substring(nPosValueBegin, nPosLinkIDEND - nPosValueBegin);
					RemoveString(ref strURLCOM, nPosLinkID, nPosLinkIDEND - nPosLinkID + 1);
				}
			}
		}

		/// <summary>
		/// Same parsing as ClearCusValue with the side's Drive key for the photo ID; an album
		/// segment for the side is also cut out if present.
		/// </summary>
		private void ClearCusValue2GDrive(ref string strURLCOM, bool bFrontSide, ref string strAlbumID, ref string strPhotoID)
		{
			string strKeyID = null;
			string strKeyPhotoID = null;
			if (bFrontSide)
			{
				strKeyID = "&FAID=";
				strKeyPhotoID = "&FGDID=";
			}
			else
			{
				strKeyID = "&BAID=";
				strKeyPhotoID = "&BGDID=";
			}
			var nPosID = strURLCOM.IndexOf(strKeyID);
			if (nPosID >= 0)
			{
				int nPosIDEND = strURLCOM.IndexOf("*", nPosID);
				if (nPosIDEND >= nPosID)
				{
					int nPosValueBegin = nPosID + strKeyID.Length;
					strAlbumID = strURLCOM.Substring(nPosValueBegin, nPosIDEND - nPosValueBegin);
					RemoveString(ref strURLCOM, nPosID, nPosIDEND - nPosID + 1);
				}
			}

			var nPosLinkID = strURLCOM.IndexOf(strKeyPhotoID);
			if (nPosLinkID >= 0)
			{
				int nPosLinkIDEND = strURLCOM.IndexOf("*", nPosLinkID);
				if (nPosLinkIDEND >= nPosLinkID)
				{
					int nPosValueBegin = nPosLinkID + strKeyPhotoID.Length;
					strPhotoID = strURLCOM.Substring(nPosValueBegin, nPosLinkIDEND - nPosValueBegin);
					RemoveString(ref strURLCOM, nPosLinkID, nPosLinkIDEND - nPosLinkID + 1);
				}
			}
		}

		/// <summary>
		/// Cuts nLength characters from nStartPos; out-of-range or non-positive input leaves the
		/// string unchanged without error. Example: "ab*cd", start 0, length 3 gives "cd".
		/// </summary>
		private void RemoveString(ref string strSrc, int nStartPos, int nLength)
		{
			if (nStartPos + nLength > strSrc.Length)
				return;
			if (nLength <= 0)
				return;
			if (nStartPos < 0)
				return;

			string str1 = strSrc.Substring(0, nStartPos);
			string str2 = strSrc.Substring((nStartPos + nLength), strSrc.Length - nLength - nStartPos);

			strSrc = str1 + str2;
		}

		/// <summary>
		/// The album segment must come first: without it the result is false and the photo ID is
		/// untouched. With the album but no photo segment the result is still true and strPhotoID
		/// keeps its passed-in value.
		/// </summary>
		private bool CusValueToID(string strURLCOM, bool bFrontSide, ref string strAlbumID, ref string strPhotoID)
		{
			if ((strURLCOM == null) || (strURLCOM.Length == 0)) return false;
			strURLCOM.ToUpper();
			bool bRetIsCutted = false;

			if (bFrontSide == true)
			{
				var nPosID = strURLCOM.IndexOf("&FAID=");
				if (nPosID >= 0)
				{
					var nEndPos = strURLCOM.IndexOf("*", nPosID);
					if (nEndPos >= nPosID)
					{
						int nStartPos = nPosID + "&FAID=".Length;
						strAlbumID = strURLCOM.Substring(nStartPos, nEndPos - nStartPos);
						bRetIsCutted = true;
					}
				}

				// Returning here stops the photo segment from being read when the album segment is
				// absent.
				if (!bRetIsCutted) return bRetIsCutted;

				var nPosLinkID = strURLCOM.IndexOf("&FPID=");
				if (nPosLinkID >= 0)
				{
					var nEndPos = strURLCOM.IndexOf("*", nPosLinkID);
					if (nEndPos >= nPosLinkID)
					{
						int nStartPos = nPosLinkID + "&FPID=".Length;
						strPhotoID = strURLCOM.Substring(nStartPos, nEndPos - nStartPos);
						return true;
					}

				}
			}
			else
			{
				var nPosID = strURLCOM.IndexOf("&BAID=");
				if (nPosID >= 0)
				{
					var nEndPos = strURLCOM.IndexOf("*", nPosID);
					if (nEndPos >= nPosID)
					{
						int nStartPos = nPosID + "&BAID=".Length;
						strAlbumID = strURLCOM.Substring(nStartPos, nEndPos - nStartPos);
						bRetIsCutted = true;
					}
				}

				if (!bRetIsCutted) return bRetIsCutted;

				var nPosLinkID = strURLCOM.IndexOf("&BPID=");
				if (nPosLinkID >= 0)
				{
					var nEndPos = strURLCOM.IndexOf("*", nPosLinkID);
					if (nEndPos >= nPosLinkID)
					{
						int nStartPos = nPosLinkID + "&BPID=".Length;
						strPhotoID = strURLCOM.Substring(nStartPos, nEndPos - nStartPos);
						return true;
					}
				}
			}


			return bRetIsCutted;
		}

		/// <summary>
		/// The new GoogleContact only serves as FindContact's ref target; the result is whether the
		/// URI is among the opened contacts.
		/// </summary>
		public bool IsCurrentEditingContact(string strURI)
		{
			IGoogleContact contactToEdit = new GoogleContact();
			var bret = openedContacts.FindContact(strURI, ref contactToEdit);
			if (bret == true)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		/// <summary>
		/// Returns false only when the contact is not open; field IDs the switch does not handle
		/// still return true with nothing changed.
		/// </summary>
		public bool SetGoogleContactField(string strURI, ulong googleContactFieldID, DateTime dtTimeValue)
		{
			IGoogleContact contactToEdit = new GoogleContact();
			var bret = openedContacts.FindContact(strURI, ref contactToEdit);
			if (!bret)
				return false;

			ContactEntry contactEntry = contactToEdit.GetContactEntry();
			GoogleContact.GoogleContactFieldID googleContactFieldIDADD = (GoogleContact.GoogleContactFieldID)googleContactFieldID;
			switch (googleContactFieldIDADD)
			{
				case GoogleContact.GoogleContactFieldID.GoogleContact_Birthday:

					{
						// A new DateTimeFormatInfo uses invariant settings, and formatting with
						// only a provider uses the general pattern, short date then long time.
						// Example: 5 March 1990 14:00 gives "1990-03-05 14:00:00", cut to
						// "1990-03-05".
						System.Globalization.DateTimeFormatInfo dateFormatInfo = new System.Globalization.DateTimeFormatInfo();
						dateFormatInfo.ShortDatePattern = @"yyyy-MM-dd";
						dateFormatInfo.DateSeparator = @"-";
						dateFormatInfo.FullDateTimePattern = @"yyyy-MM-dd";
						string strFormat = dtTimeValue.ToString(dateFormatInfo);
						if (strFormat.Length >= 10)
							contactEntry.Birthday = strFormat.Substring(0, 10);
					}
					break;
				case GoogleContact.GoogleContactFieldID.GoogleContact_ANNIVERSARY:
					{
						bool bfind = false;
						// Only the first event whose relation equals "anniversary" exactly is
						// changed, with start and end both set to the given time.
						for (int i = 0; i < contactEntry.Events.Count; i++)
						{
							Event eventCur = contactEntry.Events[i];
							if (eventCur.Relation == "anniversary")
							{
								eventCur.When.StartTime = dtTimeValue;
								eventCur.When.EndTime = dtTimeValue;
								bfind = true;
								break;
							}
						}
						// With no such event, a new all-day event with that relation is added.
						if (!bfind)
						{
							Event eventCur = new Event();
							eventCur.Relation = "anniversary";
							eventCur.When = new When(dtTimeValue, dtTimeValue, true);
							contactEntry.Events.Add(eventCur);
						}
					}
					break;
				case GoogleContact.GoogleContactFieldID.GoogleContact_Other_Event:
					{
						util.DebugMessage("GoogleContact_Other_Event");
						bool bfind = false;
						for (int i = 0; i < contactEntry.Events.Count; i++)
						{
							Event eventCur = contactEntry.Events[i];
							if (eventCur.Relation == "other")
							{
								eventCur.When.StartTime = dtTimeValue;
								eventCur.When.EndTime = dtTimeValue;
								bfind = true;
								break;
							}
						}
						util.DebugMessage("GoogleContact_Other_Event2");
						if (!bfind)
						{
							Event eventCur = new Event();
							eventCur.Relation = "other";
							eventCur.When = new When(dtTimeValue, dtTimeValue, true);
							contactEntry.Events.Add(eventCur);
							// This break leaves the switch early, so the third debug message is
							// only logged when an existing event was updated.
							break;
						}
						util.DebugMessage("GoogleContact_Other_Event3");
					}
					break;
				case GoogleContact.GoogleContactFieldID.GoogleContact_Update_Time:
					contactEntry.Updated = dtTimeValue;
					break;
				default:
					break;
			}
			return true;
		}

		/// <summary>
		/// Returns false when the contact is not open or the field ID is not handled. For a handled
		/// field it returns true even when nothing is stored, leaving timeValue as passed in.
		/// </summary>
		public bool GetGoogleContactField(string strURI, ulong googleContactFieldID, ref DateTime timeValue)
		{
			IGoogleContact contactToGet = new GoogleContact();
			bool bret = openedContacts.FindContact(strURI, ref contactToGet);
			if (!bret)
			{
				util.DebugMessage("error to find contact, uri:" + contactToGet.GetTempURI());
				return false;
			}

			ContactEntry contactEntry = contactToGet.GetContactEntry();
			util.DebugMessage("GetGoogleContactField in time id= " + ((GoogleContact.GoogleContactFieldID)googleContactFieldID).ToString());
			switch ((GoogleContact.GoogleContactFieldID)googleContactFieldID)
			{
				case GoogleContact.GoogleContactFieldID.GoogleContact_Birthday:
					{
						if (contactEntry.Birthday != null)
						{
							DateTime dtBirthday;
							// Full dates are tried with invariant settings, then the year-less
							// "--MM-dd" form; if both fail, timeValue is left unchanged.
							if (DateTime.TryParse(contactEntry.Birthday, new System.Globalization.DateTimeFormatInfo(), System.Globalization.DateTimeStyles.None, out dtBirthday)
								|| DateTime.TryParseExact(contactEntry.Birthday, "--MM-dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dtBirthday))
								timeValue = dtBirthday;
						}
						break;
					}
				case GoogleContact.GoogleContactFieldID.GoogleContact_ANNIVERSARY:
					{
						for (int i = 0; i < contactEntry.Events.Count; i++)
						{
							Event eventCur = contactEntry.Events[i];
							if (eventCur.Relation == "anniversary")
							{
								// The first matching event ends the search even when it has no
								// When, leaving timeValue unchanged.
								if (eventCur.When != null)
									timeValue = eventCur.When.StartTime;
								break;
							}
						}
					}
					break;
				case GoogleContact.GoogleContactFieldID.GoogleContact_Other_Event:
					{
						for (int i = 0; i < contactEntry.Events.Count; i++)
						{
							Event eventCur = contactEntry.Events[i];
							if (eventCur.Relation == "other")
							{
								if (eventCur.When != null)
									timeValue = eventCur.When.StartTime;
								break;
							}
						}
					}
					break;
				case GoogleContact.GoogleContactFieldID.GoogleContact_Update_Time:
					timeValue = contactEntry.Updated;
					break;
				default:
					{
						util.DebugMessage("error to get Field :" + Convert.ToString(googleContactFieldID));
						return false;
					}
			}
			util.DebugMessage("GetGoogleContactField end");
			return true;
		}

		/// <summary>
		/// Creates m_album only once and reuses it on later calls; the result is whatever Open
		/// returns.
		/// </summary>
		public bool LoginPicasa(string strUserID)
		{
			if (m_album == null)
				m_album = new PicasaAlbum();

			return m_album.Open(strUserID, "WorldCard");
		}
	}
}
