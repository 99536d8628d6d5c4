/*
 * Makes a field group serializable by storing only its field list under one named key; the special
 * constructor restores that list, replacing the empty one the base constructor created.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MiriVio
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
}
