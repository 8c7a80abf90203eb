/*
 * One access control model identified by ID and name, with its default IP, user name, password and
 * port.
 */
namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class GenericAccessControlModel
    {
        public int ModelID { get; set; }

        public string ModelName { get; set; }

        public string DefaultIP { get; set; }

        public string DefaultUsername { get; set; }

        public string DefaultPassword { get; set; }

        public int DefaultPort { get; set; }
    }
}
