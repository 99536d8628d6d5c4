#region USING
#endregion
namespace WSAPrintTemplate
{
    /// <summary>
    /// 定义列印时的资料走向Enum
    /// </summary>
    public enum eDataDirection
    {
        /// <summary>
        /// 由左侧往右侧填入主项目
        /// </summary>
        LeftToRight,
        /// <summary>
        /// 由上往下填入主项目
        /// </summary>
        TopToButtom
    }
}
