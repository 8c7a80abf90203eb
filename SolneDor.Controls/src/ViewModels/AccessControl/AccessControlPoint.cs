/*
 * Plain data for one access point: name, ID and type, all strings.
 */
namespace SolneDor.Controls.ViewModels.AccessControl
{
  
    public class AccessControlPoint
    {
        public string Name { get; set; }

        public string ID { get; set;}

        public string Type { get; set; }
    }
}
