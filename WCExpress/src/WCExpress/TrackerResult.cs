using System;

namespace WCExpress
{
    class TrackerResult
    {
        public Int16 StatusCode;
        //http Status code or Excption Code
        public string Message;
        public TrackerExcptionType ExcptionType;
    }
}
