namespace SolneDor.Base.VCA
{
    /// <summary>
    /// 用于篡改检测的算法
    /// </summary>
    public enum TamperingUsedAlgo
    {
        /// <summary>
        /// 边缘在背景图像(旧)
        /// </summary>
        EDGE_IN_BG_IMAGE = 0,

        /// <summary>
        /// 清空背景图像
        /// </summary>
        EMPTY_BG_IMAGE = 1,

        /// <summary>
        /// 未设置
        /// </summary>
        NOT_SET = 2,
    }
}
