namespace WCSQLDB
{
    /// <summary>How SetQueryCondiction compares a field value with the key.</summary>
    public enum Compare_Condiction
    {
        EQUAL,
        like,
        SC_LIKE_HEAD,
        GREATER_EQUAL,
        SMALLER_EQUAL,
    }

    /// <summary>How QueryCondictionBinding and AdvanceSearch join conditions.</summary>
    public enum Binding_Method
    {
        Binding_OR,
        Binding_AND,
    }

    /// <summary>
    /// State handed to a DBLayer.ReturnGetCard callback: BEGIN before the first card, NONE with
    /// each card, COMMIT after the last one. sqlNew and sqlDelete tell a card collection of a new
    /// or a deleted record.
    /// </summary>
    public enum SQLCommandState
    {
        SQLSTATE_NONE,
        SQLSTATE_BEGIN,
        SQLSTATE_COMMIT,
        sqlNew,
        sqlDelete,
    }

    public enum DBVersion
    {
        DBVERSION_NONE,
        DBVERSION_SQLSV,
        DBVERSION_SQCE,
        WC7_Origin,
        WC7_Combine,
        WC7_0,
        Ver_7_1,
        Ver_7_2,
    }

    /// <summary>A WSResult.RetCode set by the program itself rather than by SQLite.</summary>
    public enum RETURN_TYPE
    {
        NAME_EXIST = -2,
    }

    public enum DBType
    {
        SLMC,
        WCL_DBType,
        DEMO_DBType,
    }
}
