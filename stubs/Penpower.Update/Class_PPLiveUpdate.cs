// Stand-in for the online update client (Penpower.Update.Class_PPLiveUpdate), which runs the update
// console against the maker's update server. That server is not reached: every start answers
// "no update", so nothing is ever downloaded.
using System.Collections.Generic;
using System.IO;

namespace Penpower.Update
{
    public class Class_PPLiveUpdate
    {
        public const int DEFINE_RETCODE_ERR_UNKNOW = -1;
        public const int DEFINE_RETCODE_ERR_MUTEX = -2;
        public const int DEFINE_RETCODE_ERR_CANT_CONNECT_TO_SVR = -4;
        public const int DEFINE_RETCODE_ERR_APP_ABOUT = -5;
        public const int DEFINE_RETCODE_OK_NOUPDATE = 2;
        public const int DEFINE_RETCODE_OK_SVRBUSY = 3;
        public const int DEFINE_RETCODE_OK_DOWNLOADING = 4;
        public const int DEFINE_RETCODE_OK_DOWNLOAD_OK = 5;
        public const int DEFINE_RETCODE_OK_EXEKILLED = 6;

        public delegate void PPliveUpdateDelegate(object sender, int iRetCode);
        public event PPliveUpdateDelegate ProcessReturnEvent;

        public string m_ID;
        public string m_Version;
        public string m_ConsolePPUpdateExe;
        public string m_FilePath;

        /// <summary>Asks the update server; the stand-in's answer is always "no update". Returns 1 when started.</summary>
        public int Start(string mutexKey)
        {
            PPliveUpdateDelegate handler = ProcessReturnEvent;
            if (handler != null)
                handler(this, DEFINE_RETCODE_OK_NOUPDATE);
            return 1;
        }

        public void Stop()
        {
        }

        public string GetIniFileName()
        {
            return Path.Combine(m_FilePath ?? "", "Update.ini");
        }

        public string GetUpdateFileName()
        {
            return "";
        }

        /// <summary>Nothing is downloaded, so there is no update information to read.</summary>
        public Class_Update_Ini GetIniInfo(string iniFileName)
        {
            return null;
        }
    }

    public class Class_Update_Ini
    {
        public string m_Version;
        public MessageList m_MessageLst;

        public class MessageList
        {
            public List<MessageData> datas;
        }

        public class MessageData
        {
            public string memo;
            public string language_code;
        }
    }
}
