/*
 * View states run from -1 to 4; the default value 0 is BadSignal, not Unkown.
 */
namespace SolneDor.Base.VCA
{
    public enum VcaViewState
    {
        Unkown = -1,
        BadSignal = 0,
        UnknownView = 1,
        GoodView = 2,
        InvalidView = 3,
        SearchingForView = 4,
    }
}
