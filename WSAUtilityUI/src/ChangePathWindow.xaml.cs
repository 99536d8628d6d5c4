/*
 * Lists the steps a path-change window can be in, with detail, select, progress and finish, then
 * select, progress and finish for a backup.
 */
using System;
using MiriVio;
using WSBSystem;
using WSBGlobal;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Interop;


namespace WSAUtilityUI
{
    #region  Enum
    public enum CHANGE_PATH_STATUS
    {
        ChangePath_Detail = 0,
        ChangePath_Select,
        ChangePath_Progress,
        ChangePath_Finish,
        /// <summary>
        /// The backup steps continue the numbering, so Backup_Select is 4.
        /// </summary>
        Backup_Select,
        Backup_Progress,
        Backup_Finish
    }
    #endregion
}
