namespace SolneDor.Base.SpecialVideoServerDefinitions
{
    /// <summary>
    /// 修改视频服务器定义
    /// </summary>
    public interface IModifySpecialVideoServerDefinition
    {
        /// <summary>
        /// 修改指定的设备定义中的视频服务器定义
        /// </summary>
        /// <param name="deviceDefinition">设备定义</param>
        /// <param name="videoSourceEntryNr">视频源入口索引</param>
        /// <param name="sourceNameExtension">用于进一步修改视频源的名称</param>
        void ModifySpecialVideoServerDefinition(ref DeviceDefinition deviceDefinition, int videoSourceEntryNr, ref string sourceNameExtension);
    }
}
