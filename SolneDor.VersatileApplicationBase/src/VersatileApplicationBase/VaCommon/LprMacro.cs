namespace SolneDor.VersatileApplicationBase.VaCommon
{
    /// <summary>
    /// The placeholders "[n]" of an LPR e-mail text (LprEmailMacro): n is the member's value.
    /// </summary>
    internal enum LprMacro
    {
        Image,
        License,
        Group,
        Unknown,
        Date,
        Time,
        Lane,
        Module,
        Country,
        GenericField0,
        GenericField1,
        GenericField2,
        GenericField3,
        GenericField4,
        GenericField5,
        GenericField6,
        GenericField7,
        GenericField8,
        GenericField9
    }
}
