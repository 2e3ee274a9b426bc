// Stand-in for the Android platform: the base class of the resource designer that src/Resource.cs
// derives from.
namespace _Microsoft.Android.Resource.Designer
{
public class Resource
{
}
}
