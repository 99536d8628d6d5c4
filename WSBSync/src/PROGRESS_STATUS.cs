namespace WSBSync
{
    /// <summary>Where a sync window's run stands: the main window reads it before closing or switching user.</summary>
    public enum PROGRESS_STATUS
    {
        PROGRESS_STATUS_DONE,
        PROGRESS_STATUS_CANCEL,
        SYNC_DONE,
        SYNC_DEL,
    }
}
