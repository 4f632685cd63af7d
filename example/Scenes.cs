// The host's part of the engine: the code that makes each scene from the game's own classes,
// with the field values a scene would hold. Missing art and sound are blank, named assets.
using System;
using System.Collections.Generic;
using InControl;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds every scene from code: each builder creates objects and components and sets their fields
/// directly. Register pairs names with builders by position, so Order and the builders array must
/// stay the same length and in the same order.
/// </summary>
public static class GameScenes
{
	/// <summary>
	/// Entry i must be the scene that builders[i] in Register builds.
	/// </summary>
	public static readonly string[] Order = {
		"Boot", "MainMenu", "ChSelMenu", "Ch01", "Ch02", "StageLoading", "Stage01", "Stage02", "Stage03", "Achievements"
	};

	/// <summary>
	/// Both look names up in the layer table. Mask ORs the bit of every named layer into one mask.
	/// </summary>
	public static int Layer(string name) { return LayerMask.NameToLayer(name); }
	public static int Mask(params string[] names) { return LayerMask.GetMask(names); }

	/// <summary>Nine colours a palette: 0-2 the switch colours, 3 the first background, 4 the ground.</summary>
	public static Color[] Palette(int set)
	{
		Color[] basis = {
			new Color(0.90f, 0.25f, 0.25f), new Color(0.95f, 0.80f, 0.20f), new Color(0.25f, 0.45f, 0.90f),
			new Color(0.95f, 0.95f, 0.95f), new Color(0.20f, 0.20f, 0.20f), new Color(0.30f, 0.75f, 0.35f),
			new Color(0.00f, 0.00f, 0.00f), new Color(0.60f, 0.30f, 0.75f), new Color(0.95f, 0.55f, 0.15f)
		};
		Color[] p = new Color[9];
		for (int i = 0; i < 9; i++)
		{
			Color c = basis[i];
			// Darkens only the three switch colours, by 8% per set: set 0 keeps them, set 5 scales
			// them by 0.6.
			float k = 1f - 0.08f * set;
			p[i] = i < 3 ? new Color(c.r * k, c.g * k, c.b * k) : c;
		}
		// Sets 2 to 6 rotate the three switch colours.
		if (set % 3 == 1) { Color t = p[0]; p[0] = p[1]; p[1] = p[2]; p[2] = t; }
		// Set index 1 or 4 turns red, yellow, blue into yellow, blue, red. Index 2 or 5 turns them
		// into blue, red, yellow. Indexes 0 and 3 keep the order.
		if (set % 3 == 2) { Color t = p[0]; p[0] = p[2]; p[2] = p[1]; p[1] = t; }
		return p;
	}

	public static void Register()
	{
		// Listed in Order's order; the two chapter menus share one builder, with the chapter name
		// bound in.
		Action[] builders = { Boot, MainMenu, ChSelMenu, () => ChapterMenu("Ch01"), () => ChapterMenu("Ch02"),
			StageLoading, Stage01, Stage02, Stage03, AchievementsScene };
		// The loop runs over Order.Length, so a builder missing from this array throws
		// IndexOutOfRangeException during registration.
		for (int i = 0; i < Order.Length; i++) Host.RegisterScene(Order[i], builders[i]);
	}

	// ------------------------------------------------------------------ helpers

	public static GameObject Obj(string name, float x = 0, float y = 0, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent, false);
		// The position is local, so under a parent x and y are relative to it; z is always 0.
		go.transform.localPosition = new Vector3(x, y, 0);
		return go;
	}

	static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }
	/// <summary>
	/// Objects passed through Keep survive later scene loads, so Boot's managers remain after Boot
	/// gives way to MainMenu.
	/// </summary>
	static GameObject Keep(GameObject go) { UnityEngine.Object.DontDestroyOnLoad(go); return go; }
	static AudioClip Clip(string name) { return new AudioClip(name); }
	static Sprite Spr(string name, float w = 1, float h = 1) { return new Sprite(name) { size = new Vector2(w, h) }; }

	/// <summary>A sprite with a solid box collider, on ColliderDefault unless told.</summary>
	public static GameObject Box(string name, float x, float y, float w, float h, int colorIndex, Transform parent = null, string layer = "ColliderDefault")
	{
		// The collider is w by h, centred on the object, and the ColorSelector carries the given
		// colour index.
		GameObject go = Obj(name, x, y, parent);
		go.layer = Layer(layer);
		Add<SpriteRenderer>(go).sprite = Spr(name, w, h);
		BoxCollider col = Add<BoxCollider>(go);
		col.size = new Vector3(w, h, 1);
		Add<ColorSelector>(go).colorIndex = colorIndex;
		return go;
	}

	static SphereCollider SphereTrigger(GameObject go, float radius)
	{
		SphereCollider sc = Add<SphereCollider>(go);
		sc.radius = radius;
		sc.isTrigger = true;
		return sc;
	}

	static BoxCollider Trigger(GameObject go, float w, float h)
	{
		BoxCollider col = Add<BoxCollider>(go);
		col.size = new Vector3(w, h, 1);
		col.isTrigger = true;
		return col;
	}

	public static Text Label(string name, string text, Transform parent = null)
	{
		// The RectTransform is added at creation, making the Text a UI element; with no parent it
		// stays at the scene root.
		GameObject go = new GameObject(name, typeof(RectTransform));
		if (parent != null) go.transform.SetParent(parent, false);
		Text t = Add<Text>(go);
		t.text = text;
		return t;
	}

	static Text UIText(string name, int textID, Transform parent = null)
	{
		Text t = Label(name, string.Empty, parent);
		// The label starts empty and carries only the table id for UIGameText.
		Add<UIGameText>(t.gameObject).textID = textID;
		return t;
	}

	public static Button Btn(string name, Transform parent = null, Action onClick = null)
	{
		// A button is an Image and a Button on one object, with a first child Text named "Text"
		// that holds the button's name. Show relies on that child name to list the label under its
		// button. The Action is wrapped because UnityEvent listeners take a UnityAction.
		GameObject go = new GameObject(name, typeof(RectTransform));
		if (parent != null) go.transform.SetParent(parent, false);
		Add<Image>(go);
		Button b = Add<Button>(go);
		Label("Text", name, go.transform);
		if (onClick != null) b.onClick.AddListener(() => onClick());
		return b;
	}

	/// <summary>A button whose label is a text of the table.</summary>
	static Button Btn(string name, int textID, Transform parent = null, Action onClick = null)
	{
		Button b = Btn(name, parent, onClick);
		// GetChild(0) is the label that Btn creates as the button's only child.
		Add<UIGameText>(b.transform.GetChild(0).gameObject).textID = textID;
		return b;
	}

	static TextMesh WorldText(string name, float x, float y, string text, Transform parent = null)
	{
		GameObject go = Obj(name, x, y, parent);
		// World texts go on the UI layer, which CoreValues.whatIsIgnore includes.
		go.layer = Layer("UI");
		Add<MeshRenderer>(go);
		TextMesh tm = Add<TextMesh>(go);
		tm.text = text;
		return tm;
	}

	static Animator Anim(GameObject go, params AnimatorState[] states)
	{
		Animator a = Add<Animator>(go);
		// States are added in the order given.
		a.states.AddRange(states);
		return a;
	}

	/// <summary>
	/// Places the main camera at z -10, facing the z 0 plane, with orthographic size 5, which is
	/// ten units tall. Its MainCamera tag lets Camera.main find it for Show. Only Boot leaves
	/// CameraCtrl off.
	/// </summary>
	static GameObject Camera(bool withCtrl = true)
	{
		GameObject cam = Obj("Main Camera");
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0, 0, -10);
		Camera c = Add<Camera>(cam);
		c.orthographicSize = 5;
		if (withCtrl) Add<CameraCtrl>(cam);
		return cam;
	}

	static ClickToTheSceneTypes Entry(Button b, string scene) { return new ClickToTheSceneTypes { sceneBtn = b, sceneName = scene }; }

	static void Music(BGMSelector.BGMTrack track)
	{
		// Each scene's music choice is an object of its own that holds the track to select.
		Add<BGMSelector>(Obj("BGMSelector")).selectTrack = track;
	}

	static GameObject Effect(string name) { return Host.Prefab(name, go => Add<SpriteRenderer>(go).sprite = Spr(name)); }

	/// <summary>
	/// Boot sets this once; StageLoading and Stage02 read it. Those scenes therefore depend on Boot
	/// having been built earlier in the same run.
	/// </summary>
	static GameObject cannonBallPrefab;

	static GameObject CannonBallPrefab()
	{
		// A kinematic ball without gravity, on the Bullet layer, with a 0.2 sphere trigger. Boot's
		// layer rules keep bullets from touching each other, the Player layer and the Enemy layer.
		return Host.Prefab("CannonBall", go =>
		{
			go.layer = Layer("Bullet");
			Add<SpriteRenderer>(go).sprite = Spr("CannonBall", 0.4f, 0.4f);
			SphereTrigger(go, 0.2f);
			Rigidbody rb = Add<Rigidbody>(go);
			rb.isKinematic = true;
			rb.useGravity = false;
			CannonBall ball = Add<CannonBall>(go);
			ball.effectPrefab = Effect("BallBoom");
			ball.boomSfx = Clip("boom");
		});
	}

	// ------------------------------------------------------------------ Boot

	static void Boot()
	{
		Camera(false);

		// Music, sound effects, game data, fonts, core values, the Steam objects, achievements and
		// the event system are kept across loads. The camera, fader, effect cache and loader stay
		// in Boot.
		GameObject bgm = Keep(Obj("BGMManager"));
		AudioSource bgmSrc = Add<AudioSource>(bgm);
		bgmSrc.loop = true;
		Add<BGMList>(bgm).bgmSet = new[] { Clip("Menu Theme"), Clip("Chapter 1 Theme"), Clip("Chapter 2 Theme"), Clip("Ending Theme") };

		GameObject sfx = Keep(Obj("SfxManager"));
		Add<AudioSource>(sfx);
		Add<SfxList>(sfx).sfxSet = new[] { Clip("ok"), Clip("cancel"), Clip("move") };

		GameObject data = Keep(Obj("GameData"));
		GameDB db = Add<GameDB>(data);
		// The popup is a child of GameData, so it is kept with it.
		GameObject popupObj = Obj("AchievementPopup", 0, 0, data.transform);
		AchievementPopup popup = Add<AchievementPopup>(popupObj);
		// A single non-looping Show state; once it ends, PlayedOut in Program hides the popup's
		// texts from `show`.
		popup.animator = Anim(popupObj, new AnimatorState("Show", false));
		// Ids 122 and 100 match what AchievementTypes gives popup entries: the achieved text, and
		// the title of the first value.
		popup.achievedText = UIText("Achieved", 122, popupObj.transform);
		popup.titleText = UIText("Title", 100, popupObj.transform);
		popup.icon = Add<Image>(Obj("Icon", 0, 0, popupObj.transform));
		popup.achievedSfx = Clip("achieved");
		// A null parent gives entries without row objects, using achieved text 122.
		popup.achieveList = AchievementTypes(null);
		db.achievePopup = popup;

		FontManager fonts = Add<FontManager>(Keep(Obj("FontManager")));
		List<FontTypes> fontList = new List<FontTypes>();
		// One font entry per GameLanguage value; only Japanese gets a UI line spacing of 1.2.
		foreach (SceneMgr.GameLanguage lang in Enum.GetValues(typeof(SceneMgr.GameLanguage)))
			fontList.Add(new FontTypes { language = lang, uiFont = new Font("UI " + lang), inGameFont = new Font("Game " + lang),
				lineSpacingOfUiFont = lang == SceneMgr.GameLanguage.Japanese ? 1.2f : 1f, lineSpacingOfInGameFont = 1f });
		fonts.fontList = fontList.ToArray();

		CoreValues core = Add<CoreValues>(Keep(Obj("CoreValues")));
		// The masks CoreValues holds for solid objects, dynamic objects and ignored layers.
		core.whatIsObjs = Mask("ColliderDefault", "Dynamic", "InactiveObject");
		core.whatIsDynamicObjs = Mask("Dynamic");
		core.whatIsIgnore = Mask("Player", "Background", "UI", "Bullet");
		// Six palettes, for sets 0 to 5; Program's ColorName matches colours against whichever set
		// CoreValues returns.
		core.ColorSet01 = Palette(0); core.ColorSet02 = Palette(1); core.ColorSet03 = Palette(2);
		core.ColorSet04 = Palette(3); core.ColorSet05 = Palette(4); core.ColorSet06 = Palette(5);
		// The project's layer collision matrix: bullets pass through each other, and meet the
		// player's BarrageCollider (Ignore Raycast) and not its controller.
		Physics.IgnoreLayerCollision(Layer("Bullet"), Layer("Bullet"));
		Physics.IgnoreLayerCollision(Layer("Bullet"), Layer("Player"));
		// Shots pass through enemies, the boss that fires them among them.
		Physics.IgnoreLayerCollision(Layer("Bullet"), Layer("Enemy"));

		GameObject fader = Obj("SceneFadeInOut");
		SceneFadeInOut fade = Add<SceneFadeInOut>(fader);
		fade.fadeImage = Add<Image>(fader);
		// The fade image starts as fully transparent black, with fadeSec 0.25.
		fade.fadeImage.color = new Color(0, 0, 0, 0);
		fade.fadeSec = 0.25f;

		EffectCash cash = Add<EffectCash>(Obj("EffectCash"));
		cash.spriteCashPrefab = Effect("SpriteCash");
		cash.dashEffectPrefab = Effect("DashEffect");
		cash.landingEffectPrefab = Effect("LandingEffect");
		cash.jumpEffectPrefab = Effect("JumpEffect");
		cash.attackEffectPrefab = Effect("AttackEffect");
		// The cannonball prefab is made once and shared by the effect cache and the static field.
		cash.barrageCashPrefab = cannonBallPrefab = CannonBallPrefab();

		Add<SteamManager>(Keep(Obj("SteamManager")));
		Add<SteamSys>(Keep(Obj("SteamSys")));
		Achievements ach = Add<Achievements>(Keep(Obj("Achievements")));
		// Marks which scenes are the start, the two chapter clears and the ending; Stage03 serves
		// as both chapter 2's clear and the ending.
		ach.levelNameOfStart = "Stage01";
		ach.levelNameOfCh01Clear = "Stage02";
		ach.levelNameOfCh02Clear = "Stage03";
		ach.levelNameOfEnding = "Stage03";

		GameObject es = Keep(Obj("EventSystem"));
		Add<UnityEngine.EventSystems.EventSystem>(es);
		Add<ControllerInputModule>(es);

		// The InControl manager's list of custom profiles.
		InputManager.AttachDevice(new InputDevice(new CS2KeyboardProfile()));

		Loader loader = Add<Loader>(Obj("Loader"));
		// Timer mode with a 0.5 s delay, which is 30 frames of `wait`, and MainMenu as the scene
		// to load; only this loader sets initInput.
		loader.timerMode = true;
		loader.timerDelay = 0.5f;
		loader.loadTheSceneName = "MainMenu";
		loader.initInput = true;
	}

	/// <summary>An entry per Achievements.achievementsList value; with no parent, the popup's list.</summary>
	static AchievementsTypes[] AchievementTypes(Transform parent)
	{
		// Text ids are offsets from the enum value: value 2 gets title 102 and description 112.
		// The achieved text is 122 for popup entries and 120 for list rows; the unachieved text is
		// always 121.
		List<AchievementsTypes> list = new List<AchievementsTypes>();
		foreach (Achievements.achievementsList a in Enum.GetValues(typeof(Achievements.achievementsList)))
		{
			int id = (int)a;
			AchievementsTypes t = new AchievementsTypes {
				achieveID = (short)id, Icon = Spr("Icon " + a), TitleTextID = 100 + id, DescTextID = 110 + id,
				achievedTextID = parent == null ? 122 : 120, unachievedTextID = 121
			};
			if (parent != null)
			{
				// Each row sits one unit lower per value, so value 3 is at y -3 under the parent.
				// Its three texts carry textID 0.
				GameObject row = Obj(a.ToString(), 0, -id, parent);
				t.Image = Add<Image>(row);
				t.Title = UIText("Title", 0, row.transform);
				t.Desc = UIText("Desc", 0, row.transform);
				t.State = UIText("State", 0, row.transform);
			}
			list.Add(t);
		}
		return list.ToArray();
	}

	// ------------------------------------------------------------------ menus

	static void MainMenu()
	{
		Camera();
		Add<BGColorSelector>(Obj("Background")).bgColor = new Color(0.1f, 0.1f, 0.25f);
		Music(BGMSelector.BGMTrack.Track00);

		GameObject menu = Obj("MainMenu");
		ClickToTheScene ctts = Add<ClickToTheScene>(menu);
		// Each entry pairs a button, labelled by text ids 10 to 13, with a scene name; the Quit
		// entry names the scene "Quit".
		ctts.sceneList = new[] {
			Entry(Btn("New Game", 10, menu.transform), "ChSelMenu"),
			Entry(Btn("Countinue", 11, menu.transform), "ChSelMenu"),
			Entry(Btn("Achievements", 12, menu.transform), "Achievements"),
			Entry(Btn("Quit", 13, menu.transform), "Quit"),
		};

		GameObject popupObj = Obj("Popup");
		Popup popup = Add<Popup>(popupObj);
		UIText("Question", 14, popupObj.transform);
		// Yes starts a new game toward ChSelMenu. No hides the popup and is the first button
		// selected.
		Btn("Yes", popupObj.transform, () => ctts.NewGame("ChSelMenu"));
		popup.firstButton = Btn("No", popupObj.transform, () => popup.ShowPopup(false));

		GameObject options = Obj("Options");
		string[] names = { "Language", "Resolution", "VSync", "Colour Set" };
		// Parallel arrays: option button i gets the label names[i] and the preset presets[i].
		SimpleListBox.preset[] presets = { SimpleListBox.preset.language, SimpleListBox.preset.resolution, SimpleListBox.preset.vsync, SimpleListBox.preset.colorSet };
		for (int i = 0; i < names.Length; i++)
		{
			Button b = Btn(names[i], options.transform);
			SimpleListBox box = Add<SimpleListBox>(b.gameObject);
			box.uiText = b.transform.GetChild(0).GetComponent<Text>();
			box.listPreset = presets[i];
			box.changeSnd = SfxList.Sfx.Move;
		}

		GameObject keysObj = Obj("Key Setup Popup");
		ControllerPopup keys = Add<ControllerPopup>(keysObj);
		List<Selectable> keyButtons = new List<Selectable>();
		// Creates one key button; its label Text is what ChangeKey receives, and the button joins
		// keyButtons.
		Text KeyText(string action)
		{
			Button b = Btn(action, keysObj.transform);
			Text t = b.transform.GetChild(0).GetComponent<Text>();
			b.onClick.AddListener(() => keys.ChangeKey(t));
			keyButtons.Add(b);
			return t;
		}
		keys.left = KeyText("Left"); keys.right = KeyText("Right"); keys.jump = KeyText("Jump");
		keys.color1 = KeyText("Color1"); keys.color2 = KeyText("Color2"); keys.color3 = KeyText("Color3");
		keys.combo = KeyText("Combo"); keys.back = KeyText("Back"); keys.start = KeyText("Start");
		keys.WaitingPanel = Label("WaitingPanel", "Press a key", keysObj.transform).gameObject;
		keys.WaitingPanel.SetActive(false);
		keyButtons.Add(Btn("Apply", keysObj.transform, () => keys.Apply(null)));
		keyButtons.Add(Btn("Cancel", keysObj.transform, () => keys.Cancel(null)));
		keyButtons.Add(Btn("Default", keysObj.transform, () => keys.Default()));
		// Nine key buttons, Left through Start, then Apply, Cancel and Default, in that order;
		// Left is the first selected.
		keys.inactiveKeyList = keyButtons.ToArray();
		keys.firstButton = keyButtons[0];
		Btn("Key Setup", options.transform, () => keys.ShowPopup(true));
	}

	/// <summary>A floor and a start point, so that a player kept from a stage has somewhere to stand.</summary>
	static void MenuFloor()
	{
		// A ground-coloured floor 30 wide whose top is at y -2.5, and a start point at the origin
		// with stageMode off.
		Box("Floor", 0, -3, 30, 1, 4);
		StartPoint sp = Add<StartPoint>(Obj("StartPoint", 0, 0));
		sp.stageMode = false;
		sp.whatIsGround = Mask("ColliderDefault");
	}

	static void ChSelMenu()
	{
		Camera();
		Music(BGMSelector.BGMTrack.Track00);
		GameObject menu = Obj("ChapterMenu");
		ClickToTheScene ctts = Add<ClickToTheScene>(menu);
		ctts.chapterSelectMenu = true;
		List<ClickToTheSceneTypes> list = new List<ClickToTheSceneTypes>();
		// One button per chapter in SceneMgr.infoPak; the button's name and its target scene are
		// both the chapter name.
		foreach (SceneMgr.ChapterInfo ch in SceneMgr.infoPak.chapterInfo)
			list.Add(Entry(Btn(ch.chapterName, menu.transform), ch.chapterName));
		ctts.sceneList = list.ToArray();
		// Back is not in sceneList; it returns to MainMenu through GoToTheMenuWithDestroy.
		Btn("Back", 15, menu.transform, () => ctts.GoToTheMenuWithDestroy("MainMenu"));
		MenuFloor();
	}

	static void ChapterMenu(string chapter)
	{
		Camera();
		Music(BGMSelector.BGMTrack.Track00);
		GameObject menu = Obj("StageSelect");
		ClickToTheScene ctts = Add<ClickToTheScene>(menu);
		List<ClickToTheSceneTypes> list = new List<ClickToTheSceneTypes>();
		// Takes only the stages of this chapter. Each button is named after the stage scene but
		// shows the stage title, and holds empty Rank, Item and Stage labels.
		foreach (SceneMgr.StageInfo st in SceneMgr.infoPak.stageInfo)
		{
			if (st.chapterName != chapter) continue;
			Button b = Btn(st.stageName, menu.transform);
			b.transform.GetChild(0).GetComponent<Text>().text = st.stageTitle;
			Label("Rank", string.Empty, b.transform);
			Label("Item", string.Empty, b.transform);
			Label("Stage", string.Empty, b.transform);
			list.Add(Entry(b, st.stageName));
		}
		ctts.sceneList = list.ToArray();
		// This Back button sits at the scene root, outside StageSelect.
		Btn("Back", 15, null, () => ctts.GoToTheMenuWithDestroy("ChSelMenu"));
		MenuFloor();
	}

	static void AchievementsScene()
	{
		Camera();
		GameObject root = Obj("AchievementsList");
		AchievementsMgr mgr = Add<AchievementsMgr>(root);
		mgr.achievedRate = Label("Rate", string.Empty, root.transform);
		// The rate label and one row per achievement hang under the list root.
		mgr.achieveList = AchievementTypes(root.transform);
		ClickToTheScene ctts = Add<ClickToTheScene>(Obj("AchievementsMenu"));
		// Prev goes back to MainMenu through the scene list.
		ctts.sceneList = new[] { Entry(Btn("Prev", ctts.transform), "MainMenu") };
		GameObject trophy = Obj("Trophy", 4, 0);
		Add<MeshRenderer>(trophy);
		Add<BasicExample.BasicExample>(trophy);
	}

	// ------------------------------------------------------------------ the player

	static void StageLoading()
	{
		// Wakes first, so that a set kept from an earlier visit is gone before the canvas looks for a camera.
		DontDestroyList keep = Add<DontDestroyList>(Obj("DontDestroyList"));
		GameObject canvas = Obj("Canvas");
		Add<Canvas>(canvas);
		Add<FindCameraForCanvas>(canvas);
		List<Image> colorBtns = new List<Image>();
		// Three colour buttons with ColorSelector indexes 0 to 2, the switch colours of Palette.
		for (int i = 0; i < 3; i++)
		{
			GameObject b = new GameObject("Color" + (i + 1) + " Button", typeof(RectTransform));
			b.transform.SetParent(canvas.transform, false);
			Add<Image>(b);
			Add<ColorSelector>(b).colorIndex = i;
			colorBtns.Add(b.GetComponent<Image>());
		}
		GameObject tutorialImg = Label("ComboBarTutorial", "Combo ready", canvas.transform).gameObject;

		// The player starts as an empty object so the loader can reference it; its components are
		// added after the camera.
		GameObject player = Obj("Player", 0, 2);
		Loader loader = Add<Loader>(Obj("Loader"));
		loader.stageLoader = true;
		loader.timerMode = true;
		loader.timerDelay = 0.3f;
		// The player is both the only object to wake and the loader's player.
		loader.wakeUpList = new[] { player };
		loader.player = player;
		loader.colorBtns = colorBtns.ToArray();
		// Each RectTransform belongs to the same object as the Image at the same index.
		loader.colorRTMs = colorBtns.ConvertAll(im => (RectTransform)im.transform).ToArray();
		loader.comboBarTutorialImg = tutorialImg;

		GameObject cam = Camera();

		player.tag = "Player";
		player.layer = Layer("Player");
		CharacterController cc = Add<CharacterController>(player);
		// The controller is 1 tall with radius 0.3 and is centred 0.5 up, so it spans y 0 to 1
		// above the player's origin.
		cc.height = 1f;
		cc.radius = 0.3f;
		cc.center = new Vector3(0, 0.5f, 0);
		SpriteRenderer sr = Add<SpriteRenderer>(player);
		sr.sprite = Spr("Player", 0.6f, 1f);
		string[] anims = { "Stand", "Run", "Jump", "DoubleJump", "Dead", "Falling", "WallRiding" };
		List<AnimatorState> states = new List<AnimatorState>();
		// Only Stand, Run and WallRiding loop; the others play once.
		foreach (string s in anims) states.Add(new AnimatorState(s, s == "Stand" || s == "Run" || s == "WallRiding"));
		Animator animator = Anim(player, states.ToArray());
		AudioSource audio = Add<AudioSource>(player);
		Player3D p = Add<Player3D>(player);
		p.controller = cc; p.animator = animator; p.rendererCp = sr; p.colliderCp = cc; p.audioSrc = audio;
		p.speed = 4f; p.jumpForce = 9f; p.gravity = -25f; p.terminalVelocity = new Vector3(8, 12, 0);
		p.wallForce = 2f; p.comboMode = true; p.aimLength = 4f;
		p.whatIsGround = Mask("ColliderDefault", "Dynamic");
		p.whatIsSandObjs = Mask("ColliderDefault", "Dynamic");
		p.whatIsInactive = Mask("InactiveObject");
		p.whatIsWall = Mask("ColliderDefault", "Dynamic");
		p.whatIsEnemy = Mask("Enemy");
		// Reflection gives each named field a clip of the same name. A name that is not a public
		// Player3D field makes GetField return null, and SetValue then throws.
		foreach (string n in new[] { "jumpSfx", "colorSfx", "comboSfx", "pauseSfx", "cancelSfx", "clearMenuSfx",
			"normalImpactSfx", "grassImpactSfx", "metalImpactSfx", "glassImpactSfx",
			"normalFootstepsSfx", "grassFootstepsSfx", "metalFootstepsSfx", "glassFootstepsSfx" })
			typeof(Player3D).GetField(n).SetValue(p, Clip(n));
		p.deadSfx = new[] { Clip("dead") };
		p.landingEffectPrefab = Effect("LandingEffect");
		p.jumpEffectPrefab = Effect("JumpEffect");
		p.deadParticlePrefab = Host.Prefab("DeadParticle", go => { Add<ParticleSystem>(go).Play(); Add<SpriteRenderer>(go).sprite = Spr("DeadParticle"); });
		// Reads the field Boot set; if Boot was not built first, this is null.
		p.cannonBallPrefab = cannonBallPrefab;
		p.bottom = Obj("Bottom", 0, -0.5f, player.transform).transform;
		p.center = Obj("Center", 0, 0, player.transform).transform;
		p.aim = Obj("Aim", 0, 0.5f, player.transform);
		p.aimSprite = Obj("AimSprite", 0, 1f, p.aim.transform);
		p.barrageCollObj = Obj("BarrageCollider", 0, 0.5f, player.transform);
		// Out of the rays, so that a monster's line of sight meets the player's controller.
		p.barrageCollObj.layer = Layer("Ignore Raycast");
		// A 0.7 by 1.1 trigger, centred at the controller's middle height.
		Trigger(p.barrageCollObj, 0.7f, 1.1f);

		ProgressBar Bar(string name)
		{
			GameObject b = Obj(name, 0, 0, canvas.transform);
			// Each bar is scaled 2 by 0.2 under the canvas.
			b.transform.localScale = new Vector3(2, 0.2f, 1);
			return Add<ProgressBar>(b);
		}
		p.dashBar = Bar("DashBar");
		p.comboBar = Bar("ComboBar");

		GameObject Menu(string name, params string[] children)
		{
			// Each menu gets one button per child name, in order, and starts inactive; the
			// GetChild indexes below rely on that order.
			GameObject m = Obj(name, 0, 0, canvas.transform);
			foreach (string c in children) Btn(c, m.transform);
			m.SetActive(false);
			return m;
		}
		p.pauseMenu = Menu("PauseMenu", "Resume Game", "Retry", "Back to Chapter");
		// Children 0, 1 and 2 are Resume Game, Retry and Back to Chapter.
		p.pauseMenu.transform.GetChild(0).GetComponent<Button>().onClick.AddListener(() => p.Pause());
		p.pauseMenu.transform.GetChild(1).GetComponent<Button>().onClick.AddListener(() => p.RestartLevel());
		p.pauseMenu.transform.GetChild(2).GetComponent<Button>().onClick.AddListener(() => ClickToTheScene.BackToChapterMenuEx());
		p.clearMenu = Menu("ClearMenu", "Next", "Retry");
		// Clear time and grade each get a child label named "Text", which Show lists under its
		// parent's name.
		Label("Text", string.Empty, Obj("User Clear Time", 0, 0, p.clearMenu.transform).transform);
		Label("Text", string.Empty, Obj("User Grade", 0, 0, p.clearMenu.transform).transform);
		Label("Item", "Hat found!", p.clearMenu.transform);
		p.newHighScoreUI = Label("New Best", "New best time!", p.clearMenu.transform).gameObject;
		p.chapterMenu = Menu("ChapterPopup", "Cancel");
		p.stageMenu = Menu("StagePopup", "Cancel");
		p.inGameUIList = new[] { p.dashBar.gameObject, p.comboBar.gameObject };

		// DontDestroyList keeps the player, the camera and the canvas.
		keep.objList = new[] { player, cam, canvas };
	}

	// ------------------------------------------------------------------ stages

	static StartPoint Start(float x, float y)
	{
		// Every stage gets this start point, using colour index 3 (the first background colour,
		// per Palette), plus the play timer, stage title, hat counter and a world-space dead
		// counter.
		StartPoint sp = Add<StartPoint>(Obj("StartPoint", x, y));
		sp.whatIsGround = Mask("ColliderDefault", "Dynamic");
		sp.colorIndex = 3;
		Label("PlayTime", "0.000");
		Label("Stage Title", string.Empty);
		Add<HatCounter>(Label("HatCounter", "0").gameObject);
		TextMesh dead = WorldText("DeadCounter", -2, 4, "0");
		// The dead counter is handed the TextMesh on its own object.
		Add<DeadCounter>(dead.gameObject).text = dead;
		return sp;
	}

	/// <summary>A flickering text of the table, in the in-game font.</summary>
	static void TableHint(int textID)
	{
		// textID selects the table text; alphaRange and delayRange bound the flicker.
		InGameText t = Add<InGameText>(WorldText("Hint", 2, 3, string.Empty).gameObject);
		t.textID = textID;
		t.alphaRange = new Vector2(0.7f, 1f);
		t.delayRange = new Vector2(0.05f, 0.2f);
	}

	static ColorSwitch Switch(string name, float x, float y, int colorIndex, ColorSwitch.SwitchMode mode)
	{
		GameObject go = Obj(name, x, y);
		// Switches are on the UI layer, with a 0.4 radius trigger whose checker mask is only
		// Player; operationalSec is 3.
		go.layer = Layer("UI");
		Add<SpriteRenderer>(go).sprite = Spr(name, 0.8f, 0.3f);
		SphereCollider sc = SphereTrigger(go, 0.4f);
		ColorSwitch cs = Add<ColorSwitch>(go);
		cs.colorIndex = colorIndex;
		cs.switchMode = mode;
		cs.SphereCollider = sc;
		cs.whatIsChecker = Mask("Player");
		cs.operationalSec = 3f;
		cs.switchSfx = Clip("switch");
		cs.normalSprite = Spr("Switch"); cs.disposableSprite = Spr("DisposableSwitch"); cs.timerSprite = Spr("TimerSwitch");
		return cs;
	}

	static void Ground(float from, float to)
	{
		// Ground(-4, 34) gives a slab centred at x 15 and 38 wide, with its top at y 0.
		Box("Ground", (from + to) * 0.5f, -0.5f, to - from, 1, 4);
		// Walls one unit thick stand just outside each end; they are 8 tall and centred at y 3, so
		// they span y -1 to 7.
		Box("LeftWall", from - 0.5f, 3, 1, 8, 4);
		Box("RightWall", to + 0.5f, 3, 1, 8, 4);
	}

	static Gate GateTo(float x, string next, params GameObject[] enemies)
	{
		// The gate is 1.5 tall and centred at 0.75, so it stands on the ground top at y 0.
		GameObject go = Obj("Gate", x, 0.75f);
		SpriteRenderer sr = Add<SpriteRenderer>(go);
		sr.sprite = Spr("Gate", 1, 1.5f);
		Trigger(go, 1, 1.5f);
		Gate g = Add<Gate>(go);
		g.nextLevelName = next;
		g.opned = Spr("GateOpen");
		g.closed = Spr("GateClosed");
		g.gateSfx = Clip("gate");
		// typeCheckList holds the enemies given to the gate; it is empty in Stage01.
		g.typeCheckList = enemies;
		return g;
	}

	static void Stage01()
	{
		StartPoint sp = Start(0, 1);
		// From left to right: the hint, a red switch at 3 before a red wall at 6, a blue platform,
		// the hat at 11, spikes at 14, a yellow timer switch and wall, a red disable switch, a
		// blue disposable switch before a blue wall, a step, and the gate to Stage02 at 32.
		Ground(-4, 34);
		TableHint(1);
		Switch("RedSwitch", 3, 0.15f, 0, ColorSwitch.SwitchMode.NormalMode);
		Box("RedWall", 6, 2, 1, 4, 0);
		Box("BluePlatform", 9, 1.5f, 2, 0.4f, 2);
		GameObject coin = Obj("Coin", 11, 0.6f);
		Add<SpriteRenderer>(coin).sprite = Spr("Hat", 0.5f, 0.5f);
		Trigger(coin, 0.5f, 0.5f);
		Coin c = Add<Coin>(coin);
		// Hat id 0, linked to this stage's start point.
		c.id = 0;
		c.startPoint = sp;
		c.coinSfx = Clip("coin");
		GameObject trap = Obj("Trap", 14, 0.2f);
		Add<SpriteRenderer>(trap).sprite = Spr("Spikes", 1, 0.4f);
		Trigger(trap, 1, 0.4f);
		Add<Trap>(trap);
		Switch("YellowTimerSwitch", 17, 0.15f, 1, ColorSwitch.SwitchMode.TimerMode);
		Box("YellowWall", 19, 2, 1, 4, 1);
		Switch("RedDisableSwitch", 22, 0.15f, 0, ColorSwitch.SwitchMode.DisableMode);
		Switch("BlueDisposableSwitch", 24, 0.15f, 2, ColorSwitch.SwitchMode.DisposableMode);
		Box("BlueWall", 26, 2, 1, 4, 2);
		Box("Step", 29, 0.4f, 1, 0.8f, 4);

		GameObject tut = Obj("ComboTutorial");
		ComboModeTutorial cmt = Add<ComboModeTutorial>(tut);
		cmt.waitingUI = Obj("Waiting", 0, 0, tut.transform);
		cmt.comboModeUI = Obj("ComboMode", 0, 0, tut.transform);
		SpriteRenderer Hint(string n) { GameObject h = Obj(n, 0, 0, tut.transform); h.layer = Layer("UI"); return Add<SpriteRenderer>(h); }
		cmt.color1Btns = new[] { Hint("Color1Hint") };
		cmt.color2Btns = new[] { Hint("Color2Hint") };
		cmt.color3Btns = new[] { Hint("Color3Hint") };

		// Key prompts in the keys the player has bound.
		GameObject prompt = Obj("JumpPrompt", 13, 2.5f);
		Add<SpriteRenderer>(prompt).sprite = Spr("KeyCap");
		ControllerTextMgr ctm = Add<ControllerTextMgr>(WorldText("JumpKey", 0, 0, "▲", prompt.transform).gameObject);
		// ControllerTextMgr is handed the TextMesh on its own object.
		ctm.text = ctm.GetComponent<TextMesh>();
		ctm.middleSprite = Spr("KeyCapMiddle");
		ctm.bigSprite = Spr("KeyCapBig");
		GameObject cycle = Obj("ColourKeys", 3, 2.5f);
		InputUI ui = Add<InputUI>(cycle);
		ui.spRend = Add<SpriteRenderer>(cycle);
		ui.text = WorldText("ColourKey", 0, 0, string.Empty, cycle.transform);
		// Keyboard and controller label pairs for the cycling colour-key prompt.
		ui.keyboardTypes = new[] { new InputUITypes { UIText = "Z" }, new InputUITypes { UIText = "V" } };
		ui.controllerTypes = new[] { new InputUITypes { UIText = "X" }, new InputUITypes { UIText = "RB" } };
		ui.middleSprite = ctm.middleSprite;
		ui.bigSprite = ctm.bigSprite;

		GateTo(32, "Stage02");
	}

	static Transform Point(string name, float x, float y) { return Obj(name, x, y).transform; }

	static void Stage02()
	{
		Start(0, 1);
		// Ground from -4 to 60 holds the moving platform, monster, cannon, crumbling floor,
		// plants, grid, boss and crusher, with the gate at 56.
		Ground(-4, 60);
		TableHint(2);

		// A platform on a path that goes back and forth.
		CS2.Path path = Add<CS2.Path>(Obj("Path"));
		path.paths = new[] { Point("P0", 4, 1.5f), Point("P1", 8, 1.5f) };
		path.fullDuplexMode = true;
		// The platform is on the Dynamic layer and starts at P0; its Rigidbody is kinematic, so it
		// moves only as FollowPath places it.
		GameObject plat = Box("MovingPlatform", 4, 1.5f, 2, 0.4f, 4, null, "Dynamic");
		Rigidbody prb = Add<Rigidbody>(plat);
		prb.isKinematic = true;
		FollowPath fp = Add<FollowPath>(plat);
		fp.path = path;
		fp.speed = 2f;
		Add<ScrollingObject>(plat);

		// A monster walking a looping path.
		CS2.Path loop = Add<CS2.Path>(Obj("MonsterPath"));
		// Three points, the last above the second; fullDuplexMode is not set on this path.
		loop.paths = new[] { Point("M0", 12, 2), Point("M1", 15, 2), Point("M2", 15, 4) };
		GameObject monster = Obj("Monster", 12, 2);
		monster.layer = Layer("Enemy");
		Add<SpriteRenderer>(monster).sprite = Spr("Monster", 0.8f, 0.8f);
		Trigger(monster, 0.8f, 0.8f);
		FollowPath mfp = Add<FollowPath>(monster);
		mfp.path = loop;
		MonsterAI ai = Add<MonsterAI>(monster);
		ai.followPath = mfp;
		ai.whatIsPlayer = Mask("Player");
		Add<DieInOneHit>(monster).checkDashMode = true;
		Add<EnemyObj>(monster);

		GameObject cannon = Obj("Cannon", 20, 0.5f);
		Cannon can = Add<Cannon>(cannon);
		can.cannonBallPrefab = cannonBallPrefab;
		can.fireCycle = 2f;
		can.colorIndexOfCannonBall = 4;
		can.fireSfx = Clip("fire");
		can.minAngle = 0; can.maxAngle = 360;
		// A 90 degree turn about z points the cannon's up direction to the left; it fires every 2
		// across the full 0 to 360 range, with ball colour index 4.
		cannon.transform.rotation = Quaternion.Euler(0, 0, 90);

		GameObject falling = Box("CrumblingFloor", 24, 1.5f, 2, 0.4f, 4, null, "Dynamic");
		falling.tag = "CorrodedObj";
		FallingObject fo = Add<FallingObject>(falling);
		AnimatorState crumble = new AnimatorState("Crumble", false);
		crumble.events.Add(new KeyValuePair<float, string>(0.1f, "StartTheSlowMotion"));
		// The CorrodedObj-tagged floor starts in the looping Still state; the one-shot Crumble
		// state raises StartTheSlowMotion at 0.1, and Slower sits on the same object.
		fo.animator = Anim(falling, new AnimatorState("Still", true), crumble);
		Add<Slower>(falling);
		fo.whatIsPlayer = Mask("Player");
		fo.collapsibilitySfx = Clip("crumble");

		GameObject plants = Obj("Plants", 27, 0.5f);
		Add<SpriteRenderer>(plants).sprite = Spr("Plants");
		Trigger(plants, 1, 1);
		Add<InteractivePlants>(plants).animator = Anim(plants, new AnimatorState("Rest", false), new AnimatorState("SwayLeft", false), new AnimatorState("SwayRight", false));

		// A grid that breaks once its red separators are hidden, dropping its blocks.
		GameObject grid = Obj("Separator", 32, 5);
		Separator sep = Add<Separator>(grid);
		sep.boomSfx = Clip("boom");
		// One red separator (colour 0) at the grid's centre, and two debris blocks at world x 31.5
		// and 32.5, y 5.7.
		sep.separators = new[] { Box("RedSeparator", 0, 0, 2, 0.3f, 0, grid.transform).GetComponent<SpriteRenderer>() };
		List<SpriteRenderer> blocks = new List<SpriteRenderer>();
		for (int i = 0; i < 2; i++)
		{
			GameObject b = Box("Debris" + i, -0.5f + i, 0.7f, 0.8f, 0.8f, 4, grid.transform);
			// Debris colliders are triggers on kinematic bodies, with CrashObject off at the
			// start.
			b.GetComponent<BoxCollider>().isTrigger = true;
			Rigidbody rb = Add<Rigidbody>(b);
			rb.isKinematic = true;
			Add<AudioSource>(b);
			CrashObject co = Add<CrashObject>(b);
			co.On = false;
			co.expSfx = Clip("crash");
			co.whatIsIgnore = Mask("Dynamic");
			blocks.Add(b.GetComponent<SpriteRenderer>());
		}
		sep.childObjs = blocks.ToArray();
		Switch("RedSwitch", 30, 0.15f, 0, ColorSwitch.SwitchMode.NormalMode);

		// The boss's pivot is at its feet (Boss001AI puts it on the ground); its body is above.
		GameObject boss = Obj("Boss", 44, 1);
		boss.tag = "Boss";
		boss.layer = Layer("Enemy");
		Add<SpriteRenderer>(boss).sprite = Spr("Boss", 1.5f, 1.5f);
		// The trigger's centre is raised 0.75, so the 1.5-tall body spans 0 to 1.5 above the
		// pivot.
		Trigger(boss, 1.5f, 1.5f).center = new Vector3(0, 0.75f, 0);
		EnemyObj eo = Add<EnemyObj>(boss);
		eo.regenerationGauge = 60;
		Add<DieInOneHit>(boss).checkDashMode = true;
		BarrageShooter bs = Add<BarrageShooter>(boss);
		bs.autoShot = false;
		bs.type = BarrageShooter.BarrageType.Basic;
		bs.maximumCreateNum = 1;
		bs.fireSfx = Clip("barrage");
		bs.guidedObj = Obj("Gun", 0, 0.75f, boss.transform);
		Shooter sh = Add<Shooter>(boss);
		sh.barrShooter = bs;
		sh.positions = new GameObject[8];
		// Eight muzzles and eight flash objects, matched by index.
		sh.effects = new GameObject[8];
		// Muzzles on the body's rim, facing out in pairs: up, up-left/up-right, left/right (fire45),
		// down-left/down-right, down.
		float[] turns = { 0, 45, 315, 90, 270, 135, 225, 180 };
		for (int i = 0; i < 8; i++)
		{
			Quaternion turn = Quaternion.Euler(0, 0, turns[i]);
			// Each muzzle is 0.8 from the body centre (0.75 up) along its turned up direction: a
			// turn of 90 gives (-0.8, 0.75), the left muzzle.
			Vector3 rim = new Vector3(0, 0.75f, 0) + turn * Vector3.up * 0.8f;
			sh.positions[i] = Obj("Muzzle" + i, rim.x, rim.y, boss.transform);
			// Each muzzle's rotation matches its outward direction; flashes start hidden.
			sh.positions[i].transform.rotation = turn;
			sh.effects[i] = Obj("Flash" + i, rim.x, rim.y, boss.transform);
			sh.effects[i].SetActive(false);
		}
		AnimatorState attack = new AnimatorState("Attack", true);
		// The looping Attack state raises fire45 at 0.5 in each cycle.
		attack.events.Add(new KeyValuePair<float, string>(0.5f, "fire45"));
		Anim(boss, attack);
		Boss001AI bossAI = Add<Boss001AI>(boss);
		bossAI.whatIsGround = Mask("ColliderDefault");
		bossAI.checkDist = 6f;
		bossAI.moveSpeed = 2f;

		// A block on a path that crushes the player against a wall.
		CS2.Path crushPath = Add<CS2.Path>(Obj("CrusherPath"));
		crushPath.paths = new[] { Point("C0", 36, 0.5f), Point("C1", 39, 0.5f) };
		crushPath.fullDuplexMode = true;
		// The crusher, centred between 36 and 39, spans 38.5 to 39.5 at its far point. The wall
		// spans 40 to 41, leaving a 0.5 gap, narrower than the player's 0.6 width.
		FollowPath cfp = Add<FollowPath>(Box("Crusher", 36, 0.5f, 1, 1, 4, null, "Dynamic"));
		cfp.path = crushPath;
		cfp.speed = 1.5f;
		Box("CrushWall", 40.5f, 0.6f, 1, 1.2f, 4);

		// An empty next level name, with the boss as the gate's checked enemy.
		GateTo(56, string.Empty, boss);
	}

	static void Stage03()
	{
		Start(0, 1);
		Ground(-4, 14);
		// The final switch at x 10 saves, names Ch02 as the next level and selects Track03; one
		// confetti system sits above it.
		GameObject fs = Obj("FinalSwitch", 10, 0.25f);
		Add<SpriteRenderer>(fs).sprite = Spr("FinalSwitch", 1, 0.5f);
		Trigger(fs, 1, 0.5f);
		FinalSwitch f = Add<FinalSwitch>(fs);
		f.saveMode = true;
		f.nextLevelName = "Ch02";
		f.track = BGMSelector.BGMTrack.Track03;
		f.particleSystems = new[] { Add<ParticleSystem>(Obj("Confetti", 10, 2)) };
	}
}
