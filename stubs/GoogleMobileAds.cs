// Stand-in for the outside Google Mobile Ads library: the types IAdLoaderClient names, empty (ads
// are not rebuilt).
using System;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
    }

    public class CustomNativeEventArgs : EventArgs
    {
    }
}
