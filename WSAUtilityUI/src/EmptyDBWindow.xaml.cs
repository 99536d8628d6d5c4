/*
 * Lists the states of an empty-database window: detail, progress and finish, then select, progress
 * and finish for a backup step.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using MiriVio;
using WSBSystem;
using WSBGlobal;
using System.Windows.Interop;

namespace WSAUtilityUI
{
    #region Enum
    enum EMPTY_DB_STATUS
    {
        EmptyDB_Detail = 0,
        EmptyDB_Progress,
        EmptyDB_Finish,
        Backup_Select,
        Backup_Progress,
        Backup_Finish
    }
    #endregion
}
