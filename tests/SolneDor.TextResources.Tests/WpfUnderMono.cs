using System;

// Mono has no PresentationCore. OemResources keeps its activity bar colour in a WPF Color, so where the runtime lacks
// that assembly the test assembly is taken for it and this stands in for the type.
namespace System.Windows.Media
{
    public struct Color
    {
        public static Color FromRgb(byte r, byte g, byte b) => new Color();
    }
}

[NUnit.Framework.SetUpFixture]
public class WpfUnderMonoSetUp
{
    [NUnit.Framework.OneTimeSetUp]
    public void Resolve()
    {
        AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
            args.Name.StartsWith("PresentationCore,") ? typeof(WpfUnderMonoSetUp).Assembly : null;
    }
}
