/*
 * Wraps Unity Ads. Awake initializes the service when the platform supports it. Update logs once
 * when the service is initialized and once when an ad is ready. Show plays an ad if one is ready.
 */
using UnityEngine;
using UnityEngine.Advertisements;
public class UnityAdsControl : MonoBehaviour {
    private bool initialized;
    private bool ready;
    void Awake()
    {
        if (Advertisement.isSupported)
        {
            Advertisement.allowPrecache = true;
            print("Advertisement.isSupported");
            Advertisement.Initialize(ANDROID_ID, false);
        }
        else
        {
            Debug.Log("Platform not suported");
        }
    }
    static string ANDROID_ID="YOUR_ANDROID_GAME_ID";
    static string IOS_ID="YOUR_IOS_GAME_ID";
    void Update()
    {
        if ((Advertisement.isInitialized) && (!initialized))
        {
            print("AdvertisementInitialized");
            initialized = true;
        }
        if ((Advertisement.isReady()) && (!ready))
        {
            print("AdvertisementReady");
            ready = true;
        }
    }
    
    /// <summary>
    /// Returns true only when an ad was ready and Show was called; playback pauses the game and the
    /// result is only logged. Clearing ready lets Update log the next time an ad is ready.
    /// </summary>
    public bool Show()
    {
            if (Advertisement.isInitialized)
            {
                print("AdvertisementInitialized");
            }
            else
            {
                print("AdvertisementNOTInitialized");
              
            }
        if(Advertisement.isReady()) {
            print("ReadyVideoAd");
            ShowOptions so = new ShowOptions();
            so.pause = true;
            so.resultCallback = (result => { Debug.Log(result.ToString()); });
            Advertisement.Show(null, so);
            ready = false;
            return true;
        }
        else{
            Debug.Log(Advertisement.isReady());
        return false;
        }
    }
}
