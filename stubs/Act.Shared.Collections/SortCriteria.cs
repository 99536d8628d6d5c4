// Stand-in for the contact manager SDK's sort criterion (Act.Shared.Collections): a field and a direction.
using System.ComponentModel;

namespace Act.Shared.Collections
{
    public class SortCriteria
    {
        public object Field { get; }
        public ListSortDirection Direction { get; }

        public SortCriteria(object field, ListSortDirection direction)
        {
            Field = field;
            Direction = direction;
        }
    }
}
