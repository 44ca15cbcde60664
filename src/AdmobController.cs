/*
 * Drives AdMob banner and interstitial ads, reacting to static events raised by AdManager and to
 * purchase notifications. On enable it reads the saved "RemoveAds" value and, unless it is 1,
 * builds the banner view and the interstitial and starts loading the interstitial. The banner
 * loads only when InitAds fires and shows only once StartBanners has run.
 * admobInterstitualReceived is the shared readiness flag: the load callback sets it, and a failed
 * load, a show or a close clears it. After each shown interstitial a coroutine reloads it three
 * seconds later, and the static events tell listeners whether an ad was shown, missing or closed.
 */
using UnityEngine;
using System.Collections;
using GoogleMobileAds.Api;
using System.Collections.Generic;
using com.ootii.Messages;

/// <summary>
/// Reads the purchase flag from an AdManager component on the same GameObject, so one must be
/// attached alongside.
/// </summary>
public class AdmobController :  MonoBehaviour, AdSDKInterface {

	//Ads Keys
	public string admobAndroidBanner = "YOUR_ADMOB_ANDROID_BANNER_ID";
	public string admobAndroidInterstitual = "YOUR_ADMOB_ANDROID_INTERSTITIAL_ID";
	public string admobIOSBanner = "YOUR_ADMOB_IOS_BANNER_ID";
	public string admobIOSInterstitual = "YOUR_ADMOB_IOS_INTERSTITIAL_ID";




	//Banners
	private string adUnitId_Banner;
	//Interstrtial
	private string adUnitId_Interstitial;

	//Admob Requests
	private AdRequest request_Banner;
	/// <summary>
	/// Both requests are built once in OnSetupAdmob with the G content-rating extra and reused for
	/// every later LoadAd call.
	/// </summary>
	private AdRequest request_Interstitial;

	//Banner views
	private BannerView bannerView;

	//intertitual
	private InterstitialAd interstitial;


	/// <summary>
	/// True only between a successful interstitial load and the next show, close or failed load;
	/// HandleShowAdmobInterstitual uses it to choose between showing and reloading.
	/// </summary>
	public bool admobInterstitualReceived;
	/// <summary>
	/// Set by HandleStartBanners and not cleared here, so a banner that finishes loading before
	/// StartBanners stays hidden until then.
	/// </summary>
	bool canStartBanner;
	//In app purchase
	private bool IAPIsBought;


	/// <summary>
	/// The events are static, so listeners subscribe without an instance reference; each is raised
	/// only after a null check because it may have no subscribers.
	/// </summary>
	public delegate void AdmobReturn();
	public static event AdmobReturn InterstitualNotLoaded;
	public static event AdmobReturn InterstitualIsLoaded;
	public static event AdmobReturn BannerNotLoaded;
	public static event AdmobReturn AdsClosed;



	/// <summary>
	/// Subscriptions come first, then the saved value decides whether ads are built at all; a
	/// missing key counts as not bought.
	/// </summary>
	void OnEnable(){
		MessageDispatcher.AddListener("OnIAPBought", OnDestroyAdmob, true);
		if (ES2.Exists ("RemoveAds")) {

			if (ES2.Load<int> ("RemoveAds") == 1) {

				IAPIsBought = true;
			} else {

				IAPIsBought = false;
			}
		} else {
		
			IAPIsBought = false;
		}


		//Admob Events
		AdManager.LoadAdmobInterstitual += HandleLoadAdmobInterstitual;
		AdManager.InitAds += HandleInitAds;
		AdManager.ShowAdmobInterstitual += HandleShowAdmobInterstitual;
		AdManager.StartBanners += HandleStartBanners;
		AdManager.DestroyBanners += HandleDestoryBanners;


		Purchaser.OnIAPBought += HandleOnIAPBought;


		// Cleared before setup so a new interstitial is not treated as ready until its own
		// OnAdLoaded fires.
		admobInterstitualReceived = false;


		if (!IAPIsBought) {
		
			OnSetupAdmob ();
		}
	}

	/// <summary>
	/// The banner view is created at the bottom but not loaded here; HandleInitAds loads it later.
	/// </summary>
	void OnSetupAdmob(){
		//Banner ad start
		adUnitId_Banner = admobAndroidBanner;

		//Recreate banner ad for every scene
		bannerView = new BannerView (adUnitId_Banner, AdSize.SmartBanner, AdPosition.Bottom);

		//Banner Ad request
		request_Banner = new AdRequest.Builder().AddExtra("max_ad_content_rating", "G").Build();
		bannerView.OnAdFailedToLoad += HandleBannerFailToLoad;
		bannerView.OnAdLoaded += HandleBannerLoaded;

		// Create an interstitial
		adUnitId_Interstitial = admobAndroidInterstitual;
		interstitial = new InterstitialAd (adUnitId_Interstitial);


		//Events in admob Ads
		interstitial.OnAdLoaded += HandleinterstitialReceivedAdEvent;
		interstitial.OnAdFailedToLoad += HandleinterstitialFailReceivedAdEvent;
		interstitial.OnAdClosed += OnInterstitialClosedHandler;

		//interstral ad request
		request_Interstitial = new AdRequest.Builder().AddExtra("max_ad_content_rating", "G").Build();
		interstitial.LoadAd (request_Interstitial);
	}

	void OnDisable(){
		AdManager.LoadAdmobInterstitual -= HandleLoadAdmobInterstitual;
		AdManager.InitAds -= HandleInitAds;
		AdManager.ShowAdmobInterstitual -= HandleShowAdmobInterstitual;
		AdManager.StartBanners -= HandleStartBanners;
		AdManager.DestroyBanners -= HandleDestoryBanners;
		// Interstitial callbacks exist only if setup ran, hence the null check.
		if (interstitial != null) {
			interstitial.OnAdLoaded -= HandleinterstitialReceivedAdEvent;
			interstitial.OnAdFailedToLoad -= HandleinterstitialFailReceivedAdEvent;
			interstitial.OnAdClosed -= OnInterstitialClosedHandler;
		}
		MessageDispatcher.RemoveListener("OnIAPBought", OnDestroyAdmob, true);
		Purchaser.OnIAPBought -= HandleOnIAPBought;
	}

	/// <summary>
	/// Clears readiness after raising AdsClosed so the closed ad is not shown again; the reload was
	/// already scheduled by the show path.
	/// </summary>
	private void OnInterstitialClosedHandler(object sender, System.EventArgs args){
		Debug.Log ("OnClose Ads");
		if (AdsClosed != null) {
			AdsClosed ();
		}

		if (admobInterstitualReceived) {
			admobInterstitualReceived = false;
		}
	}

	private void HandleOnIAPBought()
	{
		IAPIsBought = true;

	}

	private bool HandleCheckingAdsIfLoaded()
	{
		return admobInterstitualReceived;
	}

	private void HandleinterstitialReceivedAdEvent(object sender, System.EventArgs args)
	{

		admobInterstitualReceived = true;
	}

	private void HandleBannerLoaded(object sender, System.EventArgs args){
	
		// Re-reads the flag from AdManager instead of the value loaded at enable, so a later
		// purchase suppresses the banner.
		IAPIsBought = gameObject.GetComponent<AdManager>().IAPIsBought;
        Debug.Log("banner Ad Loaded  " + IAPIsBought);
        if (canStartBanner && !IAPIsBought) {
			bannerView.Show ();
		}
		
	}

	private void HandleBannerFailToLoad(object sender, AdFailedToLoadEventArgs args){
		print ("Banner Failed to load: " + args.Message);
		if (BannerNotLoaded != null) {
			BannerNotLoaded();
		}
	}

	private void HandleinterstitialFailReceivedAdEvent(object sender, AdFailedToLoadEventArgs args)
	{

		print ("Interstitial Failed to load: " + args.Message);

		admobInterstitualReceived = false;
	}

	/// <summary>
	/// With nothing ready it requests a load and raises InterstitualNotLoaded; otherwise, unless
	/// purchased, it raises InterstitualIsLoaded, stops music if on, shows the ad, broadcasts
	/// ADMOBINTERSTITIALSHOWN and schedules a reload.
	/// </summary>
	private void HandleShowAdmobInterstitual()
	{ 
		if (!admobInterstitualReceived) {

			HandleLoadAdmobInterstitual ();
            Debug.Log ("No Ad Loaded ");
			if (InterstitualNotLoaded != null) {
				InterstitualNotLoaded ();
			}
		} else {
			if (!IAPIsBought) {
			Debug.Log ("Showing AdmobInterstitual");
			if (InterstitualIsLoaded != null) {
				InterstitualIsLoaded ();
			}
            // Needs a GameObject named MusicManager carrying both MusicManager and AudioSource
            // components.
            if (GameObject.Find("MusicManager").GetComponent<MusicManager>().musicStatus)
            {

                GameObject.Find("MusicManager").GetComponent<AudioSource>().Stop();
            }
            interstitial.Show ();
			// Cleared right after Show so a second request before the reload finishes takes the
			// not-loaded path.
			admobInterstitualReceived = false;
                MessageDispatcher.SendMessage(this, "ADMOBINTERSTITIALSHOWN", 1, 0);
			StartCoroutine(callLoadInterstitual());
				
		
			
		}
		}
	}

	private void HandleInitAds()
	{
        Debug.Log ("Init Admob");
		bannerView.LoadAd (request_Banner);
		
	}

	private void HandleLoadAdmobInterstitual()
	{
        Debug.Log ("loading AdmobInterstitual");
		interstitial.LoadAd(request_Interstitial);
	}

	public void HandleStartBanners()
	{
        Debug.Log ("Starting BAnners");
		IAPIsBought = gameObject.GetComponent<AdManager>().IAPIsBought;
        // Lets HandleBannerLoaded show a banner that finishes loading after this call.
        canStartBanner = true;
		if (!IAPIsBought) {
			bannerView.Show ();
		}
	}

	public void OnTempShowBanner()
	{
		IAPIsBought = gameObject.GetComponent<AdManager>().IAPIsBought;
        if (!IAPIsBought) {
			bannerView.Show ();
		}
	}

	public void OnTempHideBanner()
	{
		bannerView.Hide ();
	}



	public void HandleDestoryBanners()
	{
		bannerView.Hide ();
	}

	/// <summary>
	/// Runs on the OnIAPBought message and destroys the banner view, while Purchaser.OnIAPBought
	/// only sets the local flag.
	/// </summary>
	private void OnDestroyAdmob(IMessage rMessage)
	{
		bannerView.Destroy ();
	}

	IEnumerator callLoadInterstitual()
	{
		yield return new WaitForSeconds (3f);
		HandleLoadAdmobInterstitual ();
	}

    public void cacheInterstitual()
    {
        interstitial.LoadAd(request_Interstitial);
    }

    public void ifNoInterstitual()
    {
        
    }
}
