/*
 * Update handler taking an untyped object, so handlers must cast it.
 */
namespace Ocularis
{
    public delegate void OnOcularisUpdateDelegate(object evt);
}
