namespace SolneDor.Controls
{
    /// <summary>
    /// Auflistung von gültigen Kalibrierungsmodi.
    /// </summary>
    public enum VcaCalibrationMode
    {
        /// <summary>
        /// Kein gültiger Kalibrierungsmodus.
        /// </summary>
        NONE = 0,
        /// <summary>
        /// Kalibrierung auf Personengröße.
        /// </summary>
        PERSON = 1,
        /// <summary>
        /// Kalibrierung auf Fahrzeuggröße.
        /// </summary>
        VEHICLE = 2
    }
}
