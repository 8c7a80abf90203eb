// Stand-in for the namespace DevExpress.Xpf.Grid.LookUp (DevExpress.Xpf.Grid): 061's root AlarmListViewModel names
// it in a using and calls nothing of it, so it holds nothing that a caller sees.
namespace DevExpress.Xpf.Grid.LookUp
{
    internal static class LookUpNamespace
    {
    }
}
