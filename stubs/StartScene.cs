// Stand-in for the Start scene file: builds in code the objects the start screen and its managers look up.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class StartScene
{
	const int HEAD_LAYER = 8;
	static bool registered;

	public static void Load()
	{
		if (!registered)
		{
			registered = true;
			SceneManager.Register("Start", Build);
		}
		SceneManager.Load("Start", Build);
	}

	static Transform Root(string name)
	{
		GameObject go = new GameObject(name);
		// Each root starts inactive and all are switched on together at the end of Build, so no
		// Awake or OnEnable runs until every field and child below is set, as when Unity loads a
		// scene.
		go.SetActive(false);
		return go.transform;
	}

	// Finds or creates the objects along the path below parent.
	static Transform Node(Transform parent, string path)
	{
		foreach (string name in path.Split('/'))
		{
			Transform t = parent.Find(name);
			if (t == null)
			{
				t = new GameObject(name).transform;
				t.SetParent(parent);
			}
			parent = t;
		}
		return parent;
	}

	static T Add<T>(Transform parent, string path) where T : Component, new()
	{
		return (path == "" ? parent : Node(parent, path)).gameObject.AddComponent<T>();
	}

	static void Dialog(Transform parent, string name)
	{
		Transform d = Node(parent, name);
		Add<PopupDialog>(d, "");
		Add<Text>(d, "Title");
		Add<Text>(d, "Message");
		Add<Image>(d, "Icon");
		for (int i = 0; i < 2; i++)
		{
			Add<Button>(d, "Buttons/Button" + i);
			Add<Text>(d, "Buttons/Button" + i + "/Text");
		}
		d.gameObject.SetActive(false);
	}

	static void Build()
	{
		Transform global = Root("Global");
		Add<Global>(global, "");

		Transform game = Root("GameManager");
		Add<GameManager>(game, "").playerVehicle = Add<Vehicle>(game, "PlayerVehicle");

		Transform audio = Root("AudioManager");
		Add<AudioSource>(audio, "");
		Add<AudioManager>(audio, "");

		Transform fader = Root("Fader");
		Add<Fader>(fader, "").overlay = Add<Image>(fader, "Overlay");

		Transform camera = Root("Main Camera");
		Add<Camera>(camera, "");

		Transform events = Root("EventSystem");
		Add<EventSystem>(events, "");

		// The head fills the screen box centred at (640, 360), 200 x 200 (y from the bottom).
		Transform head = Root("Head");
		head.gameObject.layer = HEAD_LAYER;
		// The box is in screen pixels, not world units, because this stub's Physics.Raycast tests
		// the tap's screen point against bounds; in Unity, Collider.bounds can only be read.
		Add<Collider>(head, "").bounds = new Bounds(new Vector3(640, 360, 0), new Vector3(200, 200, 200));

		Transform trigger = Root("EasterEggTrigger");

		Transform canvas = Root("Canvas");
		Add<Canvas>(canvas, "");
		Add<HUDManager>(canvas, "");
		Add<CommonScreen>(canvas, "CommonScreen").distanceLabel = Add<Text>(canvas, "CommonScreen/DistanceLabel");
		ChallengeScreen challenge = Add<ChallengeScreen>(canvas, "ChallengeScreen");
		Add<Text>(canvas, "ChallengeScreen/Content").gameObject.SetActive(false);
		Dialog(canvas, "DynamicDialog");
		PackScreen pack = Add<PackScreen>(canvas, "PackScreen");
		pack.titleLabel = Add<Text>(canvas, "PackScreen/Title");
		pack.descriptionLabel = Add<Text>(canvas, "PackScreen/Description");
		pack.image = Add<Image>(canvas, "PackScreen/Image");
		pack.gameObject.SetActive(false);
		Add<AllPacksScreen>(canvas, "AllPacksScreen").packScreen = pack;

		StartScreen screen = Add<StartScreen>(canvas, "Start");
		screen.challengeScreen = challenge;
		screen.easterEggMask = 1 << HEAD_LAYER;
		Add<Animator>(canvas, "Start");
		foreach (string name in new[] { "Game", "Settings", "Missions" })
			Node(canvas, name).gameObject.SetActive(false);

		Transform main = Node(canvas, "Start/Main");
		Add<NotificationArea>(main, "NotificationArea");
		for (int i = 0; i < 3; i++)
		{
			Add<Button>(main, "NotificationArea/Button" + i);
			Add<Text>(main, "NotificationArea/Button" + i + "/Text");
		}
		Dialog(main, "NotificationDialog");
		foreach (string name in new[] { "Settings", "Vehicle", "Start", "Costume", "Compass", "AutoRecord" })
			Add<Button>(main, name + "Button");
		Transform menu = Node(main, "ThemeMenu");
		foreach (string name in new[] { "Theme0", "Theme1", "Theme2", "Random" })
		{
			Add<Image>(menu, name);
			Add<Button>(menu, name + "/Button");
			Add<SdfImage>(menu, name + "/Button");
		}
		Node(menu, "Background");
		menu.gameObject.SetActive(false);
		Add<Button>(main, "ThemeButton");
		Add<SdfImage>(main, "ThemeButton/Icon").sprite = Resources.Load<Sprite>("UI/RandomThemeIcon");
		Add<Animator>(main, "ThemeName");
		Add<Text>(main, "ThemeName/Text");
		Add<Animator>(main, "BannerSlot");
		foreach (string name in new[] { "Shield", "Missile", "LMG" })
		{
			Transform banner = Add<Button>(main, "BannerSlot/Root/" + name + "AdBanner").transform;
			Node(banner, "Ready");
			Node(banner, "Reward").gameObject.SetActive(false);
		}

		Transform splash = Node(canvas, "Start/Splash");
		Add<Text>(splash, "Present/Text");
		Add<Button>(splash, "TapIcon/ControllerButton");
		Button promo = Add<Button>(splash, XPromo.instance.xPromoButtonName);
		promo.interactable = false;
		Add<Image>(promo.transform, "");
		Add<Text>(promo.transform, "Text");
		RectTransform promoRect = (RectTransform)promo.transform;
		promoRect.position = new Vector3(1100, 100, 0);
		promoRect.sizeDelta = new Vector2(200, 120);

		foreach (Transform root in new[] { global, game, audio, fader, camera, events, head, trigger, canvas })
			root.gameObject.SetActive(true);
	}
}
