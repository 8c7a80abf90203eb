namespace SolneDor.Base.Helpers
{
    /// <summary>
    /// 可见性接口
    /// </summary>
    public interface IVisible
    {
        /// <summary>
        /// 是否可见
        /// </summary>
        bool IsVisible { get; set; }
    }
}
