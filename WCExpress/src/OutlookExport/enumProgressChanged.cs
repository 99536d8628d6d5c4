namespace OutlookExport
{
    /// <summary>
    /// The steps that the export worker reports through ReportProgress.
    /// </summary>
    public enum enumProgressChanged
    {
        PCS_PREPARE,
        PCS_ONEPROCCESSED,
        PCS_CANCEL,
    }
}
