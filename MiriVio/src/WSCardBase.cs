

/*
 * Declares the protected storage shared by classes derived from WSCardBase: capped WSGroupShare
 * lists for phone, email, web, IMS, address, date and social entries, a WSCateField category list,
 * WSMultiField lists, and WSGroups collections of name, user-custom and organization groups.
 */
namespace MiriVio
{
    public class WSCardBase
    {
        protected WSGroupShare m_gsPhone;
        protected WSGroupShare m_gsEmail;
        protected WSGroupShare m_gsWeb;
        protected WSGroupShare m_gsIms;
        protected WSGroupShare m_gsAddr;
        protected WSCateField m_gsCate;
        protected WSGroupShare m_gsDate;
        protected WSGroupShare m_gsSocial;



        protected WSMultiField m_gfPic;
        //都是普通字段
        protected WSMultiField m_rNormalField;
        protected WSMultiField m_UserDefine;
        protected WSMultiField m_NickName;
        protected WSGroups<WSNameGroup> m_NameGroups;
        protected WSGroups<WSUserCustomGroup> m_UserCustomGroups;
        protected WSGroups<WSOrgianGroup> m_nOrganizations;


    }
}
