namespace SolneDor.Base
{
    /// <summary>
    /// The user-defined fields of the LPR master data: ten for each plate (LprMasterData.GenericFields).
    /// </summary>
    public static class GenericDataTable
    {
        public const int TABLE_FIELD_AMOUNT = 10;
    }
}
