/*
 * Condition codes with Success as the first, default value, followed by eight other conditions.
 */
#region USING
#endregion
namespace WSAPrintTemplate
{
    public enum eErrorCondition
    {
        Success,
        ExistRecord,
        LoadFail,
        SaveFail,
        DeleteFail,
        UnEditable,
        TypeError,
        ValueExamined,
        NullValue
    }
}
