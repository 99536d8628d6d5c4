namespace WSBUtility
{
    /// <summary>
    /// The folders and log settings of the running program, handed to the kernel, the project and the log.
    /// Every path ends with '\'.
    /// </summary>
    public class EnviObj
    {
        /// <summary>folder of the program's files (langcode.txt, …)</summary>
        public string ProgramPath { get; set; }

        /// <summary>folder of the open project</summary>
        public string ProjectPath { get; set; }

        /// <summary>folder of the open project's card images</summary>
        public string PicPath { get; set; }

        /// <summary>folder for temporary files</summary>
        public string TempPath { get; set; }

        /// <summary>folder that WSLog writes to</summary>
        public string LogPath { get; set; }

        /// <summary>highest LOG_LEVEL that WSLog writes; 0 writes nothing</summary>
        public ulong LogLevel { get; set; }
    }
}
