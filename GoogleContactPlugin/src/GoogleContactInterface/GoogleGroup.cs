/*
 * Plain data holder for one contact group: its ID, name, last change time, and whether it is a
 * system group.
 */
using System;
using Google.GData.Contacts;

namespace GoogleContactPlugin.GoogleContactInterface
{
    public class GoogleGroup
    {
        public String ID { get; set; }
        public bool IsSystem { get; set; }
        public String Name { get; set; }

        public DateTime LastModifyTime { get; set; }

        public GoogleGroup()
        {

        }
    }
}
