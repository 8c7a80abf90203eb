namespace SolneDor.Base
{
    /// <summary>
    /// The table of the user-defined fields of the LPR master data: as many fields as an entry (LprMasterData) has
    /// slots for, each with its header (GenericDataFieldHeader).
    /// </summary>
    public static class GenericDataTable
    {
        public const int TABLE_FIELD_AMOUNT = 10;
    }
}
