namespace SolneDor.Base.ResourceChecks
{
    /// <summary>
    /// 资源检查器接口
    /// </summary>
    public interface IResourceChecker
    {
        /// <summary>
        /// 检查当前资源是否可用
        /// </summary>
        /// <returns>资源是否可用</returns>
        bool AreResourcesAvailable();
    }
}
