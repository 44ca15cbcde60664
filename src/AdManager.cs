/*
 * Decides when and from which network to show interstitial ads, and which banner network runs.
 * Game messages add question and scene points; once a threshold is reached the ad is flagged
 * ready, and at the end of a scene OnCheckAds draws a weighted random number to pick AdMob,
 * SuperAwesome interstitial or SuperAwesome video. The weights and banner choice come from a
 * remote JSON file, which is cached on disk and re-saved when its "update" value changes. Ad
 * controllers are driven through static events, and their not-loaded and closed events are handled
 * here. A stored RemoveAds purchase stops banners, ad readiness and the config download.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System.IO;
using com.ootii.Messages;
/// <summary>
/// Kept as one persistent instance: Awake destroys later copies and Start re-assigns the static
/// reference.
/// </summary>
public class AdManager : MonoBehaviour {

	//Singleton
	private static AdManager _instance = null;
	/// <summary>
	/// Not read anywhere in this class.
	/// </summary>
	private static AdManager adManager = null;

	//Ad Sdk List
	public System.Collections.Generic.List<AdSDKInterface> adSDKList;

	//Chances of ads part
	public int AdmobWeight, SuperAVideoWeight, SuperAIntertitialWeight;

	//Ads when random is over
	public  int numberOfActivitiesBetweenAds;
	/// <summary>
	/// Scene points needed before OnSceneOver flags an ad as ready.
	/// </summary>
	public int numberOfScenesBetweenAds;

	//ad random numbet picked
	private int randomAd;

	//Instance
	public static AdManager instance {
		// Falls back to searching the scene when accessed before Awake has run, and marks the
		// found object to survive scene loads.
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<AdManager> ();
                
				DontDestroyOnLoad(_instance);
			}
			
			return _instance;
		}
	}

	//Network
	public string url ;
	public bool admobBanner = true;
	public bool saBanner;
	public bool canShowAds;

	//Ads
	public int questionNumber;
	/// <summary>
	/// Accumulated from QUESTIONOVER message data and compared against
	/// numberOfActivitiesBetweenAds.
	/// </summary>
	private float adPoints;
	private float scenePoints;
	public bool isAdsReady;

	public bool IAPIsBought;

	//Json File
	string JsonString;
	JsonData itemData;
	/// <summary>
	/// Remote "update" value, compared with the one stored in PlayerPrefs to decide whether the
	/// cached file is rewritten.
	/// </summary>
	public string jsonVersion;

	//Network
	bool IsNetworkAvail = false;



	#region DelegateEvents
	// Admob Delegates
	public delegate void AdmobControllerDelegate();
	/// <summary>
	/// Static events are null when nothing has subscribed, so every raise below is guarded by a
	/// null check.
	/// </summary>
	public static event AdmobControllerDelegate LoadAdmobInterstitual;
	public static event AdmobControllerDelegate ShowAdmobInterstitual;
	public static event AdmobControllerDelegate StartBanners;
	public static event AdmobControllerDelegate DestroyBanners;
	public delegate void AdController();
	public static event AdController InitAds;


	//UnityAds Delegate
	public delegate void UnityAdsControllerDelegate();
	public static event UnityAdsControllerDelegate LoadUnityAdsInterstitual;
	public static event UnityAdsControllerDelegate ShowUnityAdsInterstitual;

	//Chartboost Delegates
	public delegate void ChartboostControllerDelegate ();
	public static event ChartboostControllerDelegate LoadChartboostInterstitual;
	public static event ChartboostControllerDelegate ShowChartboostInterstitual;

	//SuperAwesome Delegates
	public delegate void SADelegate();
	public static event SADelegate ShowSuperAInterstitual;
	public static event SADelegate SuperAStartBanners;
	public static event SADelegate ShowSuperAVideo;
	public static event SADelegate LoadSuperAVideo;
	public static event SADelegate LoadSuperAInterstitual;
	#endregion


	void Awake()
	{

		if (_instance == null) {
		

			_instance = this;
		
			DontDestroyOnLoad(this);

		} else if (this != _instance) {
		
			// A second AdManager, such as one from a reloaded scene, removes its whole GameObject
			// so the first instance keeps its state.
			Destroy(gameObject);
		}

	}
	void OnEnable()
	{
		// Subscriptions are mirrored one for one in OnDisable, so a disabled manager receives no
		// controller events or messages.
		canShowAds = false;
		AdmobController.InterstitualNotLoaded += AdmobInterstitualNotLoaded;
		AdmobController.BannerNotLoaded += AdmobBannerNotLoaded;
		SuperAwesomeScript.SAInterstitualNotLoaded += SAInterstitualAdsNotLoaded;
		SuperAwesomeScript.SAVideoNotLoaded += SAVideoAdsNotLoaded;
		AdmobController.AdsClosed += OnAdsWasClosed;
		SuperAwesomeScript.AdsClosed += OnAdsWasClosed;
		Purchaser.OnIAPBought += HandleOnIAPBought;
        MessageDispatcher.AddListener("QUESTIONOVER", OnQuestionOver, true);
        MessageDispatcher.AddListener("OnSceneOver", OnSceneOver, true);
        MessageDispatcher.AddListener("OnIAPBought", OnIAPBought, true);
        MessageDispatcher.AddListener("OnNetWorkCheck", OnNetWorkCheck, true);

	}

	void OnDisable()
	{
		AdmobController.InterstitualNotLoaded -= AdmobInterstitualNotLoaded;
		AdmobController.BannerNotLoaded -= AdmobBannerNotLoaded;
		SuperAwesomeScript.SAInterstitualNotLoaded -= SAInterstitualAdsNotLoaded;
		SuperAwesomeScript.SAVideoNotLoaded -= SAVideoAdsNotLoaded;
		AdmobController.AdsClosed -= OnAdsWasClosed;
		SuperAwesomeScript.AdsClosed -= OnAdsWasClosed;
		Purchaser.OnIAPBought -= HandleOnIAPBought;
        MessageDispatcher.RemoveListener("QUESTIONOVER", OnQuestionOver, true);
        MessageDispatcher.RemoveListener("OnSceneOver", OnSceneOver, true);
        MessageDispatcher.RemoveListener("OnIAPBought", OnIAPBought, true);
        MessageDispatcher.RemoveListener("OnNetWorkCheck", OnNetWorkCheck, true);
	}

	private void OnAdsWasClosed()
	{
		Debug.Log ("Ads Closed");
		isAdsReady = false;
		// The delay lets the ad finish closing before music resumes and the game is reset.
		StartCoroutine(delayBackAudio());
	}


	IEnumerator  delayBackAudio()
	{

		yield return new WaitForSeconds(0.3f);

		// Music restarts only when MusicManager reports it enabled; the lookup needs an object
		// with that exact name in the scene.
		if (GameObject.Find ("MusicManager").GetComponent<MusicManager> ().musicStatus) {
		
			GameObject.Find ("MusicManager").GetComponent<AudioSource> ().Play ();
		}

		if( GameObject.Find("GameDecider"))
        {
            Debug.Log("Reset Game");
            // Sends 1 to the GameDecider listener after a 0.15 second delay.
            MessageDispatcher.SendMessage(this, "GameDecider", 1, 0.15f);
        }

		// Both counters restart, so the next ad needs a full run of questions or scenes.
		adPoints = 0;
		scenePoints = 0;
        OnGobackBanner();
	}

    private void OnGobackBanner()
    {
        // Banner flags come from the JSON config, and AdmobBanner is tried first.
        if (admobBanner) {
            gameObject.GetComponent<AdmobController> ().OnTempShowBanner ();
        } else if (saBanner) {

            gameObject.GetComponent<SuperAwesomeScript> ().OnTEmpShowBannerAds ();
        }
    }

    private void OnNetWorkCheck(IMessage rMessage)
    {
        IsNetworkAvail = (bool)rMessage.Data;
    }

    private void OnQuestionOver(IMessage rMessage)
    {
        // Unboxing requires the sender to pass a float; any other type throws here.
        float number = (float)rMessage.Data;

        
        Debug.Log(number.ToString()+ " more Ad Points");
        adPoints += number;
        Debug.Log(adPoints.ToString()+ " Total Ad Points "+IAPIsBought);
        // Only marks an ad as due. It is shown later through OnCheckAds when a scene ends.
        if (adPoints >= numberOfActivitiesBetweenAds && !IAPIsBought)
        {
            isAdsReady = true;
            adPoints = 0;
        }
    }

    private void OnIAPBought(IMessage rMessage)
    {
        IAPIsBought = true;
    }

    private void OnSceneOver(IMessage rMessage)
    {
        float sceneNO = (float)rMessage.Data;
        Debug.Log (scenePoints.ToString () + " more Scene Points");
        scenePoints += sceneNO;
        
        
        Debug.Log(scenePoints.ToString() + " Total Scene Points " + IAPIsBought);
        // With numberOfScenesBetweenAds 3 and data 1.0 per scene, the third scene triggers a
        // check. If no ad could be shown, scenePoints stays at or above 3, so the next scene tries
        // again.
        if (scenePoints >= numberOfScenesBetweenAds && !IAPIsBought)
        {
            isAdsReady = true;
            if (OnCheckAds())
            {
                scenePoints = 0;
            }



        }



    }

	private void HandleOnQuestionFinished()
	{
		questionNumber++;


		Debug.Log ("question fired from admanager : quest no:" + questionNumber);
		// Uses a separate counter from adPoints but the same threshold.
		if (questionNumber >= numberOfActivitiesBetweenAds && !IAPIsBought) {
            canShowAds = true;
            questionNumber = 0;

		}

	
	}

	private void HandleOnIAPBought()
	{
		IAPIsBought = true;
	}

	void Start()
	{
		_instance = this;

		// A stored 1 means ads were removed by purchase. A missing key is saved as 0, so later
		// launches take the load branch.
		if (ES2.Exists ("RemoveAds")) {

			if (ES2.Load<int> ("RemoveAds") == 1) {
			
				IAPIsBought = true;
			} else {
			
				IAPIsBought = false;
				StartCoroutine (OnCheckUpdate ());
			}
		} else {

			ES2.Save<int> (0, "RemoveAds");
			IAPIsBought = false;
			StartCoroutine (OnCheckUpdate ());
		}



		Debug.Log ("IAPIsBought is " + IAPIsBought);



	}


	IEnumerator OnCheckUpdate()
	{
		WWW www = new WWW(url);
		yield return www;

		// A failed download or a purchase made during the request skips the config and sets up
		// banners with the current flag values.
		if(www.progress == 1 && !IAPIsBought )
		{
			if (!string.IsNullOrEmpty (www.error)) {
				setupbanner();
			} else {
				print ("good");

				string result = www.text;


				JsonData jsonVar =  JsonMapper.ToObject (result);


				jsonVersion = jsonVar["update"].ToString();



				// The file on disk is rewritten only when the remote version differs, and
				// OnStartJson then reads the cached copy either way.
				if(PlayerPrefs.GetString("jsonversion") != jsonVersion)
				{
					PlayerPrefs.SetString("jsonversion", jsonVersion);
					JsonString = www.text;



					File.WriteAllText(Application.persistentDataPath+"/JsonFile.json",www.text);




				}
				StartCoroutine(OnStartJson());

			}


		}
		else
		{
			setupbanner();

		}
	}

	IEnumerator OnStartJson(){

		// A cached file is used without contacting the server. Otherwise the config is downloaded
		// again and written to disk.
		if (File.Exists (Application.persistentDataPath + "/JsonFile.json")) {
			JsonString = File.ReadAllText (Application.persistentDataPath + "/JsonFile.json");
			itemData =	JsonMapper.ToObject(JsonString);

			OnDoneLoadedJson();
		} else {


			WWW www = new WWW(url);
			yield return www;

			if(www.progress == 1  && !IAPIsBought)
			{
				JsonString = www.text;

				JsonData jsonVar =   JsonMapper.ToObject (JsonString);
				File.WriteAllText(Application.persistentDataPath+"/JsonFile.json",www.text);


				itemData =	JsonMapper.ToObject(JsonString);

				OnDoneLoadedJson();

			}
		}
	}


	void OnDoneLoadedJson()
	{

		// int.Parse throws if any weight is missing or non-numeric, and the banner setup below is
		// then skipped.
		AdmobWeight = int.Parse(itemData["interstitial"]["admob"].ToString());
		SuperAVideoWeight = int.Parse(itemData["interstitial"]["saVideo"].ToString());
		SuperAIntertitialWeight = int.Parse(itemData["interstitial"]["saIntertitial"].ToString());

		print ("added to load ");



		// LitJson booleans print as "True", so a JSON true enables the banner, and anything else
		// disables it.
		if(itemData["banners"]["admobBanner"].ToString() == "True"){
			
			admobBanner = true;
		}
		else{
			admobBanner = false;

		}

		if(itemData["banners"]["saBanner"].ToString() == "True"){
			
			saBanner = true;
		}
		else{

			saBanner = false;
		}

		// Ensures some banner network is chosen when the config disables both.
		if (!saBanner && !admobBanner) {
		
			admobBanner = true;
		}

		Debug.Log ("added to load  Admob - "+admobBanner+" SA - "+saBanner);


		setupbanner ();


		Debug.Log ("Admob Banner : " + admobBanner);
		Debug.Log ("SA Banner : " + saBanner);
		Debug.Log ("Admob Weight : " + AdmobWeight);
		Debug.Log ("SA Video Weight : " + SuperAVideoWeight);
		Debug.Log ("SA Intertitial Weight : " + SuperAIntertitialWeight);


	}

	private void setupbanner()
	{
		StartCoroutine(DelaySetup());
	}

	IEnumerator DelaySetup()
	{
		// Waits one second before starting banners, and checks the purchase flag again after the
		// wait.
		yield return new WaitForSeconds(1f);
		if (!IAPIsBought) {
			// AdMob takes priority. SuperAwesome banners start only when AdMob banners are off.
			if (admobBanner) {
				
				if (StartBanners != null) {
					StartBanners();
				}
				if (InitAds != null) {
					InitAds ();
				}
			} else if (saBanner) 
			
			{



				Debug.Log ("Admanager SA Start Banners");
				if (SuperAStartBanners != null) {
					SuperAStartBanners ();
				}

			}	

			loadAllInterstituals ();
		}
	}


	/// <summary>
	/// Chooses the network.
	/// </summary>
	public void chooseNetwork()
	{

		 // Unity's integer Range excludes the maximum, so randomAd is 1 to 99. With weights 40,
		 // 30, 20, the values 1 to 40 pick AdMob, 41 to 70 the SA interstitial, 71 to 90 the SA
		 // video, and 91 to 99 fall back to AdMob.
		 randomAd = UnityEngine.Random.Range(1,100);

             Debug.Log ("Ad choice number is " + randomAd);

		// Unlike OnCheckAds, this ignores isAdsReady and only needs a network report from
		// OnNetWorkCheck.
		if (IsNetworkAvail) {
			if (randomAd <= AdmobWeight) {
			
				if (ShowAdmobInterstitual != null) {
					ShowAdmobInterstitual ();
				}
			}
		
			else if (randomAd <= (AdmobWeight + SuperAIntertitialWeight)) {
			
			
				if (ShowSuperAInterstitual != null) {
					ShowSuperAInterstitual ();
				}
			}
		
			else if (randomAd <= (AdmobWeight + SuperAIntertitialWeight + SuperAVideoWeight)) {
			
			
				if (ShowSuperAVideo != null) {
					ShowSuperAVideo ();
				}
			} else {
			
				if (ShowAdmobInterstitual != null) {
					ShowAdmobInterstitual ();
				}

			}
		}

	}

	private void loadAllInterstituals()
	{
		if (LoadAdmobInterstitual != null) {
			LoadAdmobInterstitual ();
		}
	
		if (LoadUnityAdsInterstitual != null) {
			LoadUnityAdsInterstitual ();
		}
	
		if (LoadChartboostInterstitual != null) {
			LoadChartboostInterstitual ();
		}
	
	}

	private void UnityAdsNotLoaded()
	{
	
	}

	private void AdmobBannerNotLoaded()
	{
		// When AdMob banners fail to load, SuperAwesome banners are started instead.
		if (SuperAStartBanners != null) {
			SuperAStartBanners ();
		}
	}

	private void AdmobInterstitualNotLoaded(){

		// Tries an SA video first and uses an SA interstitial only when the video event has no
		// subscriber.
		if (ShowSuperAVideo != null) {
			ShowSuperAVideo ();
		} else if (ShowSuperAInterstitual != null) {
			ShowSuperAInterstitual ();
		}
	}

	private void SAVideoAdsNotLoaded()
	{
	
		if (LoadSuperAVideo != null) {
			LoadSuperAVideo ();
		}
	}

	private void SAInterstitualAdsNotLoaded()
	{
	
		if (LoadSuperAInterstitual != null) {
			LoadSuperAInterstitual ();
		}
	}


	/// <summary>
	/// Returns true only when the chosen network already has an ad loaded. OnSceneOver uses that to
	/// reset its scene count. On success the matching banner is hidden while the ad runs, and
	/// OnAdsWasClosed brings it back.
	/// </summary>
	public bool OnCheckAds()
	{
		bool valueToReturn = false;
        randomAd = UnityEngine.Random.Range(1, 100);
        // Nothing is shown unless a network message reported true and a threshold has set
        // isAdsReady.
        if (IsNetworkAvail && isAdsReady)
        {
           
		if (randomAd <= AdmobWeight) {
            Debug.Log("Going Admob Ads");


            // AdMob is only shown when its controller reports a received interstitial. Otherwise a
            // reload is requested and false is returned.
            if (gameObject.GetComponent<AdmobController>().admobInterstitualReceived)
            {
                valueToReturn = true;
                isAdsReady = false;
                adPoints = 0;
                if (ShowAdmobInterstitual != null) {
							ShowAdmobInterstitual ();
							
						}
            }


            else
            {
                LoadAdmobInterstitual();
                valueToReturn = false;
            }

				
				
			}
                     
		
		else if (randomAd <= (AdmobWeight + SuperAIntertitialWeight)) {
                Debug.Log("Going SA Ads Interstitial");

                // When the SA interstitial is not ready, this path requests an SA video load.
                if (gameObject.GetComponent<SuperAwesomeScript>().canShowAds)
                {
                    valueToReturn = true;
                    isAdsReady = false;
                    adPoints = 0;
                    if (ShowSuperAInterstitual != null)
                    {
                        ShowSuperAInterstitual();

                    }
                }

            else
            {
                valueToReturn = false;
                SAVideoAdsNotLoaded();

            }

            }
		
		else if (randomAd <= (AdmobWeight + SuperAIntertitialWeight + SuperAVideoWeight)) {

                Debug.Log("Going SA Ads Video");

                // When the SA video is not ready, this path requests an SA interstitial load.
                if (gameObject.GetComponent<SuperAwesomeScript>().canShowVideo)
                {
                    valueToReturn = true;
                    isAdsReady = false;
                    adPoints = 0;
                    if (ShowSuperAVideo != null)
                    {
                        ShowSuperAVideo();
                        
                    }
                }

            else
            {
                SAInterstitualAdsNotLoaded();
                valueToReturn = false;
            }

            }
		
		else {
				
				// The leftover band shows AdMob but keeps valueToReturn false, so the scene count
				// and banner stay as they are.
				if (ShowAdmobInterstitual != null) {
					ShowAdmobInterstitual ();
				}

			}


        }
		if (valueToReturn) {
			if(admobBanner)
			{
				gameObject.GetComponent<AdmobController>().OnTempHideBanner();
			
			}else if(saBanner)
			{
				gameObject.GetComponent<SuperAwesomeScript>().OnTEmpHideBannerAds();
			}
		}




		return valueToReturn;
	}
}
