namespace SolneDor.Controls.Archive
{
    /// <summary>
    /// Restrictionprovider for admins who may view unastrcited Archive
    /// </summary>
    internal class NoRestrictionProvider : IRestrictionProvider
    {
        public long Get()
        {
            // A negative value marks "no restriction" and is recognised by the check as allowing
            // every time.
            return -1;
        }
    }
}
