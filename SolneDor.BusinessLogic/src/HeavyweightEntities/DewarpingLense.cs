namespace SolneDor.BusinessLogic.HeavyweightEntities
{
  /// <summary>A lense which can be uses for defining a dewarping position.
  /// </summary>
  public struct DewarpingLense
  {
    /// <summary>Name of the lense manufacturer.
    /// </summary>
    public string Manufacturer;

    /// <summary>Name of the lense (e.g. "C-mount optics" or "4mm f2.0").
    /// </summary>
    /// <remarks>The precise name doesn't really matter, the plugin which is 
    /// used for dewarping is also responsible for receiving lense internals (mathematical description)
    /// and can check this data against the given name.</remarks>
    public string Name;

    /// <summary>Arbitrary tag by the plugin (GUID), which can be used by the plugin for recognizing
    /// the lense and for a quick check if the corresponding internals are available.</summary>
    /// <remarks>If left empty, lense should be recognized by name.</remarks>
    public string Tag;

    public DewarpingLense(string manufacturer, string name, string tag)
    {
      Manufacturer = manufacturer;
      Name = name;
      Tag = tag;
    }

    public override string ToString()
    {
        // For this manufacturer, the manufacturer name is left out of the text. A null
        // Manufacturer throws here.
        if (Manufacturer.Equals("Immervision")) {
            return Name + " " + Tag;
        } else {
            return Manufacturer
           + " " + Name
           + " " + Tag;
        }
    }
  }
}
