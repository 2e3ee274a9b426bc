/*
 * Exposes the Android resource designer class inside the Xplat namespace.
 */
namespace WelbeBex.Xplat
{
public partial class Resource : global::_Microsoft.Android.Resource.Designer.Resource
{
    public Resource() : base()
    {
    }
}
}
