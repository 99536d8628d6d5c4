/*
 * Holds one translation language as three read-only values set by the constructor: a
 * TranslateCharSet value, the matching BaiduTranslation.LangList code for the Baidu engine, and a
 * display name that ToString returns.
 */
namespace WSBSystem
{
    public class BaiduCharSet
    {
        private string                  m_Name;
        private TranslateCharSet        m_ID;
        private BaiduTranslation.LangList m_BID;

        public string Name
        {
            get
            {
                return m_Name;
            }            
        }

        public TranslateCharSet ID
        {
            get
            {
                return m_ID;
            }
        }

        public BaiduTranslation.LangList BID
        {
            get
            {
                return m_BID;
            }
        }

        public BaiduCharSet(TranslateCharSet id, BaiduTranslation.LangList bid, string name)
        {
            m_ID = id;
            m_BID = bid;
            m_Name = name;
        }

        public override string ToString()
        {
            return m_Name;
        }
    }
}
