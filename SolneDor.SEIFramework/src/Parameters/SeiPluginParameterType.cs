/*
 * Enumerates plugin parameter kinds; Text and Number alias STRING and INT.
 */
namespace SolneDor.SEIFramework.Parameters
{
    public enum SeiPluginParameterType
    {
        INT,
        STRING,
        STRING_LIST,
        INT_LIST_RANGE,
        BOOL,
        Text = STRING,
        Number = INT
    };
}
