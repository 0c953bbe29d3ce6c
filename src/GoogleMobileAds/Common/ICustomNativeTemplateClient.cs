using System.Collections.Generic;

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// One loaded custom native ad. Names from GetAvailableAssetNames are the keys for GetText and
    /// GetImageByteArray, and images come back as raw bytes rather than textures.
    /// </summary>
    public interface ICustomNativeTemplateClient
    {
        // Returns the template id for this custom native ad.
        string GetTemplateId();

        // Returns an image for the given asset name.
        byte[] GetImageByteArray(string key);

        // Returns a list of all of the image and string asset names that
        // have assets for this custom native ad.
        List<string> GetAvailableAssetNames();

        // Returns a string for the given asset name.
        string GetText(string key);

        // Attempts to perform a click action given an asset name.
        void PerformClick(string assetName);

        // Informs the client the native ad has been shown.
        void RecordImpression();
    }
}
