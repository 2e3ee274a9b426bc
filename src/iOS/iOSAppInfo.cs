/*
 * iOS app-info type that adds nothing to DarwinAppInfo.
 */
using WelbeBex.Xplat.Darwin;

namespace WelbeBex.Xplat.iOS
{
public class iOSAppInfo : DarwinAppInfo
{
}
}
