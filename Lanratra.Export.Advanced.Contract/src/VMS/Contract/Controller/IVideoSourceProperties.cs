namespace VMS.Contract.Controller
{
    /// <summary>
    /// A camera as the export contracts see it; Identifier is its id as text.
    /// </summary>
    public interface IVideoSourceProperties
    {
        string Name { get; }
        string Identifier { get; }
    }
}
