using MiriVio;

namespace WSAUtilityUI
{
    /// <summary>
    /// A field group offered in the search dialogs' field lists; the list shows its name.
    /// </summary>
    public class LShareGroup
    {
        public SHARE_GROUP ID;
        public string Name;

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// A field category offered in the search dialogs' lists; the list shows its name.
    /// </summary>
    public class LFieldCate
    {
        public WCFieldCateID ID;
        public string Name;

        public override string ToString()
        {
            return Name;
        }
    }
}
