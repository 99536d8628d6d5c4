/*
 * Pairs a TranslateCharSet value with a display name, both set by the constructor, and returns the
 * name from ToString; unlike BaiduCharSet it has no engine language code.
 */
namespace WSBSystem
{
    public class GoogleCharSet
    {
        private string m_Name;
        private TranslateCharSet m_ID;
        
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

        
        public GoogleCharSet(TranslateCharSet id, string name)
        {
            m_ID = id;          
            m_Name = name;
        }

        public override string ToString()
        {
            return m_Name;
        }
    }
}
