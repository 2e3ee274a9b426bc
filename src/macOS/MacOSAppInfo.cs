/*
 * macOS app-info type that adds nothing to DarwinAppInfo.
 */
using WelbeBex.Xplat.Darwin;

namespace WelbeBex.Xplat.macOS
{
public class macOSAppInfo : DarwinAppInfo
{
}
}
