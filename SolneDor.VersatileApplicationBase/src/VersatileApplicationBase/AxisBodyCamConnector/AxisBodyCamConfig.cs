/*
 * Holds the settings record for the AXIS body-worn camera connector. The constructor fixes its
 * display name and table name, and GetAll returns the stored values together with their column
 * labels.
 */
using SolneDor.BusinessLogic.HeavyweightEntities;
using System.IO.Abstractions;


namespace SolneDor.VersatileApplicationBase.AxisBodyCamConnector
{
  public class AxisBodyCamConfig : VersatileApplicationConfig
  {
    public override void GetAll(out object[] ob, out string[] str)
    {
      // This array must stay in the same order as the label array below, index for index; for
      // example, Force32Bit sits at index 9 and is stored under the label "x86".
      ob = new object[] {ConfigID, Name, ServiceID, ModulIP, ServerIP, ModulPort, ServerPort, Port, LastChanges,
          Force32Bit};
      str = new string[] {"ConfigID", "Name", "ServiceID", "ModulIP", "ServerIP", "ModulPort", "ServerPort", "Port",
          "LastChanges", "x86"};
    }

    public AxisBodyCamConfig(IFileSystem fileSystem) : base(fileSystem)
    {
      Name = "AXIS Body Worn Camera Module " + ConfigID;
      Tablename = "AXIS_BWC_Connector";
    }
  }
}
