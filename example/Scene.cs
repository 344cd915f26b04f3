/*
 * The host's part of the game: builds in code what the main scene and its prefabs hold, with the
 * children and components that the scripts look up by index or by field, and the inspector's
 * button wiring. The art is blank placeholder sprites.
 */
using System;
using System.Linq;
using Solleren;
using UnityEngine;
using UnityEngine.UI;
using NendUnityPlugin.AD;

/// <summary>
/// Build stands in for the scene file. It creates each manager as a plain root GameObject, fills
/// the serialized fields the inspector would hold, and builds every canvas or object that a script
/// instantiates. Each of those is handed to Host.MakePrefab once its whole hierarchy is in place.
/// </summary>
public static class Scene
{
	/// <summary>
	/// The sprite covers the whole blank texture and its pivot is the centre. For example,
	/// Blank("share", 600, 600) gives a 600 by 600 sprite pivoted at pixel (300, 300).
	/// </summary>
	static Sprite Blank(string name, int width, int height)
	{
		return Sprite.Create(new Texture2D(width, height) { name = name }, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
	}

	/// <summary>A UI node (with a RectTransform) under a parent, with the given components.</summary>
	static GameObject Ui(string name, Transform parent, params Type[] types)
	{
		// The RectTransform is passed to the constructor, so the node is a UI node from the start.
		// The extra components come after it.
		var go = new GameObject(name, typeof(RectTransform));
		// Passing false keeps the node's local layout values rather than its world position. A
		// null parent leaves the node at the root, which is how the prefab roots below are made.
		if (parent != null) go.transform.SetParent(parent, false);
		// Components are added in the order given, so a caller that lists a controller type gets
		// it on the same object as the RectTransform.
		foreach (Type t in types) go.AddComponent(t);
		return go;
	}

	static Transform Empty(Transform parent, string name = "Node") { return Ui(name, parent).transform; }

	static Text Label(Transform parent, string name = "Text", string text = "") { var t = Ui(name, parent).AddComponent<Text>(); t.text = text; return t; }

	/// <summary>
	/// Passing enabled false turns off only the Image component; the object stays active. The
	/// hidden badges and filters below are built this way.
	/// </summary>
	static Image Picture(Transform parent, string name = "Image", bool enabled = true) { var i = Ui(name, parent).AddComponent<Image>(); i.enabled = enabled; return i; }

	/// <summary>A button wired as in the inspector (target may be null when the script adds listeners).</summary>
	static Button Btn(Transform parent, string name, Component target = null, string method = null, object arg = null)
	{
		// The button's object also carries an Image, like a button made in the editor.
		GameObject go = Ui(name, parent, typeof(Image));
		var b = go.AddComponent<Button>();
		// The persistent listener plays the part of the inspector's OnClick entry: the method
		// named on target, with the optional argument. With no target, no listener is added, and
		// the owning script must add its own.
		if (target != null) b.onClick.AddPersistentListener(target, method, arg);
		return b;
	}

	/// <summary>The Facebook and Twitter buttons of a result screen, wired to its share handlers.</summary>
	static void ShareButtons(Transform parent, string prefix, Component controller)
	{
		// The prefix keeps the names apart across screens, for example SetbackFacebookButton and
		// SuccessTwitterButton.
		Btn(parent, prefix + "FacebookButton", controller, "ClickEventFaceBookShare");
		Btn(parent, prefix + "TwitterButton", controller, "ClickEventTwitterShare");
	}

	/// <summary>
	/// The canvas node is made at the root, and root returns its transform so the caller can hang
	/// children on it. The caller passes the canvas to Prefab only after those children exist.
	/// </summary>
	static Canvas CanvasPrefab(string name, out Transform root) { GameObject go = Ui(name, null, typeof(Canvas)); root = go.transform; return go.GetComponent<Canvas>(); }

	/// <summary>
	/// The GameObject that Host.MakePrefab returns is not used here. The component passed in comes
	/// back, so a field can be assigned and registered in one expression, as at the interstitial
	/// and the thumbnails.
	/// </summary>
	static T Prefab<T>(T c) where T : Component { Host.MakePrefab(c.gameObject); return c; }

	/// <summary>
	/// An existing Animation is reused, so a second call on the same object adds clips to it. Each
	/// tuple becomes an empty clip of that length, stored under its name. A non-null evt adds an
	/// event at the clip's end. For example, ("Inspiration", 1.5f, "DestroyGameObject") calls
	/// DestroyGameObject at 1.5 s.
	/// </summary>
	static Animation Clips(GameObject go, params (string name, float length, string evt)[] clips)
	{
		var anim = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
		foreach (var (name, length, evt) in clips)
		{
			var clip = new AnimationClip { name = name, length = length };
			if (evt != null) clip.AddEvent(new AnimationEvent { time = length, functionName = evt });
			anim.AddClip(clip, name);
		}
		return anim;
	}

	/// <summary>
	/// Managers get a plain Transform, not a RectTransform, and exactly one component of type T.
	/// </summary>
	static T Manager<T>(string name) where T : Component { return new GameObject(name).AddComponent<T>(); }

	public static void Build()
	{
		// The camera sits at z = -10 and faces +z, so sprites left at z = 0 are in front of it.
		new GameObject("Main Camera").AddComponent<Camera>().transform.position = new Vector3(0f, 0f, -10f);

		// ThirdPartyManager: four banners, two icon objects, the interstitial prefab
		var third = Manager<ThirdPartyManager>("ThirdPartyManager");
		// Each banner is a plain child object of ThirdPartyManager, with no RectTransform.
		NendAdBanner Banner(string n) { var b = new GameObject(n).AddComponent<NendAdBanner>(); b.transform.SetParent(third.transform); return b; }
		third.TopNendAdBanner = Banner("TopBanner");
		third.MiniGameNendAdBanner = Banner("MiniGameBanner");
		third.DiaryNendAdBanner = Banner("DiaryBanner");
		third.StoreNendAdBanner = Banner("StoreBanner");
		// The anchors give both icons the right 15% of the width (x 0.85 to 1). The top icon spans
		// 0.8 to 0.88 of the height; the bottom one spans 0.15 to 0.23.
		third.IconTopGameObject = Ui("IconTop", third.transform);
		((RectTransform)third.IconTopGameObject.transform).anchorMin = new Vector2(0.85f, 0.8f);
		((RectTransform)third.IconTopGameObject.transform).anchorMax = new Vector2(1f, 0.88f);
		third.IconBottomGameObject = Ui("IconBottom", third.transform);
		((RectTransform)third.IconBottomGameObject.transform).anchorMin = new Vector2(0.85f, 0.15f);
		((RectTransform)third.IconBottomGameObject.transform).anchorMax = new Vector2(1f, 0.23f);
		// The interstitial is its own root object, not a child of ThirdPartyManager. The field
		// keeps its GameObject.
		third.NendAdInterstitialGameObject = Prefab(new GameObject("NendAdInterstitial").AddComponent<NendAdInterstitial>()).gameObject;

		// GameManager gets no fields here.
		Manager<GameManager>("GameManager");

		// UtilityManager: the dialog canvas, the fade-switch canvas, the share sprite
		var utility = Manager<UtilityManager>("UtilityManager");
		utility.DialogCanvas = CanvasPrefab("DialogCanvas", out Transform dialog);
		dialog.gameObject.AddComponent<DialogController>();
		Picture(dialog, "Background");
		// Content is the canvas's second child, after Background. Body holds the screenshot and
		// character panels.
		Transform body = Empty(Empty(dialog, "Content"), "Body");
		Transform shot = Picture(body, "ScreenShot").transform;
		Picture(shot, "ScreenShotImage");
		Label(Empty(shot, "Incentive"), "IncentiveText");
		Transform chara = Empty(Empty(body, "Character"), "Panel");
		Label(Empty(chara, "NameBox"), "NameText");
		Picture(chara, "Thumbnail");
		Transform info = Empty(chara, "Info");
		Label(Empty(info, "DeviationBox"), "DeviationText");
		Label(info, "DescriptionText");
		Label(Empty(chara, "MessageBox"), "MessageText");
		// GetChild(1) is Content, because Background was added first at index 0. The footer
		// therefore sits in Content beside Body. Adding a child before Content would move the
		// footer.
		Transform footer = Empty(dialog.GetChild(1), "Footer");
		// Each footer button sits in its own Node wrapper and has no listener, so the dialog's
		// script must wire them.
		Btn(Empty(footer), "DialogFacebookButton");
		Btn(Empty(footer), "DialogTwitterButton");
		Btn(Empty(footer), "DialogCloseButton");
		Prefab(utility.DialogCanvas);
		utility.UtilityFadeSwitchScreenCanvas = CanvasPrefab("FadeSwitchCanvas", out Transform fade);
		// The controller and its ColorPanel image live on the same canvas. The image's field is
		// filled before the canvas is registered.
		fade.gameObject.AddComponent<UtilityFadeSwitchScreenController>().ColorPanelImage = Picture(fade, "ColorPanel");
		Prefab(utility.UtilityFadeSwitchScreenCanvas);
		utility.ShareSprite = Blank("share", 600, 600);

		// SoundManager: two sources, 3 music and 13 effect clips
		var sound = Manager<SoundManager>("SoundManager");
		// Both sources sit on the manager's own object. The first added is the music source, the
		// second the effect source.
		sound.musicSource = sound.gameObject.AddComponent<AudioSource>();
		sound.efecteSource = sound.gameObject.AddComponent<AudioSource>();
		// Each clip is named after the enum member with its index, so musics[i] is named after
		// MusicTypeEnum i. An index with no member would give a name that is just the number.
		sound.musics = Enumerable.Range(0, 3).Select(i => new AudioClip { name = ((SoundManager.MusicTypeEnum)i).ToString() }).ToArray();
		// The same naming holds for the 13 effect clips and EfectTypeEnum.
		sound.efectes = Enumerable.Range(0, 13).Select(i => new AudioClip { name = ((SoundManager.EfectTypeEnum)i).ToString() }).ToArray();

		// PlayerManager: one player prefab per level
		var player = Manager<PlayerManager>("PlayerManager");
		// The four prefabs are named Player0 to Player3, and the array index is the level. Each
		// has a 100 by 150 sprite, a collider, the controller and its animator on the root. Eyes
		// and Star are child objects.
		player.Player = Enumerable.Range(0, 4).Select(level =>
		{
			var go = new GameObject("Player" + level);
			go.AddComponent<SpriteRenderer>().sprite = Blank("player" + level, 100, 150);
			go.AddComponent<BoxCollider2D>();
			var pc = go.AddComponent<PlayerController>();
			pc.CharacterAnimator = go.AddComponent<Animator>();
			var eyes = new GameObject("Eyes");
			eyes.transform.SetParent(go.transform);
			pc.EyeParentTransform = eyes.transform;
			// Both the animator and the renderer of an eye start disabled, so the eyes stay hidden
			// until the controller turns them on.
			SpriteRenderer Eye(string n, out Animator animator)
			{
				var e = new GameObject(n);
				e.transform.SetParent(eyes.transform);
				animator = e.AddComponent<Animator>();
				animator.enabled = false;
				var r = e.AddComponent<SpriteRenderer>();
				r.sprite = Blank("eye", 20, 20);
				r.enabled = false;
				return r;
			}
			// The out argument writes the eye's animator straight into the controller's field.
			pc.EyeRightSprite = Eye("EyeRight", out pc.EyeRightAnimator);
			pc.EyeLeftSprite = Eye("EyeLeft", out pc.EyeLeftAnimator);
			var star = new GameObject("Star");
			star.transform.SetParent(go.transform);
			pc.StarAnimator = star.AddComponent<Animator>();
			// The array holds what Host.MakePrefab returns for each player object.
			return Host.MakePrefab(go);
		}).ToArray();

		// ItemManager: item prefabs, the balloon and the count number
		var items = Manager<ItemManager>("ItemManager");
		// Range(1, 3) yields item1 to item3, so ItemObjs[0] is item1. Each item has a 0.5 s
		// Tremble clip with no event.
		items.ItemObjs = Enumerable.Range(1, 3).Select(i =>
		{
			var go = new GameObject("item" + i);
			go.AddComponent<SpriteRenderer>().sprite = Blank("item" + i, 60, 60);
			go.AddComponent<BoxCollider2D>();
			go.AddComponent<ItemController>().ItemTrembleAnimation = Clips(go, ("Tremble", 0.5f, null));
			return Host.MakePrefab(go);
		}).ToArray();
		// Balloon and CountNumber both carry a BalloonController on their root. CountNumber also
		// has a hidden ItemMark image with a 40 by 40 sprite.
		GameObject balloon = Ui("Balloon", null, typeof(BalloonController));
		Label(balloon.transform, "BalloonText");
		items.BalloonTransform = Host.MakePrefab(balloon).transform;
		GameObject count = Ui("CountNumber", null, typeof(BalloonController));
		Label(count.transform, "CountText");
		Picture(count.transform, "ItemMark", false).sprite = Blank("itemmark", 40, 40);
		items.CountNumberTransform = Host.MakePrefab(count).transform;

		// FloorManager: the floor canvas, the floor sprite, home sprites per level, the store sprite
		var floor = Manager<FloorManager>("FloorManager");
		floor.FloorCanvas = CanvasPrefab("FloorCanvas", out Transform fc);
		Transform contents = Empty(fc, "Contents");
		Transform header = Empty(contents, "Header");
		Transform status = Empty(header, "Status");
		Transform devBox = Empty(status, "DeviationBox");
		Transform devTexts = Empty(devBox, "DeviationTexts");
		Label(devTexts, "DeviationInteger");
		Label(devTexts, "DeviationDecimal");
		// BarController sits on Bar inside BarFrame, next to the two deviation labels.
		Ui("Bar", Empty(devBox, "BarFrame"), typeof(BarController));
		Label(status, "RetakeCount");
		Label(status, "Coin");
		// No target is given here. A FeverFloorButtonController is added to the button's own
		// object, and the button is then wired to it.
		Button fever = Btn(Empty(header, "FeverArea"), "FeverButton");
		fever.onClick.AddPersistentListener(fever.gameObject.AddComponent<FeverFloorButtonController>(), "ClickEventFeverButton");
		// Read from the inside out: FeverIcon under the button holds a hidden FeverBadge image,
		// which holds the FeverCount label.
		Label(Picture(Empty(fever.transform, "FeverIcon"), "FeverBadge", false).transform, "FeverCount");
		Transform buttons = Empty(contents, "Footer");
		Button camera = Btn(buttons, "CameraButton");
		// The camera button passes itself as the argument to ClickEventScreenShot.
		camera.onClick.AddPersistentListener(floor, "ClickEventScreenShot", camera);
		// ExamButton sits in ExamArea and calls ClickEventMiniGame. Its hidden ExamBadge image
		// carries the ExamCount label.
		Label(Picture(Btn(Empty(buttons, "ExamArea"), "ExamButton", floor, "ClickEventMiniGame").transform, "ExamBadge", false).transform, "ExamCount");
		Btn(buttons, "StoreButton", floor, "ClickEventPrepareStore");
		Btn(buttons, "DiaryButton", floor, "ClickEventDiary");
		Btn(buttons, "RankingButton", floor, "ClickEventRanking");
		Btn(buttons, "SettingButton", floor, "ClickEventSetting");
		Prefab(floor.FloorCanvas);
		var floorSprite = new GameObject("FloorSprite");
		floorSprite.AddComponent<SpriteRenderer>();
		// The FloorSprite prefab has a SpriteRenderer with no sprite set.
		floor.FloorSpriteGameObject = Host.MakePrefab(floorSprite);
		// There are four home sprites, indexed 0 to 3 like the player prefabs.
		floor.HomeFloorSprites = Enumerable.Range(0, 4).Select(i => Blank("home" + i, 640, 1136)).ToArray();
		floor.PrepareStoreFloorSprite = Blank("store", 640, 1136);

		// EventManager: the talk canvas and its nodes, the thumbnails, the setback canvases
		var events = Manager<EventManager>("EventManager");
		events.TalkEventCanvas = CanvasPrefab("TalkEventCanvas", out Transform talk);
		var talkController = talk.gameObject.AddComponent<TalkEventController>();
		talkController.BackgroundImage = Picture(talk, "TalkBackground");
		// The Thumbnail node is left empty and assigned to no field. Its place as the second
		// child, after TalkBackground, comes from this order of creation.
		Empty(talk, "Thumbnail");
		talkController.WhiteShadowImage = Picture(talk, "WhiteShadow");
		talkController.TargetGameObject = Ui("TalkTarget", Empty(talk, "TalkArea"));
		Btn(talk, "TalkButton", talkController, "NextTalk");
		// Each talk node is a root-level LayoutElement with Bubble/TalkText, registered as its own
		// prefab.
		GameObject TalkNode(string name)
		{
			GameObject node = Ui(name, null, typeof(LayoutElement));
			Label(Empty(node.transform, "Bubble"), "TalkText");
			return Host.MakePrefab(node);
		}
		talkController.TalkLeftNode = TalkNode("TalkLeftNode");
		talkController.TalkRightNode = TalkNode("TalkRightNode");
		// FadeScreenCanvas is a separate root canvas. The talk controller holds it, not
		// EventManager. Its five frame images fill the controller's fields.
		talkController.FadeScreenCanvas = CanvasPrefab("FadeScreenCanvas", out Transform fs);
		var fsc = fs.gameObject.AddComponent<FadeScreenController>();
		fsc.TopFrameGameObject = Picture(fs, "TopFrame").gameObject;
		fsc.RightFrameGameObject = Picture(fs, "RightFrame").gameObject;
		fsc.BottomFrameGameObject = Picture(fs, "BottomFrame").gameObject;
		fsc.LeftFrameGameObject = Picture(fs, "LeftFrame").gameObject;
		fsc.ThumbanilFrameGameObject = Picture(fs, "ThumbnailFrame").gameObject;
		Prefab(talkController.FadeScreenCanvas);
		Prefab(events.TalkEventCanvas);
		// The four thumbnails are root-level Images that start disabled. Each field keeps the
		// registered object.
		events.TalkThumbnailBigCharacterObject = Prefab(Picture(null, "BigCharacterThumbnail", false)).gameObject;
		events.TalkThumbnailMiniCharacterObject = Prefab(Picture(null, "MiniCharacterThumbnail", false)).gameObject;
		events.TalkThumbnailItemObject = Prefab(Picture(null, "ItemThumbnail", false)).gameObject;
		events.TalkThumbnailScreenObject = Prefab(Picture(null, "ScreenThumbnail", false)).gameObject;

		events.SetbackItemResultCanvas = CanvasPrefab("SetbackItemResultCanvas", out Transform sr);
		var src = sr.gameObject.AddComponent<SetbackItemResultController>();
		Picture(sr, "Background");
		Picture(sr, "ItemImage");
		src.ReasonTitleText = Label(sr, "ReasonText");
		src.MessageTitleText = Label(sr, "MessageText");
		Transform hidden = Empty(sr, "HideContent");
		Picture(hidden, "HideImage");
		// The trailing .parent returns HideFooterBox, not the new frame. HideFooter is therefore
		// created beside HideFooterFrame, inside the box.
		Transform hideFooter = Empty(Empty(hidden, "HideFooterBox"), "HideFooterFrame").parent;
		Transform shares = Empty(hideFooter, "HideFooter");
		ShareButtons(shares, "Setback", src);
		Btn(sr, "SetbackShowHideButton", src, "ClickEventShowHideContent");
		Btn(sr, "SetbackCloseButton", src, "ClickEventClose");
		// Impact is a child node of the canvas carrying a 0.5 s shake clip with no event.
		src.FailureZasetsuAnimation = Clips(Ui("Impact", sr), ("FailureZasetsuShake", 0.5f, null));
		Prefab(events.SetbackItemResultCanvas);

		events.SetbackStatusCanvas = CanvasPrefab("SetbackStatusCanvas", out Transform ss);
		var ssc = ss.gameObject.AddComponent<SetbackStatusController>();
		ssc.CoinTitleText = Label(ss, "CoinTitle");
		ssc.UniversityTitleName = Label(ss, "UniversityTitle");
		ssc.RatioLabelText = Label(ss, "RatioLabel");
		// Discovery is a plain node holding DiscoveryTitle and BonusLabel, so turning it off hides
		// both.
		ssc.DiscoveryGameObject = Empty(ss, "Discovery").gameObject;
		ssc.DiscoveryTitleText = Label(ssc.DiscoveryGameObject.transform, "DiscoveryTitle");
		ssc.BonusLabelText = Label(ssc.DiscoveryGameObject.transform, "BonusLabel");
		Btn(ss, "RoninButton", ssc, "ClickEventRoninStart");
		Prefab(events.SetbackStatusCanvas);

		// Each of these builders gets a freshly made manager at the root.
		BuildMiniGame(Manager<MiniGameManager>("MiniGameManager"));
		BuildStore(Manager<StoreManager>("StoreManager"));
		BuildDiary(Manager<DiaryManager>("DiaryManager"));

		// FeverManager: the tap canvas, the thumbnails
		var feverManager = Manager<FeverManager>("FeverManager");
		feverManager.FeverTapEventCanvas = CanvasPrefab("FeverTapCanvas", out Transform ft);
		var ftc = ft.gameObject.AddComponent<FeverTapButtonController>();
		Picture(ft, "Background");
		// FeverTapButton gets no listener here.
		Btn(ft, "FeverTapButton");
		// The Inspiration clip ends with a DestroyGameObject event. The AnimationController on
		// that same object is given the canvas root as DestroyObject.
		GameObject inspiration = Ui("Inspiration", ft);
		ftc.FeverAnimation = Clips(inspiration, ("Inspiration", 1.5f, "DestroyGameObject"));
		inspiration.AddComponent<AnimationController>().DestroyObject = ft.gameObject;
		ftc.PressedButtonSprite = Blank("pressed", 200, 200);
		Prefab(feverManager.FeverTapEventCanvas);
		// The two fever thumbnails are used by index 0 and 1.
		feverManager.FeverThumbnailSprites = new[] { Blank("fever0", 300, 300), Blank("fever1", 300, 300) };

		// SettingManager: the setting canvas and two sound sprites
		var setting = Manager<SettingManager>("SettingManager");
		setting.SettingEventCanvas = CanvasPrefab("SettingCanvas", out Transform st);
		Picture(st, "Background");
		Btn(Empty(st, "Sound"), "SoundButton", setting, "ClickEventSound");
		Transform menu = Empty(st, "Menu");
		Btn(menu, "ReviewButton", setting, "ClickEventReview");
		Btn(menu, "ContactButton", setting, "ClickEventContact");
		Btn(menu, "DeleteDataButton", setting, "ClickEventDeleteData");
		Btn(menu, "SettingCloseButton", setting, "ClickEventClose");
		Button secret = Btn(st, "SecretBanner");
		// The secret banner passes its own transform as the argument to ClickEventSecretBanner.
		secret.onClick.AddPersistentListener(setting, "ClickEventSecretBanner", secret.transform);
		Prefab(setting.SettingEventCanvas);
		// The names give index 0 as the sound-on sprite and index 1 as sound-off.
		setting.SoundBottonSprites = new[] { Blank("sound_on", 100, 100), Blank("sound_off", 100, 100) };

		// TutorialManager: the tutorial canvas
		var tutorial = Manager<TutorialManager>("TutorialManager");
		tutorial.TutorialCanvas = CanvasPrefab("TutorialCanvas", out Transform tc);
		// Background and the header and footer filters start disabled; the mini-game and store
		// filters start enabled.
		Picture(tc, "Background", false);
		Transform filters = Empty(tc, "Filters");
		Picture(filters, "HeaderFilter", false);
		Picture(filters, "FooterFilter", false);
		Picture(filters, "MiniGameFilter");
		Picture(filters, "StoreFilter");
		Transform touch = Empty(tc, "TouchContent");
		// The balloon button calls ClickEventTap with true. Its label is a child of the button.
		Label(Btn(touch, "TutorialBalloon", tutorial, "ClickEventTap", true).transform, "BalloonText");
		Picture(touch, "Triangle");
		Prefab(tutorial.TutorialCanvas);
	}

	/// <summary>
	/// The six canvases go into fixed slots: 0 top, 1 select, 2 start, 3 result, 4 success, 5
	/// failure.
	/// </summary>
	static void BuildMiniGame(MiniGameManager mini)
	{
		mini.MiniGameCanvases = new Canvas[6];

		Canvas top = CanvasPrefab("MiniGameTopCanvas", out Transform t);
		var topc = t.gameObject.AddComponent<MiniGameTopController>();
		Picture(t, "Background");
		Label(t, "Title", "受験");
		topc.CureTimeText = Label(t, "CureTime");
		topc.CureCountText = Label(t, "CureCount");
		Btn(Empty(t, "Cancel"), "ExamCancelButton", topc, "ClickEventCancel");
		// The start button gets no listener. Its transform is stored with the three sprites for
		// its active, cure and inactive states.
		topc.ExamStartButtonTrans = Btn(t, "ExamStartButton").transform;
		topc.ActiveButtonSprite = Blank("start", 200, 80);
		topc.CureButtonSprite = Blank("cure", 200, 80);
		topc.UnActiveButtonSprite = Blank("inactive", 200, 80);
		mini.MiniGameCanvases[0] = Prefab(top);

		Canvas select = CanvasPrefab("MiniGameSelectCanvas", out Transform s);
		var sel = s.gameObject.AddComponent<MiniGameGameSelectController>();
		Picture(s, "Background");
		Picture(s, "University");
		Transform names = Empty(s, "Names");
		sel.UniversityNameText = Label(names, "UniversityName");
		sel.StageText = Label(names, "Stage");
		Transform ratio = Empty(s, "Ratio");
		Label(ratio, "RatioText");
		// Bar under BarFrame is a bare node that no field points to.
		Empty(Empty(ratio, "BarFrame"), "Bar");
		Btn(s, "SelectStartButton", sel, "ClickEventMiniGameStart");
		mini.MiniGameCanvases[1] = Prefab(select);

		Canvas start = CanvasPrefab("MiniGameStartCanvas", out Transform g);
		var game = g.gameObject.AddComponent<MiniGameGameStartController>();
		Picture(g, "Background");
		Picture(g, "University");
		game.QuestionText = Label(g, "Question");
		Transform score = Empty(g, "Score");
		game.DeviationText = Label(score, "Deviation");
		game.RatioText = Label(score, "Ratio");
		game.BarGameObject = Ui("Bar", Empty(score, "BarFrame"));
		Transform answers = Empty(g, "Answers");
		// Both arrays have four slots. The loop puts Answer(i + 1) at index i, so Answer1 is at
		// index 0.
		game.AnsButtonTranses = new Transform[4];
		game.AnswerButtonAnimation = new Animation[4];
		for (int i = 0; i < 4; i++)
		{
			Button answer = Btn(answers, "Answer" + (i + 1));
			Label(answer.transform, "AnswerText");
			game.AnsButtonTranses[i] = answer.transform;
			// SlideIn lasts 0.2 s and ends with an event; FailureOut lasts 0.3 s with none. The
			// AnimationController on the same button is linked to the game controller.
			game.AnswerButtonAnimation[i] = Clips(answer.gameObject, ("SlideIn", 0.2f, "MiniGameNextButtonSlidInAnimation"), ("FailureOut", 0.3f, null));
			answer.gameObject.AddComponent<AnimationController>().MiniGameGameStartController = game;
		}
		// Each mark is an Image directly under the canvas. It has one 0.6 s clip named as given,
		// ending with MiniGameEndMarkAnimation, and an AnimationController linked to the game
		// controller.
		Animation Mark(string name, string clip)
		{
			Image mark = Picture(g, name);
			mark.gameObject.AddComponent<AnimationController>().MiniGameGameStartController = game;
			return Clips(mark.gameObject, (clip, 0.6f, "MiniGameEndMarkAnimation"));
		}
		game.ExactryAnimation = Mark("ExactryMark", "ExactryMark");
		game.FailureAnimation = Mark("FailureMark", "FailureMark");
		mini.MiniGameCanvases[2] = Prefab(start);

		Canvas result = CanvasPrefab("MiniGameResultCanvas", out Transform r);
		var res = r.gameObject.AddComponent<MiniGameExamResultController>();
		Picture(r, "Background");
		Picture(r, "Character");
		Transform texts = Empty(r, "Texts");
		Label(texts, "Deviation");
		Label(texts, "Ratio");
		// BarImageTrans is the Bar node inside BarFrame.
		res.BarImageTrans = Empty(Empty(texts, "BarFrame"), "Bar");
		Btn(r, "ShowResultButton", res, "ClickEventShowResultButton");
		Button judge = Btn(r, "JudgeButton", res, "ClickEventResultJudgment");
		// HideButtonAnimation is the judge button's 0.3 s ResultButton clip.
		res.HideButtonAnimation = Clips(judge.gameObject, ("ResultButton", 0.3f, null));
		mini.MiniGameCanvases[3] = Prefab(result);

		Canvas success = CanvasPrefab("MiniGameSuccessCanvas", out Transform ok);
		var suc = ok.gameObject.AddComponent<MiniGameGameSuccessController>();
		Picture(ok, "Background");
		Picture(ok, "Character");
		Transform okTexts = Empty(ok, "Texts");
		suc.UniversityNameText = Label(okTexts, "UniversityName");
		suc.StageText = Label(okTexts, "Stage");
		suc.MessageText = Label(okTexts, "Message");
		Btn(ok, "SuccessCloseButton", suc, "ClickEventClose");
		Btn(ok, "SuccessShowHideButton", suc, "ClickEventShowHideContent");
		Transform okHidden = Empty(ok, "HideContent");
		Picture(okHidden, "HideImage");
		ShareButtons(okHidden, "Success", suc);
		suc.ImpactGokakuAnimation = Clips(Ui("Impact", ok), ("SuccessGoKaku", 0.5f, null));
		mini.MiniGameCanvases[4] = Prefab(success);

		Canvas failure = CanvasPrefab("MiniGameFailureCanvas", out Transform ng);
		var fail = ng.gameObject.AddComponent<MiniGameGameFailureController>();
		Picture(ng, "Background");
		fail.CharacterObj = Picture(ng, "Character").gameObject;
		// Eye and Anger are children of Character, so moving Character moves them too.
		fail.CharacterEyeObj = Picture(fail.CharacterObj.transform, "Eye").gameObject;
		fail.CharacterAngerObj = Picture(fail.CharacterObj.transform, "Anger").gameObject;
		Transform ngTexts = Empty(ng, "Texts");
		fail.UniversityNameText = Label(ngTexts, "UniversityName");
		fail.StageText = Label(ngTexts, "Stage");
		fail.MessageText = Label(ngTexts, "Message");
		Btn(ng, "FailureCloseButton", fail, "ClickEventClose");
		fail.ImpactRoninAnimation = Clips(Ui("Impact", ng), ("FailureRoninShake", 0.5f, null));
		Picture(ng, "Ronin");
		Btn(ng, "FailureShowHideButton", fail, "ClickEventShowHideContent");
		// HideContent is the last child, so the UI draws it over the earlier siblings.
		Transform ngHidden = Empty(ng, "HideContent");
		Picture(ngHidden, "HideImage");
		ShareButtons(ngHidden, "Failure", fail);
		mini.MiniGameCanvases[5] = Prefab(failure);
	}

	static void BuildStore(StoreManager store)
	{
		store.StoreTopCanvas = CanvasPrefab("StoreTopCanvas", out Transform t);
		var top = t.gameObject.AddComponent<StoreTopController>();
		top.CoinText = Label(t, "Coin");
		Btn(t, "StoreUniversityButton", top, "ClickEventUniversity");
		Btn(t, "StoreItemButton", top, "ClickEventItem");
		Btn(t, "StoreItemCountButton", top, "ClickEventItemCount");
		Btn(t, "StoreBackButton", top, "ClickEventBack");
		Prefab(store.StoreTopCanvas);

		store.StoreContentsCanvas = CanvasPrefab("StoreContentsCanvas", out Transform c);
		var contents = c.gameObject.AddComponent<StoreContentsController>();
		// List sits inside Scroll; its only built child is the Header.
		Transform list = Empty(Empty(c, "Scroll"), "List");
		Transform header = Ui("Header", list, typeof(LayoutElement)).transform;
		Label(header, "Title");
		Label(Empty(header, "CoinBox"), "Coin");
		Label(Empty(header, "DescriptionBox"), "Description");
		Btn(c, "StoreListBackButton", contents, "ClickEventBack");
		// The three titles and descriptions are listed in the same order as the University, Item
		// and ItemCount buttons on the top canvas.
		contents.TitleTexts = new[] { "大学", "アイテム", "アイテムの数" };
		contents.DescriptionTexts = new[] { "大学を開放すると受験できるぞい", "アイテムを開放すると出てくるぞい", "アイテムがたくさん出るようになるぞい" };
		// Each row prefab has Name and Description in Info/Names, a Thumbnail with a Count label,
		// a BuyButton inside the BuyBox image (no listener) and a Price label.
		GameObject node = Ui("Node", null, typeof(LayoutElement));
		Transform info = Empty(node.transform, "Info");
		Transform names = Empty(info, "Names");
		Label(names, "Name");
		Label(names, "Description");
		Label(Picture(info, "Thumbnail").transform, "Count");
		Btn(Picture(node.transform, "BuyBox").transform, "BuyButton");
		Label(node.transform, "Price");
		contents.Node = Host.MakePrefab(node);
		// SpaceNode is only a LayoutElement.
		contents.SpaceNode = Host.MakePrefab(Ui("SpaceNode", null, typeof(LayoutElement)));
		contents.BoughtButtonSprite = Blank("bought", 120, 60);
		contents.ItemCountSprite = Blank("itemcount", 100, 100);
		Prefab(store.StoreContentsCanvas);
	}

	static void BuildDiary(DiaryManager diary)
	{
		diary.DiaryCanvas = CanvasPrefab("DiaryCanvas", out Transform d);
		Picture(d, "Background");
		Transform main = Empty(d, "Main");
		Transform tabs = Empty(main, "Tabs");
		Btn(tabs, "DiaryExamTab", diary, "ClickEventExamTab");
		Btn(tabs, "DiaryCharacterTab", diary, "ClickEventCharacter");
		Btn(tabs, "DiarySetbackTab", diary, "ClickEventSetback");
		Empty(Empty(main, "ThumbnailArea"), "Thumbnails");
		Transform share = Empty(main, "Share");
		Btn(share, "DiaryTwitterButton", diary, "ClickTwitterShareTag");
		Btn(share, "DiaryFacebookButton", diary, "ClickFacebookShareTag");
		Empty(d, "Footer");
		Btn(d, "DiaryCloseButton", diary, "ClickEventClose");
		Prefab(diary.DiaryCanvas);

		// NoData is built inactive with fixed text. Only the exam and setback thumbnails get one.
		GameObject NoData(Transform parent) { GameObject n = Ui("NoData", parent); Label(n.transform, "NoDataText", "データがないぞい"); n.SetActive(false); return n; }

		// The three thumbnail templates are built at the root. They are registered below in the
		// order exam, character, setback.
		Transform exam = Empty(null, "ExamThumbnail");
		Picture(exam, "Character");
		Picture(exam, "Frame");
		Label(Empty(exam, "NameBox"), "Name");
		NoData(exam);
		Transform chara = Empty(null, "CharacterThumbnail");
		Label(Empty(chara, "NameBox"), "Name");
		Picture(chara, "Character");
		Transform info = Empty(chara, "Info");
		Label(Empty(info, "DeviationBox"), "Deviation");
		Label(info, "Description");
		Label(Empty(chara, "MessageBox"), "Message");
		Transform setback = Empty(null, "SetbackThumbnail");
		Label(Empty(setback, "ReasonBox"), "Reason");
		Picture(setback, "Item");
		Picture(setback, "Frame");
		Label(Empty(setback, "MessageBox"), "Message");
		NoData(setback);
		diary.ThumbnailGameObjects = new[] { exam, chara, setback }.Select(x => Host.MakePrefab(x.gameObject)).ToArray();

		// The buttons are named button plus 1 to count; for example, DiaryItem1 to DiaryItem5 for
		// count 5. None is wired.
		GameObject Footer(string name, Type controller, string button, int count)
		{
			GameObject f = Ui(name, null, controller);
			Transform row = Empty(f.transform, "Buttons");
			for (int i = 1; i <= count; i++) Btn(row, button + i);
			return Host.MakePrefab(f);
		}
		// The footers follow the same exam, character, setback order as the thumbnails and the
		// tabs.
		diary.FooterGameObjects = new[] {
			Footer("ExamFooter", typeof(DiaryExamController), "DiaryUniversity", 3),
			Footer("CharacterFooter", typeof(DiaryCharacterController), "DiaryCharacter", 4),
			Footer("SetbackFooter", typeof(DiarySetbackController), "DiaryItem", 5) };
	}
}
