namespace WCSQLDB
{
    /// <summary>Outcome of a database call; RetCode holds the SQLite error code of a failure.</summary>
    public class WSResult
    {
        public bool Success { get; set; }
        public int RetCode { get; set; }
        public string RetMsg { get; set; }
    }
}
