// Stand-in for the contact manager SDK's base of the entities that are changed in memory and then
// written to the database by Update().
namespace Act.Framework.MutableEntities
{
    public abstract class MutableEntity
    {
        public abstract void Update();
    }
}
