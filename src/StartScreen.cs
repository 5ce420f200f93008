using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System;
using System.Collections.Generic;

// On-screen menu manager. Updates menu UI and manages level loads.

public class StartScreen : MonoBehaviour
{
	public static bool quickRestart = false;
	private static bool manualThemeChange = false;
	private static bool showSplash = true;
	
	private GameObject splashUI;
	private GameObject mainUI;
	public ChallengeScreen challengeScreen;
	private Canvas canvas;

	private Button vehicleButton;
	private Button startButton;
	private Button costumeButton;
	private Button settingsButton;
	private Button compassButton;
	private Transform bannerRoot;

	private Transform earnShieldRoot;
	private Transform earnLMGRoot;
	private Transform earnMissileRoot;

	private Button earnShieldButton;
	private Button earnLMGButton;
	private Button earnMissileButton;
	
	private const string SHIELD_AD_PLACEMENT_NAME = "Home_Screen";
	private const string MISSILE_AD_PLACEMENT_NAME = "Home_Screen";
	private const string LMG_AD_PLACEMENT_NAME = "Home_Screen";

	private DynamicDialog notificationPopup;
	private DynamicDialog xPromotionPopup;
	[NonSerialized]
	public Button xPromotionButton;
	public RectTransform xPromoRect;
	private GameObject yesNoDialogObj = null;

	// Theme
	private bool themeSelectDisabled;
	private Sprite randomThemeIcon;
	private SdfImage themeImage;
	private Button themeButton;
	private GameObject themeMenu;
	private Button[] themeMenuButtons;
	private bool themeMenuOpening;
	private Text themeNameDisplay;
	private Animator themeNameAnimator;

	private Button enterMainButton;
	private bool screenTransitioning = true;

	public LayerMask easterEggMask; // The layer mask used when shooting a ray to check if a user has hit the head
	private GameObject easterEggTrigger; // The object whose active status determines if the easter egg should trigger
	private const float TAP_TIME_WINDOW = 0.25f; // The time between taps to count properly
	private const int TAP_COUNT_REQUIRED = 7; // The number of taps in quick succession required to trigger the easter egg
	private const float EGG_RAY_DISTANCE = 50f; // The distance of the ray fired to check for the easter egg trigger
	private float nextTouchTime; // Variable that tracks the expected time we should expect the OnTouch function to be called
	private int bigHeadTapCount; // The number of taps on the head that have occurred. We reset to 0 if bigHeadTapCount does not hit the limit within a given timeframe.
	private bool eggHatched; // A boolean that checks whether the user has triggered the easter egg. 

	public static event Action onEasterEggHatched;

	private float attractModeTimer;
	private NotificationArea notificationArea;
	
	private PackScreen packScreen;

	private AllPacksScreen allPacksScreen;

	List<AdButtonPair> rewardVideoButtons = new List<AdButtonPair>();

	void UpdateButtonPairs() {
		for(int i = 0; i < rewardVideoButtons.Count; i++) {
			// Desired scale when selecting.
			float TargetScale = 1.0f;

			// Is the current element selected.
			if(Gamepad.UsingGamepad() && Gamepad.GetCurrentlySelected() == rewardVideoButtons[i].button.gameObject) {
				TargetScale = 1.125f;
			}
			else {
				TargetScale = 1.0f;
			}

			// Slowwwwly move the selected box towards the desired scale.
			AdButtonPair pair = rewardVideoButtons[i];
			pair.scaler += (TargetScale - pair.scaler) * 0.45f;
			rewardVideoButtons[i] = pair;
			rewardVideoButtons[i].parent.transform.localScale = new Vector3(pair.scaler, pair.scaler, pair.scaler);
		}
	}

	void Awake()
	{
		canvas = GetComponentInParent<Canvas> ();

		mainUI = transform.Find ("Main").gameObject;
		splashUI = transform.Find ("Splash").gameObject;

		mainUI.SetActive (false);
		splashUI.SetActive (true);

		enterMainButton = transform.Find ("Splash/TapIcon/ControllerButton").gameObject.GetComponent<Button>();

		Transform main = mainUI.transform;

		notificationArea = main.Find ("NotificationArea").GetComponent<NotificationArea> ();

		StoreManager.EnableAppReceiptRefresh ();

		settingsButton = main.Find ("SettingsButton").GetComponent<Button> ();
		settingsButton.onClick.AddListener(() => {
			AudioManager.instance.PlaySoundEffect (AudioManager.SoundType.UI_Select);
			HUDManager.instance.GoToScreen(HUDManager.Screen.Settings);
		});

		Transform autoRecordButton = main.Find ("AutoRecordButton");
		autoRecordButton.gameObject.SetActive (false);

		themeNameAnimator = main.Find ("ThemeName").GetComponent<Animator>();
		themeNameDisplay = themeNameAnimator.GetComponentInChildren<Text> ();

		themeMenu = main.Find ("ThemeMenu").gameObject;
		themeMenuButtons = themeMenu.GetComponentsInChildren<Button> ();

		int menuHorizSlots = 1;
		for (int i = 0; i < themeMenuButtons.Length - 1; ++i) {
			if(i<Mathf.Min(BrakesThemeInfo.GetRandomThemeRange(), ThemeInfoSet.instance.data.Length)) {
				ThemeInfo[] data = ThemeInfoSet.instance.data;
				Image background = themeMenuButtons[i].transform.parent.GetComponent<Image>();
				background.color = data[i].themeIconBGColor;
				themeMenuButtons[i].gameObject.GetComponent<SdfImage>().sprite = data[i].themeIcon;
				themeMenuButtons[i].onClick.AddListener( OnThemeMenuButton(i) );
				menuHorizSlots++;
			}
			else {
				themeMenuButtons[i].transform.parent.gameObject.SetActive(false);
			}
		}
		themeMenuButtons[themeMenuButtons.Length-1].onClick.AddListener( OnThemeMenuButton(-1) );

		RectTransform themeMenuBackground = main.Find("ThemeMenu/Background") as RectTransform;
		themeMenuBackground.sizeDelta = new Vector2( 120.0f * menuHorizSlots, 128.0f );

		themeButton = main.Find ("ThemeButton").GetComponent<Button>();
		themeImage = themeButton.GetComponentInChildren<SdfImage>();
		randomThemeIcon = themeImage.sprite;
		themeButton.onClick.AddListener( () => {
			AudioManager.instance.PlaySoundEffect (AudioManager.SoundType.UI_Select);

			themeMenu.SetActive( !themeMenu.activeSelf );
			bannerRoot.gameObject.SetActive( !themeMenu.activeSelf );
			themeMenuOpening = themeMenu.activeSelf;

			if( Gamepad.UsingGamepad() )
			{
				// Select the currently selected theme by default
				int currentlySelected = ThemeInfo.GetThemePreference();
				if( currentlySelected >= themeMenuButtons.Length - 1 )
				{
					currentlySelected = 0;
				}
				
				if( currentlySelected < 0 )
				{
					currentlySelected = themeMenuButtons.Length - 1;
				}
				
				themeMenuButtons[currentlySelected].Select();
			}
		} );

		// Over-ride the current theme in the theme select menu
		for (int i = 0; i < BrakesThemeInfo.GetRandomThemeRange(); i++) {
			int overrideIndex = BrakesThemeInfo.OverrideThemeIndex(i);
			if (i != overrideIndex) {
				ReplaceThemeButtonIndex(overrideIndex, i);
			}
		}

		vehicleButton = main.Find ("VehicleButton").GetComponent<Button> ();
		vehicleButton.onClick.AddListener( () => 
		{
			AudioManager.instance.PlaySoundEffect( AudioManager.SoundType.UI_Select );
			
			EnableInteraction( false );
			GameManager.instance.LoadVehicleSelectionScene(false, false);

		} );

		startButton = main.Find ("StartButton").GetComponent<Button> ();
		startButton.onClick.AddListener( () => 
		{
			easterEggTrigger.SetActive(false);

			AudioManager.instance.PlaySoundEffect( AudioManager.SoundType.UI_Select ); 

			EnableInteraction( false );
			bannerRoot.gameObject.SetActive(false);
			screenTransitioning = true;
			Fader.instance.FadeOut(0.25f, true, () => {
				HUDManager.instance.GoToScreen(HUDManager.Screen.Game);
				GameManager.instance.StartGameIntro();
			} );
		} );

		costumeButton = main.Find("CostumeButton").GetComponent<Button>();
		costumeButton.onClick.AddListener( () => 
		{
			AudioManager.instance.PlaySoundEffect( AudioManager.SoundType.UI_Select );
			
			EnableInteraction( false );
			GameManager.instance.LoadCostumeSelectionScene(false);
		} );

		TimeSpan time = GameData.TimeToNextPresent();
		Text presentText = splashUI.transform.Find("Present/Text").GetComponent<Text>();
		presentText.text = time > TimeSpan.Zero ? 
			Translation.Format("gameoverscreen.tillnextpresent", time.Hours, time.Minutes) :
			Translation.Get("common.ready");
		
		XPromo xPromo = XPromo.instance;
		this.xPromotionPopup = new DynamicDialog(this.transform.parent.Find("DynamicDialog"));
		this.xPromotionButton = splashUI.transform.Find(xPromo.xPromoButtonName).GetComponent<Button>();

		this.xPromoRect = this.xPromotionButton.GetComponent<RectTransform>();
		this.xPromotionButton.gameObject.SetActive(true);

		OnUpdatedXPromo();

		this.xPromotionButton.onClick.AddListener( () =>
		{
			// With a custom message and a non-English language, open the link without confirming
			if( xPromo.xPromoCustomMessage != null && !Translation.bEnglish)
			{
				Analytics.xPromoResponded(true, xPromo.xPromoAnalyticsStr);
				AudioManager.instance.PlaySoundEffect( AudioManager.SoundType.UI_Select, false, false );
				Application.OpenURL(xPromo.xPromotionURL);
			}
			else
			{
				AudioManager.instance.PlaySoundEffect( AudioManager.SoundType.UI_Select, false, false );
				string message = xPromo.xPromoCustomMessage ?? 
					Translation.Format("startscreen.xPromotion.line", xPromo.xPromoGame, xPromo.xPromoStudio);
				this.xPromotionPopup.Show("Promotion", message, xPromo.xPromoSprite, true, (int result) => 
				{
					Analytics.xPromoResponded(result == 0, xPromo.xPromoAnalyticsStr);
					AudioManager.instance.PlaySoundEffect( AudioManager.SoundType.UI_Select, false, false);
					this.EnableInteraction(true);

					// Fake a pointer exit event
					PointerEventData data = new PointerEventData(EventSystem.current);
					ExecuteEvents.Execute(this.xPromotionButton.gameObject, data, ExecuteEvents.pointerExitHandler);

					if (result == 0) {
						Application.OpenURL(xPromo.xPromotionURL);
					}
				}, Translation.Get("startscreen.xPromotion.yes"), Translation.Get("startscreen.xPromotion.no") );
				this.EnableInteraction(false);
			}
		});

		this.notificationPopup = new DynamicDialog(main.Find("NotificationDialog"));

		compassButton = main.Find ("CompassButton").GetComponent<Button> ();
		compassButton.onClick.AddListener ( () => {
			AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
			HUDManager.instance.GoToScreen(HUDManager.Screen.Missions);
		});

		rewardVideoButtons.Clear();
		// Shield ability ad
		bannerRoot = main.Find ("BannerSlot");
		earnShieldRoot = bannerRoot.Find ("Root/ShieldAdBanner");
		earnShieldButton = earnShieldRoot.GetComponent<Button>();
		earnShieldButton.onClick.AddListener(() => {
			earnShieldRoot.gameObject.SetActive(false);
			AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
			if (AdMediation.IsRewardedVideoAvailable()) {
				EnableInteraction(false);
				GameManager.MuteGame();
				AdMediation.ShowRewardedVideo(OnShieldAdShowResult, OnAdClosed, SHIELD_AD_PLACEMENT_NAME);
			}
		});
		earnShieldRoot.gameObject.SetActive(false);
		rewardVideoButtons.Add(AdButtonPair.Create(earnShieldButton, earnShieldButton.gameObject));

		// Missile ability ad
		earnMissileRoot = bannerRoot.Find ("Root/MissileAdBanner");
		earnMissileButton = earnMissileRoot.GetComponent<Button>();
		earnMissileButton.onClick.AddListener (() => {
			earnMissileRoot.gameObject.SetActive (false);
			AudioManager.instance.PlaySoundEffect (AudioManager.SoundType.UI_Select);
			if (AdMediation.IsRewardedVideoAvailable ()) {
				EnableInteraction (false);
				GameManager.MuteGame ();
				AdMediation.ShowRewardedVideo (OnMissileAdResult, OnAdClosed, MISSILE_AD_PLACEMENT_NAME);
			}
		});
		earnMissileRoot.gameObject.SetActive(false);
		rewardVideoButtons.Add (AdButtonPair.Create(earnMissileButton, earnMissileButton.gameObject));

		// LMG ability ad
		earnLMGRoot = bannerRoot.Find ("Root/LMGAdBanner");
		earnLMGButton = earnLMGRoot.GetComponent<Button>();
		earnLMGButton.onClick.AddListener (() => {
			earnLMGRoot.gameObject.SetActive (false);
			AudioManager.instance.PlaySoundEffect (AudioManager.SoundType.UI_Select);
			if (AdMediation.IsRewardedVideoAvailable ()) {
				EnableInteraction (false);
				GameManager.MuteGame ();
				AdMediation.ShowRewardedVideo (OnLMGAdResult, OnAdClosed, LMG_AD_PLACEMENT_NAME);
			}
		});
		earnLMGRoot.gameObject.SetActive(false);
		rewardVideoButtons.Add (AdButtonPair.Create(earnLMGButton, earnLMGButton.gameObject));

		VehicleAbilityManager manager = GameManager.instance.playerVehicle.abilityManager;
		if (manager.IsAdReady (Vehicle.Ability.LMG)) {
			earnLMGRoot.gameObject.SetActive (true);
			earnLMGRoot.Find("Ready").gameObject.SetActive(false);
			earnLMGRoot.Find("Reward").gameObject.SetActive(true);
		}
		else if (manager.IsAdReady(Vehicle.Ability.Missiles)) {
			earnMissileRoot.gameObject.SetActive (true);
			earnMissileRoot.Find("Ready").gameObject.SetActive(false);
			earnMissileRoot.Find("Reward").gameObject.SetActive(true);
		}
		else if (manager.IsAdReady(Vehicle.Ability.Shield)) {
			earnShieldRoot.gameObject.SetActive (true);
			earnShieldRoot.Find("Ready").gameObject.SetActive(false);
			earnShieldRoot.Find("Reward").gameObject.SetActive(true);

		}
		else {
			Transform[] roots = new[]{earnLMGRoot, earnShieldRoot};
			GameObject randomAd = roots[UnityEngine.Random.Range(0, roots.Length)].gameObject;
			if (AdMediation.IsRewardedVideoAvailable ()) {
				randomAd.SetActive(true);
			}
		}

		packScreen = transform.parent.GetComponentInChildren<PackScreen> (true);
		allPacksScreen = transform.parent.Find("AllPacksScreen").GetComponent<AllPacksScreen>();

		easterEggTrigger = GameObject.Find("EasterEggTrigger");

		Gamepad.bListenForDraranorSecretCode = true;

		if( !showSplash )
		{
			EnterMain();
		}
	}

	private void ReplaceThemeButtonIndex (int newIndex, int oldIndex) {
		Image iconImage = themeMenuButtons [oldIndex].GetComponentInChildren<Image> ();
		iconImage.sprite = ThemeInfoSet.instance.data[newIndex].themeIcon;
		themeMenuButtons [oldIndex].transform.parent.GetComponent<Image> ().color = ThemeInfoSet.instance.data [newIndex].themeIconBGColor;
	}

	private void OnAdClosed() {
		GameManager.UnmuteGame ();
	}

	private void OnAdResult (Vehicle.Ability ability, int rewardAmount, Transform rootAdObject) {
		EnableInteraction (true);
		if (rewardAmount > 0) {
			GameManager.DelayInterstitialAd ();
			GameManager.instance.playerVehicle.abilityManager.SetAdDuration (ability, rewardAmount);
			rootAdObject.gameObject.SetActive(true);
			rootAdObject.Find("Ready").gameObject.SetActive(false);
			rootAdObject.Find("Reward").gameObject.SetActive(true);
			rootAdObject.GetComponent<Button>().interactable = false;
			bannerRoot.GetComponent<Animator> ().SetTrigger ("UpdateBanner");
		}
		else if (AdMediation.IsRewardedVideoAvailable()) {
			rootAdObject.gameObject.SetActive(true);
		}
	}

	private void OnShieldAdShowResult(string rewardName, int rewardAmount) {
		OnAdResult(Vehicle.Ability.Shield, rewardAmount, earnShieldRoot);
	}

	private void OnMissileAdResult(string rewardName, int rewardAmount) {
		OnAdResult(Vehicle.Ability.Missiles, rewardAmount, earnMissileRoot);
	}

	private void OnLMGAdResult(string rewardName, int rewardAmount) {
		OnAdResult(Vehicle.Ability.LMG, rewardAmount, earnLMGRoot);
	}

	void OnEnable()
	{
		XPromo.instance.onUpdatedInfo += OnUpdatedXPromo;

		DraranorCompass.SetNotificationsAllowed(DraranorCompass.NotificationType.All);

		GameServices.RefreshStats();

		// Set startgame button to first selection
		SetFirstButtonForNavigation();

		// Clear the distance label
		CommonScreen.instance.distanceLabel.text = string.Empty;

		DraranorMessages.showPopup += this.notificationPopup.Show;
		AllPacksScreen.onPackDeeplink += GoToPack;
	}

	void OnDisable()
	{
		XPromo.instance.onUpdatedInfo -= OnUpdatedXPromo;

		Gamepad.bListenForDraranorSecretCode = false;
		DraranorMessages.showPopup -= this.notificationPopup.Show;
		AllPacksScreen.onPackDeeplink -= GoToPack;
	}
	
	void SetFirstButtonForNavigation()
	{
		if( mainUI.activeSelf && !splashUI.activeSelf )
		{
			Gamepad.SetFirstButtonForNavigation( startButton );
		}
		else if( !mainUI.activeSelf && splashUI.activeSelf )
		{
			Gamepad.SetFirstButtonForNavigation(enterMainButton);
		}
	}

	public void EnterMain()
	{
		if( challengeScreen.active )
			return;
		
		AudioManager.instance.PlaySoundEffect( AudioManager.SoundType.UI_WooshIn );
		
		mainUI.SetActive( true );
		splashUI.SetActive( false );
		showSplash = false;

		if (manualThemeChange) {
			if (!themeNameAnimator) {
				themeNameAnimator = mainUI.transform.Find ("ThemeName").GetComponent<Animator> ();
			}
			themeNameAnimator.gameObject.SetActive (true);
			themeNameAnimator.SetTrigger ("Reset");
			manualThemeChange = false;
		}

		GetComponent<Animator>().SetTrigger( "OpenMain" );
		SetFirstButtonForNavigation();
	}
	
	void onFadeInOver()
	{
		this.xPromotionButton.interactable = true;
		screenTransitioning = false;
	}
	
	void onAnimationInOver()
	{
		EnableInteraction( true );
	}

	void EnableInteraction( bool enable )
	{
		if (!splashUI.gameObject.activeSelf) {
			notificationArea.EnableInteraction (enable);
		}
		settingsButton.interactable = enable;
		vehicleButton.interactable = enable;
		costumeButton.interactable = enable;

		themeButton.interactable = enable && !themeSelectDisabled;
		startButton.interactable = enable;
		compassButton.interactable = enable;
		bannerRoot.gameObject.SetActive (enable);
		PlayGamesWidget.EnableInteraction( enable );

		Gamepad.bListenForDraranorSecretCode = enable;
	}
	
	void Begin()
	{
		if( quickRestart )
		{
			HUDManager.instance.GoToScreen(HUDManager.Screen.Game);
			GameManager.instance.StartGameIntro();
			easterEggTrigger.SetActive(false);
			quickRestart = false;
		}
		
		Fader.instance.FadeIn( 0.15f, true, onFadeInOver);
	}

	void Start()
	{
		Fader.instance.SetFadeLevel( 1.0f );

		if( GameData.IsTrialComplete() && !BrakesReplayManager.bReplayNext )
		{
			// Go to the vehicle select once the trial is complete
			GameManager.instance.LoadVehicleSelectionScene(false, true);
		}
		else if(!InterstitialAd.IsClosed())
		{
			StartCoroutine( MuteUntilAdClosed() );
		}
		else
		{
			Begin();
		}
		
		if( ThemeInfo.themeOverride >= 0 )
		{
			themeSelectDisabled = true;
			themeButton.interactable = false;
		}

		UpdateThemeInfo( ThemeInfo.GetThemePreference() );

		// Get rid of loaded assets on hidden on menu screen
		Resources.UnloadUnusedAssets();
		GC.Collect();
	}

	IEnumerator MuteUntilAdClosed()
	{
		GameManager.MuteGame();
		do
		{
			yield return null;
		}
		while(!InterstitialAd.IsClosed());
		GameManager.UnmuteGame();
		
		Begin();
	}
	
	UnityEngine.Events.UnityAction OnThemeMenuButton(int index)
	{
		return () => SelectTheme(index);
	}

	void SelectTheme( int theme )
	{
		AudioManager.instance.PlaySoundEffect( AudioManager.SoundType.UI_Select );
		themeMenu.SetActive(false);

		theme = BrakesThemeInfo.OverrideThemeIndex(theme);

		int oldTheme = ThemeInfo.GetThemePreference();
		ThemeInfo.SetThemePreference(theme);
		if (theme == ThemeInfo.currentIndex || theme == oldTheme) {
			UpdateThemeInfo (theme);
			themeButton.Select();
			return;
		}

		if (theme != -1) {
			ThemeInfo.SetTheme(theme);
		}

		manualThemeChange = true;

		EnableInteraction(false);
		GameManager.instance.Restart(true, true, false);
	}

	void UpdateThemeInfo( int theme )
	{
		ThemeInfo activeTheme = ThemeInfo.current;
		themeImage.sprite = theme >= 0 ? activeTheme.themeIcon : randomThemeIcon;
		themeNameDisplay.text = Translation.Get( activeTheme.themeUIname );
	}

	private void UpdateBigHeadEasterEgg()
	{
#if UNITY_EDITOR || UNITY_ANDROID || UNITY_IOS
		Vector3 tapPosition = Vector3.zero;
		// Whether a tap happened this frame
		bool tapped = false;
		if ( Input.touchCount > 0 ) {
			if ( Input.GetTouch(0).phase == TouchPhase.Ended ) {
				tapPosition = Input.GetTouch(0).position;
				tapped = true;
			}
		}
		// Simulate touches using the mouse
		if ( Input.GetMouseButtonDown(0) ) {
			tapPosition = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0f);
			tapped = true;
		}
		// If a tap happened
		if ( tapped ) {
			RaycastHit hit;
			// Check to see if we have somehow hit the head
			if ( Physics.Raycast(Camera.main.ScreenPointToRay(tapPosition), out hit, EGG_RAY_DISTANCE, easterEggMask) ) {
				// If we have done it outside the expected timeframe, reset to 0
				if ( Time.unscaledTime > nextTouchTime ) {
					bigHeadTapCount = 0;
				}
				// We have upped the count
				bigHeadTapCount++;
				// We have added the new timeframe
				nextTouchTime = Time.unscaledTime + TAP_TIME_WINDOW;
			}
		}
		// We have hit the jackpot
		if ( bigHeadTapCount >= TAP_COUNT_REQUIRED ) {
			// Set the easter egg trigger.
			eggHatched = true;
			// If we have subscribers, fire them all off
			if ( onEasterEggHatched != null ) {
				onEasterEggHatched();
			}
		}
#endif
	}

	void Update()
	{
		if ( !eggHatched )
		{
			UpdateBigHeadEasterEgg();
		}
		// If the splash screen is active
		if(splashUI.activeSelf)
		{
			if( Input.GetMouseButtonDown(0) && !screenTransitioning )
			{
#if UNITY_EDITOR
				var mousePos = Input.mousePosition;
#else
				Vector2 mousePos = Input.mousePosition;
				mousePos.y = Screen.height - mousePos.y;
#endif

				if (this.xPromotionPopup == null)
					return;
				if( !this.xPromoRect.GetScreenRect(this.canvas).Contains(mousePos) && !this.xPromotionPopup.active )
				{
					EnterMain();
				}					
			}
		}
		// Otherwise if the main screen is active.
		else if(mainUI.activeSelf) {
			UpdateButtonPairs();
		}

		if( Gamepad.GetButtonDown( Gamepad.Button.BACK ) && startButton.IsInteractable() )
		{
			if (this.notificationPopup.active) {
				return;
			}
			using(var unityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer"))
			using(var currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
			using(var homeIntent = new AndroidJavaObject("android.content.Intent","android.intent.action.MAIN"))
			{
				homeIntent.Call<AndroidJavaObject>("addCategory", "android.intent.category.HOME");
				currentActivity.Call("startActivity", homeIntent);
			}
		}

		if(Gamepad.UsingGamepad() )
		{
			// Is a theme button selected, or did the player forget to close the theme menu?
			if( themeMenu.activeSelf )
			{
				Button currentlySelectedButton = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.GetComponent<Button>();
				
				bool bValidThemeButton = false;
				for( int i = 0; i < themeMenuButtons.Length; ++i ) {
					if(bValidThemeButton) {
						break;
					}
					if (currentlySelectedButton == themeMenuButtons[i]) {
						bValidThemeButton = true;
					}
				}
				
				if( !bValidThemeButton )
				{
					themeMenu.SetActive(false);
				}
			}
		}

		RegisterDeeplinkHandlers();
		DeepLinks.DoDeepPendingDeeplinks();

		if (packScreen.gameObject.activeSelf) {
			gameObject.SetActive(false);
		}
	}

	void LateUpdate() {
		if( themeMenu.activeSelf && !themeMenuOpening ) {
			for( int i = 0; i < Input.touchCount; ++i )
			{
				if( Input.GetTouch(i).phase == TouchPhase.Ended )
				{
					themeMenu.SetActive(false);
					bannerRoot.gameObject.SetActive( !screenTransitioning );
				}
			}

			if( Input.GetMouseButtonUp(0) )
			{
				themeMenu.SetActive(false);
				bannerRoot.gameObject.SetActive( !screenTransitioning );
			}
		}
		themeMenuOpening = false;
	}

	private static bool bDeeplinksRegistered = false;
	private void RegisterDeeplinkHandlers()
	{
		if( bDeeplinksRegistered ) {
			return;
		}

		DeepLinks.deeplinkProtocol = "failyrider";
		CostumeScreen.RegisterDeeplinkHandlers();
		VehicleScreen.RegisterDeeplinkHandlers();
		Facebook.RegisterDeeplinkHandlers();
		ChallengeScreen.RegisterDeeplinkHandlers();

		bDeeplinksRegistered = true;
	}

	private void OnUpdatedXPromo() {
		XPromo xPromo = XPromo.instance;
		this.xPromotionButton.gameObject.SetActive(xPromo.xPromotionURL != null);
		if (xPromo.xPromoSprite != null) {
			this.xPromotionButton.GetComponent<Image>().sprite = xPromo.xPromoSprite;
		}
		this.xPromotionButton.GetComponentInChildren<Text>().text = xPromo.xPromoGame;
	}

	private void GoToPack(string packID) {
		allPacksScreen.GoToPack(packID);
	}

	struct AdButtonPair
	{
		public Button button;
		public GameObject parent;
		public float scaler;

		public static AdButtonPair Create(Button button, GameObject parent) {
			AdButtonPair pair;
			pair.button = button;
			pair.parent = parent;
			pair.scaler = 1.0f;
			return pair;
		}
	}
}
