using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// A service that RegisteredServiceHandler has registered with the core and renews; two infos for the same service ID
    /// are equal.
    /// </summary>
    internal class RegisteredServiceInfo
    {
        public long ID { get; set; }

        public EntityType Type { get; set; }

        public string Host { get; set; }

        public int Port { get; set; }

        public override bool Equals(object obj)
        {
            return obj is RegisteredServiceInfo other && other.ID == ID;
        }

        public override int GetHashCode()
        {
            return ID.GetHashCode();
        }
    }
}
