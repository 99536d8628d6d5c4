/*
 * Holds caller-supplied callbacks for saving, loading and deleting a token, plus a signed-in
 * user's identity fields.
 */
using System;

namespace ForceWrapper
{
    public class TokenParam
    {
        public Action<string> SaveTokenDelegate;
        public Func<string> LoadTokenDelegate;
        public Action DeleteTokenDelegate;
    }

    public class ForceUser
    {
        public string user_id;
        public string organization_id;
        public string preferred_username;
        public string nickname;
        public string name;
        public string email;
        public string picture;
        public string language;
        public string locale;
        public string zoneinfo;
        public int UtcOffset;
        
        /// <summary>
        /// Treats UtcOffset as milliseconds and truncates toward zero: 19800000 gives 5, and
        /// -12600000 gives -3.
        /// </summary>
        public int UtcOffsetHour
        {
            get { return UtcOffset / 3600000; }
        }
    }
}
