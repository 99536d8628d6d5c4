/*
 * Declares contact creation, returning the URI and new contact by reference.
 */
namespace GoogleContactPlugin.GoogleContactInterface
{
		interface IGoogleContactCreator
		{
				bool CreateContact(ref string strURI, ref IGoogleContact newContact);
		}
}
