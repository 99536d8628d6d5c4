/*
 * Holds a print template file's header: its version, template type and list of template names. It
 * serializes these through ISerializable, storing each field under its own key. GetObjectData
 * writes three keys and the deserialization constructor reads back the same three, so renaming a
 * key on one side must be matched on the other.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace WSAPrintTemplate
{
    [Serializable()]
    public class HeaderData : ISerializable
    {
        private eTemplateType         m_eTemplateType   = eTemplateType.None;
        private List<TemplateName>    m_LS_TemplateName = null;
        private Version               m_vVersion        = null;
    
        /// <summary>
        /// The serialization runtime calls this when restoring an object; each key must match what
        /// GetObjectData wrote, or GetValue throws SerializationException.
        /// </summary>
        public HeaderData(SerializationInfo info, StreamingContext ctxt)
        {
            m_vVersion        = (Version)       info.GetValue("HeaderData.m_vVersion"       , typeof(Version));
            m_LS_TemplateName = (List<TemplateName>)info.GetValue("HeaderData.m_LS_TemplateName", typeof(List<TemplateName>));
            m_eTemplateType   = (eTemplateType) info.GetValue("HeaderData.m_eTemplateType"  , typeof(eTemplateType));
        }
    

        public void GetObjectData(SerializationInfo info, StreamingContext sc)
        {
            info.AddValue("HeaderData.m_vVersion"       , m_vVersion);
            info.AddValue("HeaderData.m_LS_TemplateName", m_LS_TemplateName);
            info.AddValue("HeaderData.m_eTemplateType"  , m_eTemplateType);
        }

        /// <summary>
        /// The list is stored by reference, so later changes the caller makes to it show through
        /// TemplateName.
        /// </summary>
        public HeaderData(Version vVersion, eTemplateType eTemplateType, List<TemplateName> LS_TemplateName)
        {
            m_vVersion        = vVersion;
            m_LS_TemplateName = LS_TemplateName;
            m_eTemplateType   = eTemplateType;
        }

        /// <summary>
        /// Only the name list can be replaced after construction; version and type stay as built.
        /// </summary>
        public List<TemplateName> TemplateName
        {
            get
            {
                return m_LS_TemplateName;
            }
            set
            {
                this.m_LS_TemplateName = value;
            }
        }

        public eTemplateType TemplateType
        {
            get
            {
                return m_eTemplateType;
            }
        }


        public Version Version
        {
            get
            {
                return m_vVersion;
            }
        }
    }
}
