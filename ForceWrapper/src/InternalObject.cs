using System;
using System.Collections.Generic;
using System.Globalization;

namespace ForceWrapper
{
    /// <summary>
    /// Shapes of the REST answers that AdvancedForceClient, AdvancedAuthClient and
    /// SalesforceManager read; only the members they use.
    /// </summary>
    internal static class InternalObject
    {
        /// <summary>
        /// The resource list of one API version.
        /// </summary>
        internal class ForceResource
        {
            public string sobjects;
            public string query;
            public string identity;
        }

        internal class ForceDescribe
        {
            public List<ForceField> Fields { get; set; }
        }

        internal class ForceField
        {
            public string Name { get; set; }
            public bool Custom { get; set; }
            public bool Createable { get; set; }
            public bool Updateable { get; set; }
        }

        /// <summary>
        /// One entry of the version list; sorted by number, so "9.0" comes before "36.0".
        /// </summary>
        internal class ForceVersion : IComparable<ForceVersion>
        {
            public string Version { get; set; }

            public int CompareTo(ForceVersion other)
            {
                return Number(Version).CompareTo(Number(other?.Version));
            }

            private static decimal Number(string version)
            {
                decimal.TryParse(version, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal number);
                return number;
            }
        }

        internal class SObject
        {
            public string name;
        }
    }
}
