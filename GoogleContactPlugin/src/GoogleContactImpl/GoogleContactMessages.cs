/*
 * Declares the plugin's numeric error codes as a ulong-backed enum nested in an otherwise empty
 * class, with zero meaning no error.
 */
namespace GoogleContactPlugin.GoogleContactImpl
{
    public class GoogleContactMessages
    {
        public enum ErrorMessage : ulong
        {
            MSG_NO_ERROR = 0,
            MSG_CONNECT_ERROR = 1,
            /// <summary>
            /// Unnumbered members count up from the previous value, so this one is 2,
            /// MSG_REGISTER_ASSEMBLY_ERROR is 3 and MSG_CLOSE_CONTACT_ERROR ends at 19. Inserting a
            /// member here would shift every value after it.
            /// </summary>
            MSG_INVALID_USERNAME_OR_PASSWORD,
            MSG_REGISTER_ASSEMBLY_ERROR,
            MSG_GET_CONTACTID_ERROR,
            MSG_GET_URI_ERROR,
            MSG_OPEN_CONTACT_ERROR,
            MSG_SETTING_CONTACT_ERROR,
            MSG_SAVING_CONTACT_ERROR,
            MSG_GETTNG_CONTACT_ERROR,
            MSG_GET_COUNTACT_COUNT_ERROR,
            MSG_ILLEGAL_ADDRESS_VALUE,
            MSG_ADD_CONTACT_ERROR,
            MSG_DELETE_CONTACT_ERROR,
            MSG_NOT_INSTALL_DOTNET2,
            MSG_NOT_FOUND_REGASM_EXE,
            MSG_NOT_FOUND_GOOGLECONTACTPLUGIN_DLL,
            MSG_NOT_FOUND_GOOGLECONTACTPLUGIN_TLB,
            MSG_PICASA_NOT_ACTIVED,
            MSG_CLOSE_CONTACT_ERROR
        };


    }


}
