namespace SolneDor.Base.Helpers
{
    /// <summary>
    /// 可标识接口
    /// </summary>
    public interface IIdentifiable
    {
        /// <summary>
        /// Id
        /// </summary>
        int Id { get; }
    }
}
