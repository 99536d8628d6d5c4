using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace WKernelObj
{
    [Serializable]
    public class WSUserCustomGroup : WSGroup,ISerializable
    {
        public void GetObjectData(SerializationInfo info, StreamingContext sc)
        {
            info.AddValue("WSUserCustomGroup.m_rField", m_rField);
        }

        public WSUserCustomGroup(SerializationInfo info, StreamingContext ctxt)
        {
            m_rField = (List<WSField>)info.GetValue("WSUserCustomGroup.m_rField",
              typeof(List<WSField>));
        }

        public WSUserCustomGroup()
        {
        }
    }

    [Serializable]
    public class WSOrgianGroup : WSGroup, ISerializable
    {
        public void GetObjectData(SerializationInfo info, StreamingContext sc)
        {
            info.AddValue("WSOrgianGroup.m_rField", m_rField);
        }

        public WSOrgianGroup(SerializationInfo info, StreamingContext ctxt)
        {
            m_rField = (List<WSField>)info.GetValue("WSOrgianGroup.m_rField",
              typeof(List<WSField>));
        }

        public WSOrgianGroup()
        {
        }

        public string Company
        {
            get
            {
                return GetFieldString(WCFieldCateID.Company);
            }

            set
            {
                SetFieldString(WCFieldCateID.Company, value);
            }
        }

        public string Department
        {
            get
            {
                return GetFieldString(WCFieldCateID.Department);
            }

            set
            {
                SetFieldString(WCFieldCateID.Department, value);
            }
        }

        public string Position
        {
            get
            {
                return GetFieldString(WCFieldCateID.Position);
            }

            set
            {
                SetFieldString(WCFieldCateID.Position, value);
            }
        }
    }
}
