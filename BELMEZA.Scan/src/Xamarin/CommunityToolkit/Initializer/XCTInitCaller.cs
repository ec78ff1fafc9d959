/*
 * Wraps the Xamarin Community Toolkit's static Init call in an instance method that other code can
 * invoke.
 */
using Xamarin.Forms;
using XamarinCommunityToolKitHelper = Xamarin.CommunityToolkit.Helpers.XCT;

namespace Xamarin.CommunityToolkit.Initializer
{
    internal sealed class XCTInitCaller
    {
        public void CallInit()
        {
            XamarinCommunityToolKitHelper.Init();
        }
    }
}
