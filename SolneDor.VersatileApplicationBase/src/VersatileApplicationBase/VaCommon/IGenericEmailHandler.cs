namespace SolneDor.VersatileApplicationBase.VaCommon
{
    /// <summary>Sends an e-mail through the system's mail action.</summary>
    public interface IGenericEmailHandler
    {
        void SendMail(EMail email);
    }
}
