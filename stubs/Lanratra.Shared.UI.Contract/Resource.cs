// Stand-in for the string resources of Lanratra's shared UI library; 061's LPR result view model names the class
// (a using alias) and reads none of its strings.
namespace Lanratra.Shared.UI.Contract.Resources
{
    public static class Resource
    {
    }
}
