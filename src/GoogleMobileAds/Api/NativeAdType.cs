/*
 * Names the only native ad format offered here: custom templates.
 */
namespace GoogleMobileAds.Api
{
    public enum NativeAdType
    {
        CustomTemplate
    }
}
