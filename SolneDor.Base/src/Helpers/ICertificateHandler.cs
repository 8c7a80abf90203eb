using System;

namespace SolneDor.Base.Helpers
{
    /// <summary>
    /// 证书订阅读取,校验,存储接口
    /// </summary>
    public interface ICertificateHandler
    {
        /// <summary>
        /// 证书是否有效
        /// </summary>
        bool IsCertificateValid();

        /// <summary>
        /// 获取证书的有效期
        /// </summary>
        DateTime GetCertificateValidity();

        /// <summary>
        /// 获取证书的详细信息
        /// </summary>
        string GetCertificateInfo();

        /// <summary>
        /// 存储证书
        /// </summary>
        void StoreCertificate();

        /// <summary>
        /// 绑定证书到端口
        /// </summary>
        /// <param name="bindToPort">端口</param>
        /// <param name="applicationId">应用程序Id</param>
        void BindCertificateToPort(int bindToPort, string applicationId);

        /// <summary>
        /// 解除证书绑定
        /// </summary>
        /// <param name="bindToPort">端口</param>
        void UnBindCertificateFromPort(int bindToPort);

        /// <summary>
        /// 获取Base64编码的证书
        /// </summary>
        string GetBase64EncodedCertificate();
    }
}
