/*
 * Names the kinds of action a progress step carries out, numbered from zero.
 */
using System;
using WSBGlobal;

namespace WSAUtilityUI
{
    #region Enum
    enum PROGRESS_ACTION
    {
        Delete_Action = 0,
        Move_Action,
        Restore_Action,
        Copy_Action,
        Merge_Action
    }
    #endregion
}
