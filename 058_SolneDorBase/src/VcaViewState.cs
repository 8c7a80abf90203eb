namespace SolneDor.Base
{
    /// <summary>Defines VcaViewState.</summary>
    public enum VcaViewState
    {
        /// <summary>
        /// This is the only negative member. An unset field holds zero, which is BadSignal.
        /// </summary>
        Unkown = -1,

        BadSignal = 0,

        UnknownView = 1,

        GoodView = 2,

        InvalidView = 3,

        SearchingForView = 4
    }
}
