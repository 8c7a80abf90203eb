namespace SolneDor.Controls
{
    /// <summary>
    /// What the configuration's integrity check found: two sub core services of one branch, or an
    /// entity referencing one it must not (of another branch).
    /// </summary>
    public enum ConfigModeIntegrityCheckResultType
    {
        TwoSubCoreServices,
        IllegalReference
    }
}
