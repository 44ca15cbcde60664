/*
 * Shows SuperAwesome banner, interstitial and video ads on request from AdManager events. On
 * enable it subscribes to those events and to the "OnIAPBought" message, and unless the saved
 * "RemoveAds" value is 1 it configures the SDK and starts loading every ad kind. Each loader
 * registers a callback that sets canShowAds or canShowVideo when an ad is ready and starts a new
 * load after a failure, a show or a close. The show methods check those flags, stop the music,
 * play the ad, clear the flag and load again. A purchase message closes the banner.
 */
using UnityEngine;
using com.ootii.Messages;
using tv.superawesome.sdk.publisher;

public class SuperAwesomeScript : MonoBehaviour
{


	//Banner
    public int placementIdBanner = 0;
    /// <summary>
    /// Only OnLoadBanner(true) assigns this, so the banner show and hide methods need OnLoadAll to
    /// have run first.
    /// </summary>
    SABannerAd banner;


	//Interstitial, Video
	public int placementIdInterstitial = 0;
	public int placementIdVideo = 0;

	SAInterstitialAd interstitial;
	SAVideoAd video;

	//Remove AD when bought
	bool IAPIsBought = false;
    /// <summary>
    /// True only between an interstitial adLoaded callback and the next play, failed show or close.
    /// </summary>
    public bool canShowAds = false;
    /// <summary>
    /// True only between a video adLoaded callback and the next play, failed load, failed show or
    /// close.
    /// </summary>
    public bool canShowVideo = false;
    /// <summary>
    /// When true, OnLoadAll and OnLoadBanner switch the SDK into test mode before any load.
    /// </summary>
    public bool TestMode = true;

	#region "Super Awesome Subscription"
	public delegate void SAAdsReturn ();
	public static event SAAdsReturn SAInterstitualNotLoaded;
	public static event SAAdsReturn KiduzInterstitualNotLoaded;
	public static event SAAdsReturn SAVideoNotLoaded;
	/// <summary>
	/// Raised from both the video and the interstitial callbacks on adFailedToShow and adClosed, so
	/// listeners hear once the ad is gone whether it played or not.
	/// </summary>
	public static event SAAdsReturn AdsClosed;
	#endregion

	// Subscription and unsubscription to AdManager
	void OnEnable () {
		// Purchase and restore in Purchaser send this message, which closes the banner through
		// OnDestroyAdmob.
		MessageDispatcher.AddListener ("OnIAPBought", OnDestroyAdmob, true);

        AdManager.SuperAStartBanners += ShowSuperABanner;
		AdManager.ShowSuperAInterstitual += ShowSuperAInterstitial;
        AdManager.ShowSuperAVideo+=OnShowSuperAVideo;
        AdManager.LoadSuperAVideo+=OnLoadDSAVideoAds;
		AdManager.LoadSuperAInterstitual+=OnLoadSAInterstitial;

		//Checl For IAP
		if (ES2.Exists ("RemoveAds")) {
			if (ES2.Load<int> ("RemoveAds") == 1) {
				IAPIsBought = true;
			} else {
				IAPIsBought = false;
				OnLoadAll ();
			}
		} else {
			IAPIsBought = false;
			OnLoadAll ();
		}

        // Reset on each enable, so an interstitial can be played only after its callback reports
        // adLoaded again.
        canShowAds = false;
    }

    void OnLoadAll()
    {
		//This function will define whats needs to be loaded at first
        if (TestMode)
        {
            SAInterstitialAd.enableTestMode();
            SAVideoAd.enableTestMode();
        }
      // Creating the banner only sets its callback; its first load comes from OnLoadBanner(false)
      // in a show method.
      OnLoadBanner(true);
		SAInterstitialAd.setOrientationLandscape ();
		SAVideoAd.setOrientationLandscape ();

		SAVideoAd.enableCloseButton();
		OnLoadDSAVideoAds();
		OnLoadSAInterstitial();
    }

	void OnDisable()
	{
		//Unsubscribe to Admanager
		MessageDispatcher.RemoveListener ("OnIAPBought", OnDestroyAdmob, true);
		AdManager.SuperAStartBanners -= ShowSuperABanner;
		AdManager.ShowSuperAInterstitual -= ShowSuperAInterstitial;
        AdManager.ShowSuperAVideo-=OnShowSuperAVideo;
        AdManager.LoadSuperAVideo-=OnLoadDSAVideoAds;
		AdManager.LoadSuperAInterstitual-=OnLoadSAInterstitial;
	}

	/// <summary>
	/// When no ad is ready the banner is recreated and then loaded; its callback plays it once
	/// adLoaded arrives, so the show happens later.
	/// </summary>
	public void OnTEmpShowBannerAds()
	{//Show the Banner if it has been loaded, else create and load it again
		if (banner.hasAdAvailable ()) {
			banner.play ();
		} else {
			OnLoadBanner(true);
			OnLoadBanner(false);
		}
	}


	public void OnTEmpHideBannerAds()
	{
		//Hide Banner
		banner.close();
	}

    /// <summary>
    /// Unlike OnTEmpShowBannerAds, this reloads the existing banner instead of creating a new one.
    /// </summary>
    void ShowSuperABanner()
    {
        Debug.Log("Show SA Banner is " + banner.hasAdAvailable());
        if (banner.hasAdAvailable())
        {
            banner.play();
        }
        else
        {
            OnLoadBanner(false);
        }
    }



    //On Load Banner
    void OnLoadBanner(bool ifFirst)
    {
        // With ifFirst true the banner is created, configured and given a callback that plays it
        // on adLoaded; with false it is only loaded for placementIdBanner.
        if(ifFirst)
        {
            banner=SABannerAd.createInstance();

            if (TestMode)
            {
                banner.enableTestMode();
            }

			banner.setConfigurationProduction ();
			banner.setCallback((int placementIdBanner, SAEvent evt) =>
            {
                Debug.Log("Banner Event " + SAEvent.adLoaded + " " + evt);
                if (evt == SAEvent.adLoaded)
                {
                    banner.play();
                }
            });
        }

        if (!ifFirst)
        {
            banner.load(placementIdBanner);
        }

    }

    //Show SA video
    void OnShowSuperAVideo()
    {
        //Show Video If canShowVideo is true
        if (canShowVideo)
        {
			//Prevent multiple music in one scene
			if (GameObject.Find ("MusicManager").GetComponent<MusicManager> ().musicStatus) {
				
				GameObject.Find ("MusicManager").GetComponent<AudioSource> ().Stop ();
			}



            SAVideoAd.play(placementIdVideo);
            // Cleared at once, so a second call before the next adLoaded falls back to the
            // interstitial.
            canShowVideo = false;
			MessageDispatcher.SendMessage (this, "SUPERAWESOMEVIDEOSHOWN", 1, 0);
        }
        else
        {
            Debug.Log("Fail Show SA Video");
            // With no video ready the interstitial is tried instead; a video load starts either
            // way.
            ShowSuperAInterstitial();
        }

        Debug.Log("Now trying to Load SA Video");
        OnLoadDSAVideoAds();
    }

    //Load super awesome videos
    void OnLoadDSAVideoAds()
    {
		// The load starts before the callback is set, and each call replaces the video callback.
		SAVideoAd.load(placementIdVideo);
		SAVideoAd.setCallback((int placementIdVideo, SAEvent evt) => 
        {
 
            switch (evt)
            {
                case SAEvent.adLoaded:
                    Debug.Log("Ad loaded for " + placementIdVideo);
                    canShowVideo = true;
                    break;
                case SAEvent.adFailedToLoad:
					Debug.Log("adFailedToLoad for " + placementIdVideo);
                    canShowVideo = false;
					// A failed load retries at once with no limit or delay.
					SAVideoAd.load(placementIdVideo);
                    break;
                case SAEvent.adShown:
					Debug.Log("adShown for " + placementIdVideo);
					SAVideoAd.load(placementIdVideo);
                    break;
                case SAEvent.adFailedToShow:
					Debug.Log("adFailedToShow for " + placementIdVideo);
                    canShowVideo = false;
                    if (AdsClosed != null)
                    {
                        AdsClosed();
                    }
					SAVideoAd.load(placementIdVideo);
                    break;
                case SAEvent.adClicked:
                    break;
                case SAEvent.adClosed:
					Debug.Log("adClicked for " + placementIdVideo);
                    canShowVideo = false;
                    if (AdsClosed != null)
                    {
                        AdsClosed();
                    }
					SAVideoAd.load(placementIdVideo);
                    break;
            }
        });
    }


	//Show the super awesome interstitual
	void ShowSuperAInterstitial()
	{
        // Without a loaded interstitial this only logs; a new load is started in both cases.
        if (canShowAds)
        {
			//Stop Music
			if (GameObject.Find ("MusicManager").GetComponent<MusicManager> ().musicStatus) {
				
				GameObject.Find ("MusicManager").GetComponent<AudioSource> ().Stop ();
			}

            SAInterstitialAd.play(placementIdInterstitial);
            canShowAds = false;
			MessageDispatcher.SendMessage (this, "SUPERAWESOMEINTERSTITIALSHOWN", 1, 0);
        }
        else
        {
            Debug.Log("Fail Show SA Interstitial");
        }
        Debug.Log("Now trying to Load SA Interstitial");
		OnLoadSAInterstitial();
	}




    #region "Load Interstitial"
    void OnLoadSAInterstitial()
    {
		SAInterstitialAd.load(placementIdInterstitial);
		// Same flow as the video callback, but it drives canShowAds for the interstitial
		// placement.
		SAInterstitialAd.setCallback((int placementIdInterstitial, SAEvent evt) => 
        {
            switch (evt)
            {
                case SAEvent.adLoaded:
                    Debug.Log("Ad loaded for "+placementIdInterstitial);
                    canShowAds = true;
                    break;
                case SAEvent.adFailedToLoad:
                    canShowAds = false;
					Debug.Log("adFailedToLoad for " + placementIdInterstitial);
					SAInterstitialAd.load(placementIdInterstitial);
                    break;
                case SAEvent.adShown:
                    Debug.Log("adShown for " + placementIdInterstitial);
					SAInterstitialAd.load(placementIdInterstitial);
                    break;
                case SAEvent.adFailedToShow:
                    Debug.Log("adFailedToShow for " + placementIdInterstitial);
                    canShowAds = false;
                    if (AdsClosed != null) AdsClosed();
					SAInterstitialAd.load(placementIdInterstitial);
                    break;
                case SAEvent.adClicked:
                    break;
                case SAEvent.adClosed:
                    canShowAds = false;
                    Debug.Log("adClicked for " + placementIdInterstitial);
                    if (AdsClosed != null)
                    {
                        AdsClosed();
                    }
					SAInterstitialAd.load(placementIdInterstitial);

                    break;
            }
        });
    }

    #endregion

    #region "Close Ads"

    void OnDestroyAdmob (IMessage rMessage) {
		IAPIsBought = true;
		// The null check covers the case where "RemoveAds" was already 1 on enable, since
		// OnLoadAll then never created a banner.
		if (banner != null) {
			banner.close ();
		}
	}

    #endregion
}
