// Stand-in for the Installer interface of the Windows Installer automation (ProgID
// "WindowsInstaller.Installer"), the one type that the embedded interop copy in
// SolneDor.UpdateServerImpl/src/WindowsInstaller lacks: only the members that the update server calls. The COM
// server itself can't be had here; creating it fails (on Mono: "Unmanaged activation is not
// supported"), and the update server then finds no installed products.
using System.Runtime.InteropServices;

namespace WindowsInstaller
{
    [Guid("000C1090-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeIdentifier]
    [ComImport]
    public interface Installer
    {
        StringList Products { get; }

        string get_ProductInfo(string Product, string Attribute);

        StringList get_Features(string Product);

        MsiInstallState get_FeatureState(string Product, string Feature);
    }
}
