/*
 * Builds the whole app scene in code: each script is put on a named GameObject, its inspector
 * fields are set, and the objects referring to one another are linked. Every object is created
 * inactive through Add, so no script wakes while its fields are still being filled in. Once
 * everything exists, the objects are switched on in one pass. The public fields hand the scripts
 * to Program and the tests, which read and drive them after construction.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// The one scene, built as Unity's loader would: every script of src/ on the objects that the scripts look
// up by name, with its inspector values set, then the objects activated in order.
public class GameScene {

	/// <summary>
	/// Order matters: GameDecider's gameList follows this array, so a level number indexes it
	/// directly, e.g. level 3 starts MissingNumGame and level 8 starts NumberMatchGame.
	/// </summary>
	public static readonly string[] games = { "BubbleGame", "SizeGame", "MostLeastGame", "MissingNumGame", "NextPatternGame", "FirstLetterGame", "SpellGame", "ShapeGame", "NumberMatchGame", "ObjectMatchGame", "ColorMatchGame", "PatternGame" };

	public AdManager adManager;
	public AdmobController admob;
	public SuperAwesomeScript superAwesome;
	public MusicManager music;
	public MainAppManager mainApp;
	public GameDecider gameDecider;
	public Purchaser purchaser;
	public ParentLock parentLock;
	public ButtonsRemove buttons;
	public RatePopup rate;
	public CreditController credits;
	public CanvasCrossPromo crossPromo;
	public AudioManager audioManager;
	public AudioFx audioFx;
	public CharacterController character;
	public NetWorkCheck netCheck;
	public DragScript sticker;

	/// <summary>
	/// Every object made through Add, in creation order; the constructor's last loop activates from
	/// this list.
	/// </summary>
	List<GameObject> objects = new List<GameObject>();

	// server: the config server's address, such as http://127.0.0.1:8000/ or file:///a/folder/
	public GameScene(string server, int levelNumber) {
		// One object carries AdManager and both network scripts, AdmobController and
		// SuperAwesomeScript. The weights 50/25/25 stay in force when the ads config can't be
		// fetched.
		GameObject ads = Add("AdManager");
		adManager = ads.AddComponent<AdManager>();
		adManager.url = server + "ads.json";
		adManager.AdmobWeight = 50;
		adManager.SuperAIntertitialWeight = 25;
		adManager.SuperAVideoWeight = 25;
		adManager.numberOfActivitiesBetweenAds = 3;
		adManager.numberOfScenesBetweenAds = 2;
		admob = ads.AddComponent<AdmobController>();
		superAwesome = ads.AddComponent<SuperAwesomeScript>();

		GameObject musicObject = Add("MusicManager");
		music = musicObject.AddComponent<MusicManager>();
		music.musicStatus = true;
		// The tests read this AudioSource to see whether the music pauses for an ad and resumes
		// after it.
		musicObject.AddComponent<AudioSource>();

		mainApp = Add("MainAppManager").AddComponent<MainAppManager>();
		mainApp.levelNumber = levelNumber;

		gameDecider = Add("GameDecider").AddComponent<GameDecider>();
		gameDecider.gameList = new List<GameObject>();
		// Each game object stays inactive here; GameDecider later switches on only the chosen one.
		foreach (string game in games) {
			gameDecider.gameList.Add(Add(game));
		}
		gameDecider.gameBoard = Add("GameBoard");
		gameDecider.oblong = Add("Oblong");

		purchaser = Add("Purchaser").AddComponent<Purchaser>();
		purchaser.kProductNameAppleNonConsumable = "com.kidsapps.example.removeads";
		purchaser.kProductNameGooglePlayNonConsumable = "com.kidsapps.example.removeads";

		GameObject gate = Add("ParentLock");
		parentLock = gate.AddComponent<ParentLock>();
		gate.AddComponent<AudioSource>();
		parentLock.popUpPanel = Add("ParentGatePopup");
		parentLock.textInput = Add("YearInput").AddComponent<InputField>();
		parentLock.oldestYear = 1900;
		parentLock.validYear = 2008;
		parentLock.AndroidParentGate = true;
		parentLock.IOSParentGate = true;

		buttons = Add("ButtonsRemove").AddComponent<ButtonsRemove>();
		buttons.RemoveAdsBtn = Add("RemoveAdsButton");
		buttons.RestoreAdsBtn = Add("RestoreAdsButton");

		rate = Add("RatePopup").AddComponent<RatePopup>();
		rate.RateUsPanel = Add("RateUsPanel");
		// Both star sprites come from blank 64×64 textures, enough to give RatePopup something to
		// assign.
		rate.fillStar = Sprite.Create(new Texture2D(64, 64, TextureFormat.RGBA32, false), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
		rate.emptyStar = Sprite.Create(new Texture2D(64, 64, TextureFormat.RGBA32, false), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
		rate.stars = new GameObject[5];
		// Five star objects, each with an Image that the popup can swap between fillStar and
		// emptyStar.
		for (int i = 0; i < 5; i++) {
			rate.stars[i] = Add("Star" + i);
			rate.stars[i].AddComponent<Image>();
		}

		credits = Add("CreditController").AddComponent<CreditController>();

		crossPromo = Add("CanvasCrossPromo").AddComponent<CanvasCrossPromo>();
		crossPromo.url = server + "crosspromo.json";
		// The cross-promo config is keyed under this AppID, and kept images are named after it,
		// e.g. kidslearning_name9_v5.png.
		crossPromo.AppID = "kidslearning";
		crossPromo.CrossPromoCanvas = Add("CrossPromoCanvas");
		crossPromo.btnReady = Add("CrossPromoButton");
		crossPromo.Background = Add("Background").AddComponent<Image>();
		crossPromo.Header = Add("Header").AddComponent<Image>();
		crossPromo.closebtn = Add("CloseButton").AddComponent<Image>();
		crossPromo.MainHeadline = Add("MainHeadline").AddComponent<Image>();
		crossPromo.MainDownLoadBtn = Add("MainDownloadButton").AddComponent<Image>();
		crossPromo.WhiteLine = Add("WhiteLine").AddComponent<Image>();
		crossPromo.WhiteLineText = Add("WhiteLineText").AddComponent<Image>();
		// Twelve icon slots; CrossPromoTests expects exactly twelve icon names, from name9 to
		// name31.
		crossPromo.Iconbg = new Image[12];
		crossPromo.Icon = new Image[12];
		crossPromo.IconName = new TextMeshProUGUI[12];
		for (int i = 0; i < 12; i++) {
			crossPromo.Iconbg[i] = Add("IconBackground" + i).AddComponent<Image>();
			crossPromo.Icon[i] = Add("Icon" + i).AddComponent<Image>();
			crossPromo.IconName[i] = Add("IconName" + i).AddComponent<TextMeshProUGUI>();
		}

		GameObject audio = Add("AudioManager");
		audioManager = audio.AddComponent<AudioManager>();
		audio.AddComponent<AudioSource>();

		GameObject fx = Add("AudioFx");
		audioFx = fx.AddComponent<AudioFx>();
		fx.AddComponent<AudioSource>();

		GameObject characterObject = Add("Character");
		character = characterObject.AddComponent<CharacterController>();
		characterObject.AddComponent<Animator>();

		netCheck = Add("NetWorkCheck").AddComponent<NetWorkCheck>();
		// It checks the same ads.json, so the network check answers true exactly when the ads
		// config is served.
		netCheck.url = server + "ads.json";

		GameObject stickerObject = Add("Sticker");
		// The 120×80 rect shows up as the sticker's BoxCollider2D size in GameTests.
		stickerObject.AddComponent<RectTransform>().rect = new Rect(0, 0, 120, 80);
		sticker = stickerObject.AddComponent<DragScript>();
		// This number is what a drop in the first-letter game reports, e.g. FistLetterDrop carries
		// 4.
		sticker.spriteNumber = 4;

		// The loader wakes the scripts once every object stands in the scene
		foreach (GameObject obj in objects.OrderBy(obj => obj.GetComponent<MonoBehaviour>() != null)) {
			// OrderBy on a bool key sorts false before true and is stable, so objects with no
			// MonoBehaviour, such as the game panels, come on first in creation order. The
			// scripted objects follow, also in creation order.
			obj.SetActive(true);
		}
	}

	/// <summary>
	/// Returns the object already inactive and registered for the final activation pass.
	/// </summary>
	GameObject Add(string name) {
		GameObject obj = new GameObject(name);
		obj.SetActive(false);
		objects.Add(obj);
		return obj;
	}
}
