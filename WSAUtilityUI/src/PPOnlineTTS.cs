using System.Runtime.InteropServices;

namespace WSAUtilityUI
{
    /// <summary>
    /// The online text-to-speech engine that reads a card's text aloud in the translate dialog.
    /// </summary>
    public class PPOnlineTTS
    {
        private const string dllpath = "PPOnlineTTS.dll";

        [DllImport(dllpath, EntryPoint = "PPOnlineTTS_SpeakText", CharSet = CharSet.Unicode)]
        public static extern int PPOnlineTTS_SpeakText(int nLang, string pText);

        [DllImport(dllpath, EntryPoint = "PPOnlineTTS_StopSpeak")]
        public static extern void PPOnlineTTS_StopSpeak();
    }
}
