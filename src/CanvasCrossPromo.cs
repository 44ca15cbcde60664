/*
 * Downloads a cross-promotion JSON description, caches it and its images in the persistent data
 * folder, and fills a canvas of promo images and app icons once every image has loaded. Start
 * hides the canvas and runs two coroutines at once. OnStart loads the JSON from the cached file or
 * the network, then launches one image coroutine per slot. OnCheckUpdate refetches the JSON and
 * overwrites the cache when its lastNetworkUpdate value changes. Update watches the shared texture
 * slots, shows a ready button when slots 0 to 30 are all filled, and builds sprites once showing
 * is requested.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using LitJson;
using com.ootii.Messages;
using UnityEngine.UI;

public class CanvasCrossPromo: MonoBehaviour
{
    string JsonString;
    JsonData itemData;
    /// <summary>
    /// One texture per slot. The btn coroutines fill slots 0 to 30 and Update reads them, so any
    /// empty slot in that range keeps the canvas from becoming ready.
    /// </summary>
    private Texture2D[] UIObj;
    private string[] stringlink;
    /// <summary>
    /// JSON image name per slot. For the icon slots it also becomes the visible label under the
    /// icon.
    /// </summary>
    private string[] AppName;
    public string url;
    public Vector2 scrollPosition = Vector2.zero;
	float w=Screen.width;
	float h=Screen.width;
    private float hScrollbarValue;
	public GameObject CrossPromoCanvas;
	public  Image Background;
	public  Image Header;
	public  Image closebtn;
	public  Image MainHeadline;
	public  Image MainDownLoadBtn;
	public  Image WhiteLine;
	public  Image WhiteLineText;
	public Image[] Iconbg;
	public Image[] Icon;
	public  TMPro.TextMeshProUGUI[] IconName;
	public  string AppID;
	public bool showBtn;
	/// <summary>
	/// Set by Update only after every slot from 0 to 30 holds a texture. Sprites are built only
	/// after that.
	/// </summary>
	public bool IsReady;
	/// <summary>
	/// Keeps the sprite build in Update to one pass per ready event, so sprites are not recreated
	/// every frame.
	/// </summary>
	bool showing;
	public GameObject btnReady;

	void Awake()
	{
		// Registered in Awake so the handler is in place before any link press can lead to the
		// message.
		MessageDispatcher.AddListener("OnGoToLink", this.OnGoToLink,true);
	}

	void OnDisable()
	{
		MessageDispatcher.RemoveListener("OnGoToLink", this.OnGoToLink,true);

	}



    void Start()
    {
		CrossPromoCanvas.SetActive (false);
        UIObj = new Texture2D[32];
		btnReady.SetActive (false);
		stringlink = new string[32];
		AppName = new string[32];
		IsReady = false;
		// The trailing slash lets file names be appended directly. This prefix is also what
		// IsInSaveFolder checks cached paths against.
		saveImage = Application.persistentDataPath + "/";
		// OnStart reads an existing cache synchronously, before OnCheckUpdate's download can
		// finish. A newly written JSON is therefore used only on a later launch or when OnStart is
		// restarted.
		StartCoroutine(OnCheckUpdate());
		StartCoroutine(OnStart());
    }
	string jsonVersion;
	/// <summary>
	/// Compares the server's lastNetworkUpdate with the one stored in PlayerPrefs. Only on a
	/// difference does it store the new version and overwrite crosspromo.json. It never starts
	/// image loading itself.
	/// </summary>
	IEnumerator OnCheckUpdate()
	{
		WWW www = new WWW(url);
		yield return www;
		string jsoncheckupdate = www.text;
		JsonData checkjsondata = JsonMapper.ToObject(jsoncheckupdate);
		jsonVersion = checkjsondata ["lastNetworkUpdate"].ToString();
		if(PlayerPrefs.GetString("jsonversion")!=jsonVersion){
			PlayerPrefs.SetString("jsonversion",jsonVersion);
			JsonString = www.text;
			File.WriteAllText(saveImage+"crosspromo.json", www.text);
		}
	}
	string saveImage=string.Empty;
	int restarts;
	/// <summary>
	/// Prefers the cached crosspromo.json and downloads it only when the file is absent. Either way
	/// it sets jsonVersion before OnDoneDownloadJson, because the image file names depend on it.
	/// </summary>
	IEnumerator OnStart()
    {
		if(File.Exists(saveImage+"crosspromo.json")){
			JsonString = File.ReadAllText (saveImage + "crosspromo.json");
			JsonData checkjsondata = JsonMapper.ToObject(JsonString);
			jsonVersion = checkjsondata ["lastNetworkUpdate"].ToString();
			OnDoneDownloadJson();
		}else{
			WWW www = new WWW(url);
			yield return www;

			// Only a finished request is parsed and cached. Otherwise the coroutine ends and no
			// images are requested.
			if (www.progress == 1)
			{
				JsonString = www.text;
				JsonData checkjsondata = JsonMapper.ToObject(JsonString);
				jsonVersion = checkjsondata ["lastNetworkUpdate"].ToString();
				File.WriteAllText(saveImage+"crosspromo.json", www.text);
				OnDoneDownloadJson();
			}
		}
    }
		private string linktogo;
    /// <summary>
    /// Starts one coroutine per slot. Each passes its slot index as num and num plus one as numUI,
    /// which selects the JSON keys, so slot 0 uses the image1 keys and slot 30 uses the image31
    /// keys.
    /// </summary>
    void OnDoneDownloadJson()
    {
		itemData = JsonMapper.ToObject(JsonString);
        StartCoroutine(btn(0, 1));
        StartCoroutine(btn(1, 2));
		StartCoroutine(btn(2, 3));
        StartCoroutine(btn(3, 4));
        StartCoroutine(btn(4, 5));
		StartCoroutine(btn(5, 6));
        StartCoroutine(btn(6, 7));
        StartCoroutine(btn(7, 8));
		StartCoroutine(btn(8, 9));
        StartCoroutine(btn(9, 10));
        StartCoroutine(btn(10, 11));
		StartCoroutine(btn(11, 12));
        StartCoroutine(btn(12, 13));
        StartCoroutine(btn(13, 14));
		StartCoroutine(btn(14, 15));
        StartCoroutine(btn(15, 16));
        StartCoroutine(btn(16, 17));
		StartCoroutine(btn(17, 18));
        StartCoroutine(btn(18, 19));
        StartCoroutine(btn(19, 20));
		StartCoroutine(btn(20, 21));
        StartCoroutine(btn(21, 22));
        StartCoroutine(btn(22, 23));
		StartCoroutine(btn(23, 24));
        StartCoroutine(btn(24, 25));
        StartCoroutine(btn(25, 26));
		StartCoroutine(btn(26, 27));
        StartCoroutine(btn(27, 28));
        StartCoroutine(btn(28, 29));
		StartCoroutine(btn(29, 30));
        StartCoroutine(btn(30, 31));
    }
		
    /// <summary>
    /// Resolves the image name for numUI under AppID, then loads the texture into UIObj[num] from
    /// the disk cache or from that image's download URL.
    /// </summary>
    IEnumerator btn(int num, int numUI)
    {
		string namefile = string.Empty;
		if (numUI == 1)
		{
			// Each numUI picks a fixed key under AppID. The value names the image and also goes
			// into its cache file name.
			namefile = getItem(AppID, "image1Background").ToString();
			
		}
		else if (numUI == 2)
		{
		namefile = getItem(AppID, "image2Header").ToString();
		}
		else if (numUI == 3)
			{
				namefile = getItem(AppID, "image3CloseButton").ToString();
			}
		else if (numUI == 4)
		{
		namefile = getItem(AppID, "image4app1").ToString();
		}
		else if (numUI == 5)
			{
				namefile = getItem(AppID, "image5DownloadButton").ToString();
			}
		else if (numUI == 6)
		{
		namefile = getItem(AppID, "image6MidBanner").ToString();
		}
		else if (numUI == 7)
			{
				namefile = getItem(AppID, "image7MidTitle").ToString();
			}
		else if (numUI == 8)
		{
		namefile = getItem(AppID, "image8GameBg").ToString();
		}
		else if (numUI == 9)
			{
				namefile = getItem(AppID, "image9app2").ToString();
			}
		else if (numUI == 10)
		{
		namefile = getItem(AppID, "image10GameBg").ToString();
		}
		else if (numUI == 11)
			{
				namefile = getItem(AppID, "image11app3").ToString();
			}
		else if (numUI == 12)
		{
		namefile = getItem(AppID, "image12GameBg").ToString();
		}
		else if (numUI == 13)
			{
				namefile = getItem(AppID, "image13app4").ToString();
			}
		else if (numUI == 14)
		{
		namefile = getItem(AppID, "image14GameBg").ToString();
		}
		else if (numUI == 15)
			{
				namefile = getItem(AppID, "image15app5").ToString();
			}
		else if (numUI == 16)
		{
		namefile = getItem(AppID, "image16GameBg").ToString();
		}
		else if (numUI == 17)
			{
				namefile = getItem(AppID, "image17app6").ToString();
			}
		else if (numUI == 18)
		{
		namefile = getItem(AppID, "image18GameBg").ToString();
		}
		else if (numUI == 19)
		{
		namefile = getItem(AppID, "image19app7").ToString();
		}
		else if (numUI == 20)
		{
			namefile = getItem(AppID, "image20GameBg").ToString();
		}
		else if (numUI == 21)
		{
		namefile = getItem(AppID, "image21app8").ToString();
		}
		else if (numUI == 22)
		{
		namefile = getItem(AppID, "image22GameBg").ToString();
		}
		else if (numUI == 23)
		{
		namefile = getItem(AppID, "image23app9").ToString();
		}
		else if (numUI == 24)
		{
		namefile = getItem(AppID, "image24GameBg").ToString();
		}
		else if (numUI == 25)
		{
		namefile = getItem(AppID, "image25app10").ToString();
		}
		else if (numUI == 26)
		{
		namefile = getItem(AppID, "image26GameBg").ToString();
		}
		else if (numUI == 27)
		{
		namefile = getItem(AppID, "image27app11").ToString();
		}
		else if (numUI == 28)
		{
		namefile = getItem(AppID, "image28GameBg").ToString();
		}
		else if (numUI == 29)
		{
		namefile = getItem(AppID, "image29app12").ToString();
		}
		else if (numUI == 30)
		{
		namefile = getItem(AppID, "image30GameBg").ToString();
		}
		else if (numUI == 31)
		{
		namefile = getItem(AppID, "image31app13").ToString();
		}


		AppName[num] = namefile;
		// With AppID "a", name "b" and version "3" this gives persistentDataPath/a_b_v3.png. A new
		// JSON version yields new names, so older cached images are not reused.
		string imagePath = saveImage + AppID + "_" + namefile + "_v" + jsonVersion + ".png";
		// A name whose path resolves outside the save folder is neither read from nor written to
		// disk. It is still downloaded.
		bool cacheable = IsInSaveFolder(imagePath);
            if (cacheable && File.Exists(imagePath)){
                byte[] downloadedData = File.ReadAllBytes(imagePath);
                // The 4x4 size is only a placeholder; LoadImage resizes the texture to the decoded
                // image.
                Texture2D tex = new Texture2D(4, 4, TextureFormat.RGBA32, false);
                tex.LoadImage(downloadedData);
                UIObj[num] = tex;
				}
            else
            {
				// The download URL key follows the numUI pattern; for example, numUI 5 reads
				// "image5DownloadURL".
				WWW www = new WWW(getItem(AppID, "image"+numUI+"DownloadURL").ToString());
                yield return www;
                if (www.progress == 1)
                {
					if (!string.IsNullOrEmpty (www.error)) {
						Debug.Log (www.error + " " + AppID + " " + getItem (AppID, "image" + numUI + "DownloadURL").ToString ());
						// The counter is shared by all slots and tested before it is incremented,
						// so the values 0, 1 and 2 allow three restarts in total. After that,
						// failed slots stay empty.
						if (restarts++ < 3) {
							// This stops every coroutine on this component, including other slot
							// downloads and OnCheckUpdate, and then reruns the whole load from
							// OnStart. Textures already stored in UIObj are kept.
							StopAllCoroutines ();
							StartCoroutine (OnStart ());
						}
					} else {
						UIObj [num] = www.texture;
						if (cacheable) {
							byte[] bytes = www.texture.EncodeToPNG ();
							File.WriteAllBytes (imagePath, bytes);
						}
					}
                }

            }
		
    }
		
	/// <summary>
	/// Normalizes both paths and does an ordinal prefix test. Any exception from path resolution
	/// counts as outside.
	/// </summary>
	private bool IsInSaveFolder(string path)
	{
		try {
			string baseFull = Path.GetFullPath(saveImage);
			string full = Path.GetFullPath(path);
			return full.StartsWith(baseFull, System.StringComparison.Ordinal);
		} catch (System.Exception) {
			return false;
		}
	}

    /// <summary>
    /// Returns the value under name and type as a string. It returns null only when the entry for
    /// name has no elements.
    /// </summary>
    JsonData getItem(string name, string type)
    {
        for (int i = 0; i < itemData[name].Count; i++)
        {
			return itemData[name][type].ToString();
        }
        return null;
    }
	/// <summary>
	/// Requests display. Sprites are assigned in Update only once IsReady is also set.
	/// </summary>
	public void startShowing(){
		showBtn = true;
		CrossPromoCanvas.SetActive (true);
	}
    /// <summary>
    /// The display block runs before the readiness check, so sprites are built no earlier than the
    /// frame after IsReady becomes true.
    /// </summary>
    void Update()
    {
		if (IsReady) {
			if (!showing) {
				if (showBtn) {
					

					// Slots 0 to 6 each feed one fixed canvas image, with the sprite covering the
					// whole texture and a centered pivot.
					if (UIObj [0]) {
						Background.sprite = Sprite.Create (UIObj [0], new Rect (0, 0, UIObj [0].width, UIObj [0].height), new Vector2 (0.5f, 0.5f));
					}
					if (UIObj [1]) {
						Header.sprite = Sprite.Create (UIObj [1], new Rect (0, 0, UIObj [1].width, UIObj [1].height), new Vector2 (0.5f, 0.5f));
					}
					if (UIObj [2]) {
						closebtn.sprite = Sprite.Create (UIObj [2], new Rect (0, 0, UIObj [2].width, UIObj [2].height), new Vector2 (0.5f, 0.5f));
					}
					if (UIObj [3]) {
						MainHeadline.sprite = Sprite.Create (UIObj [3], new Rect (0, 0, UIObj [3].width, UIObj [3].height), new Vector2 (0.5f, 0.5f));
					}
					if (UIObj [4]) {
						MainDownLoadBtn.sprite = Sprite.Create (UIObj [4], new Rect (0, 0, UIObj [4].width, UIObj [4].height), new Vector2 (0.5f, 0.5f));
					}
					if (UIObj [5]) {
						WhiteLine.sprite = Sprite.Create (UIObj [5], new Rect (0, 0, UIObj [5].width, UIObj [5].height), new Vector2 (0.5f, 0.5f));
					}
					if (UIObj [6]) {
						WhiteLineText.sprite = Sprite.Create (UIObj [6], new Rect (0, 0, UIObj [6].width, UIObj [6].height), new Vector2 (0.5f, 0.5f));
					}
					// From slot 7 on, slots pair up: odd slot s goes to Iconbg[(s-7)/2], and even
					// slot s goes to Icon[(s-8)/2] plus the label from AppName[s]. For example,
					// slot 20 fills Icon[6]. Each of the three arrays needs at least 12 entries.
					if (UIObj [7]) {
						Iconbg [0].sprite = Sprite.Create (UIObj [7], new Rect (0, 0, UIObj [7].width, UIObj [7].height), new Vector2 (0.5f, 0.5f));
					}
					if (UIObj [8]) {
						Icon [0].sprite = Sprite.Create (UIObj [8], new Rect (0, 0, UIObj [8].width, UIObj [8].height), new Vector2 (0.5f, 0.5f));
						IconName [0].text = AppName [8];

					}
					if (UIObj [9]) {
						Iconbg [1].sprite = Sprite.Create (UIObj [9], new Rect (0, 0, UIObj [9].width, UIObj [9].height), new Vector2 (0.5f, 0.5f));
					}
					if (UIObj [10]) {
						Icon [1].sprite = Sprite.Create (UIObj [10], new Rect (0, 0, UIObj [10].width, UIObj [10].height), new Vector2 (0.5f, 0.5f));
						IconName [1].text = AppName [10];

					}
					if (UIObj [11]) {
						Iconbg [2].sprite = Sprite.Create (UIObj [11], new Rect (0, 0, UIObj [11].width, UIObj [11].height), new Vector2 (0.5f, 0.5f));
					}
					if (UIObj [12]) {
						Icon [2].sprite = Sprite.Create (UIObj [12], new Rect (0, 0, UIObj [12].width, UIObj [12].height), new Vector2 (0.5f, 0.5f));
						IconName [2].text = AppName [12];

					}
					if (UIObj [13]) {
						Iconbg [3].sprite = Sprite.Create (UIObj [13], new Rect (0, 0, UIObj [13].width, UIObj [13].height), new Vector2 (0.5f, 0.5f));
					}
					if (UIObj [14]) {
						Icon [3].sprite = Sprite.Create (UIObj [14], new Rect (0, 0, UIObj [14].width, UIObj [14].height), new Vector2 (0.5f, 0.5f));
						IconName [3].text = AppName [14];

					}
					if (UIObj [15]) {
						Iconbg [4].sprite = Sprite.Create (UIObj [15], new Rect (0, 0, UIObj [15].width, UIObj [15].height), new Vector2 (0.5f, 0.5f));
					}
					if (UIObj [16]) {
						Icon [4].sprite = Sprite.Create (UIObj [16], new Rect (0, 0, UIObj [16].width, UIObj [16].height), new Vector2 (0.5f, 0.5f));
						IconName [4].text = AppName [16];

					}
					if (UIObj [17]) {
						Iconbg [5].sprite = Sprite.Create (UIObj [17], new Rect (0, 0, UIObj [17].width, UIObj [17].height), new Vector2 (0.5f, 0.5f));
					}
					if (UIObj [18]) {
						Icon [5].sprite = Sprite.Create (UIObj [18], new Rect (0, 0, UIObj [18].width, UIObj [18].height), new Vector2 (0.5f, 0.5f));
						IconName [5].text = AppName [18];

					}
					if (UIObj [19]) {
					print (UIObj [19]);
						Iconbg [6].sprite = Sprite.Create (UIObj [19], new Rect (0, 0, UIObj [19].width, UIObj [19].height), new Vector2 (0.5f, 0.5f));
					}
					if (UIObj [20]) {
						Icon [6].sprite = Sprite.Create (UIObj [20], new Rect (0, 0, UIObj [20].width, UIObj [20].height), new Vector2 (0.5f, 0.5f));
						IconName [6].text = AppName [20];

					}
					if (UIObj [21]) {
						Iconbg [7].sprite = Sprite.Create (UIObj [21], new Rect (0, 0, UIObj [21].width, UIObj [21].height), new Vector2 (0.5f, 0.5f));
					}
					if (UIObj [22]) {
						Icon [7].sprite = Sprite.Create (UIObj [22], new Rect (0, 0, UIObj [22].width, UIObj [22].height), new Vector2 (0.5f, 0.5f));
						IconName [7].text = AppName [22];

					}
					if (UIObj [23]) {
						Iconbg [8].sprite = Sprite.Create (UIObj [23], new Rect (0, 0, UIObj [23].width, UIObj [23].height), new Vector2 (0.5f, 0.5f));
					}
					if (UIObj [24]) {
						Icon [8].sprite = Sprite.Create (UIObj [24], new Rect (0, 0, UIObj [24].width, UIObj [24].height), new Vector2 (0.5f, 0.5f));
						IconName [8].text = AppName [24];

					}
					if (UIObj [25]) {
						Iconbg [9].sprite = Sprite.Create (UIObj [25], new Rect (0, 0, UIObj [25].width, UIObj [25].height), new Vector2 (0.5f, 0.5f));
					}
					if (UIObj [26]) {
						Icon [9].sprite = Sprite.Create (UIObj [26], new Rect (0, 0, UIObj [26].width, UIObj [26].height), new Vector2 (0.5f, 0.5f));
						IconName [9].text = AppName [26];

					}
					if (UIObj [27]) {
						Iconbg [10].sprite = Sprite.Create (UIObj [27], new Rect (0, 0, UIObj [27].width, UIObj [27].height), new Vector2 (0.5f, 0.5f));
					}
					if (UIObj [28]) {
						Icon [10].sprite = Sprite.Create (UIObj [28], new Rect (0, 0, UIObj [28].width, UIObj [28].height), new Vector2 (0.5f, 0.5f));
						IconName [10].text = AppName [28];

					}
					if (UIObj [29]) {
						Iconbg [11].sprite = Sprite.Create (UIObj [29], new Rect (0, 0, UIObj [29].width, UIObj [29].height), new Vector2 (0.5f, 0.5f));
					}
					if (UIObj [30]) {
						Icon [11].sprite = Sprite.Create (UIObj [30], new Rect (0, 0, UIObj [30].width, UIObj [30].height), new Vector2 (0.5f, 0.5f));
						IconName [11].text = AppName [30];
					}

					// Stays true after the canvas is closed, so reopening reuses the sprites
					// already assigned.
					showing = true;
				} 

			} 
		}
		
		
		// Unity's object-to-bool test treats an unset slot as false. Once every slot is set, this
		// fires once and reveals btnReady.
		if (UIObj [0] && UIObj [1] && UIObj [2] && UIObj [3] && UIObj [4] && UIObj [5] && UIObj [6] && UIObj [7] && UIObj [8] && UIObj [9] && UIObj [10] && UIObj [11] && UIObj [12] && UIObj [13] && UIObj [14] && UIObj [15] && UIObj [16] && UIObj [17] && UIObj [18] && UIObj [19] && UIObj [20] && UIObj [21] && UIObj [22] && UIObj [23] && UIObj [26] && UIObj [25] && UIObj [24] && UIObj [29] && UIObj [28] && UIObj [27] && UIObj [30] &&!IsReady) {
			IsReady = true;
			showing = false;
			btnReady.SetActive (true);
		} 

    }

	/// <summary>
	/// Opens whatever linktogo was last set by pressBtnLink, so a press must come before this
	/// message arrives.
	/// </summary>
	void OnGoToLink(IMessage rMessage)
	{
		Application.OpenURL (linktogo);
	}

	public void pressBtnLink(int num){
		// For example, num 4 reads "image4LinkURLGplay". The URL is only stored here; opening it
		// waits for the "OnGoToLink" message.
		linktogo=getItem(AppID, "image"+num+"LinkURLGplay").ToString();
		// Sends a "PARENTGATE" message with "CROSSPROMO" as data and no delay.
		MessageDispatcher.SendMessage(this, "PARENTGATE", "CROSSPROMO", 0f);
	}

	/// <summary>
	/// Opens the given link directly, without the stored link or the message step.
	/// </summary>
	void gotolink(string linkstring){
		Application.OpenURL (linkstring);
	}

	/// <summary>
	/// Clears showBtn and hides the canvas. Loaded textures and the ready state stay as they are.
	/// </summary>
	public void OnDestroyClose(){
		showBtn = false;
		CrossPromoCanvas.SetActive (false);
	}
}
