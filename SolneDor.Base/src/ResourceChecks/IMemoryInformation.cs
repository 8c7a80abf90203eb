namespace SolneDor.Base.ResourceChecks
{
    /// <summary>
    /// 内存信息接口
    /// </summary>
    public interface IMemoryInformation
    {
        /// <summary>
        /// 进程总虚拟内存数量(单位:MB)
        /// </summary>
        long GetProcessVirtualMemoryInMegaByte();

        /// <summary>
        /// 垃圾回收器回收不再用的不可到达对象所属的内存资源
        /// </summary>
        void Gc();
    }
}
