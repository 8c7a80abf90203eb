namespace SolneDor.Base.ManufacturerInfos
{
    /// <summary>
    /// Internal, so only this assembly supplies manufacturer lookups. Priority sets which matching
    /// entry is tried first.
    /// </summary>
    internal interface IManufacturerInfo
    {
        /// <summary>
        /// 优先级
        /// </summary>
        Priority Priority { get; }

        /// <summary>
        /// 是否能处理指定的类型
        /// </summary>
        bool CanHandle(long type);

        /// <summary>
        /// 获取制造商信息
        /// </summary>
        string GetManufacturer();
    }
}
