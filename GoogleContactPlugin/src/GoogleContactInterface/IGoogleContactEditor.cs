/*
 * Declares what a contact editor offers: tracking contacts under edit by URI, logging in to
 * Picasa, moving data between a WSCard and a Google contact, and reading photo fields, etags and
 * update times. Members report success as a bool or as a result type nested in GoogleContactImpl,
 * and hand data back through ref parameters, so callers must pass assignable variables.
 */
using System;
using System.Collections.Generic;
using MiriVio;
using WSBUtility;
using WSBSystem;
using Google.GData.Client;
using Google.GData.Contacts;
using Google.Contacts;
using Google.GData.Photos;
using Google.GData.Extensions;

namespace GoogleContactPlugin.GoogleContactInterface
{
    /// <summary>
    /// 保存联系人编辑的interface
    /// </summary>
    interface IGoogleContactEditor
    {
        /// <summary>
        /// The contact comes back through the ref parameter, and the bool tells whether the call
        /// succeeded.
        /// </summary>
        bool GetEditingContact(string strURI, ref IGoogleContact editingContact);

        bool LoginPicasa(string strUserID, string strPassword);
        bool AddEditingContact(IGoogleContact editingContact);
        bool RemoveEditingContact(string strURI);

        // 从相册中删除整个用户。用户只能和一个相册绑定
        bool DeleteAllPhoto(string strURI);

        bool IsCurrentEditingContact(string strURI);

        bool SetContactPhotoField(ContactsService constactservice, string strURI,
                   ulong googleFieldID,
                   string stfFileName);

        /// <summary>
        /// The front and back etag and time pairs are passed by ref, so the call can both read and
        /// replace them.
        /// </summary>
        GoogleContactImpl.RTN_SETCARD SetContactByCard(string strURI, ref WSCard rCard, ref Google.GData.Client.Feed<Group> rGroup,
                           ref ContactsRequest rContactRequset, ref List<GroupMembership> rAddList,
                            ref string FrontEtag, ref string BackEtag, ref DateTime FrontTime, ref DateTime BackTime,
                            ref XBackgroundWorkerEX worker, bool canCancel, ref string strMsg);

        // 只做Link的换绑
        GoogleContactImpl.RTN_SETCARD SetContactLink(string strURI, ref bool bModify);

        /// <summary>
        /// Unlike SetContactByCard, this takes the account and password directly.
        /// </summary>
        GoogleContactImpl.GetContactRtn GetContactByCard(string strURI, ref WSCard rCard, ref Google.GData.Client.Feed<Group> rGroup, string strAcnt, string strPw,
                                              ref bool bWithGoogleCate, ref string FrontEtag, ref string BackEtag, ref DateTime FrontTime, ref DateTime BackTime);

        bool UpdateLogo(string strURI, WSCard rCard, string strTmpurl, string strAcnt, string strPassword,ref DateTime dtUpdateTime);

        string GetEtag(string strURI, ref DateTime dtUpdateTime);

        /// <summary>
        /// 将Contact的日志可以转成以下信息，Value为DateTime
        ///  GOOGLEFIELD_EDITDATE,（日志修改时间）,GOOGLEFIELD_SUBMITDATE,（日志创建时间）
        /// </summary>
        //ONLY DATE FOR UPDATE LOGO!!!!
        bool GetGoogleContactField(string strURI, ulong googleContactFieldID, ref DateTime out_TimeValue);
        /// <summary>
        /// Overload without a password, beside the two-argument LoginPicasa above.
        /// </summary>
        bool LoginPicasa(string strUserID);
      }
}
