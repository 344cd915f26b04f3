/*
 * Plays the game through scripted commands and checks the printed screen, the run log and the
 * saved prefs around the fever button, the review and share rewards, screenshots and setbacks.
 * EventTests builds saved data with Game.Saved and drives a run with Do or Play: waits, clicks,
 * presses, taps, and seed commands that fix the random draws. In each case it reads the prefs with
 * Prefs only after Quit. EventRuleTests instead works on the live singletons after Live.Saved,
 * calling the managers, PlayerPrefs and Host directly. Several checks hang on a six-hour window
 * for share rewards and a twelve-second threshold for the review, both counted from DateTime.Now
 * ticks saved as strings.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Solleren;
using UnityEngine;
using Xunit;

/// <summary>The fever button, the review reward, screenshots and shares, setback events.</summary>
public class EventTests
{
	/// <summary>
	/// Ticks of one hour ago, in the form the share timestamps are stored. An hour is inside the
	/// six-hour window, so a share reward saved with this time still counts as taken.
	/// </summary>
	static string Recently { get { return DateTime.Now.AddHours(-1).Ticks.ToString(); } }

	[Fact]
	public void TheFeverCountFillsAfterFourToSixMinutesOfPlay()
	{
		using (var g = new Game(Game.Saved()))
		{
			// 239 s is just under four minutes, so no count shows yet. The next 122 s bring the
			// total to 361 s, just past six minutes, so the count must have filled at whatever
			// time in that window was drawn.
			g.Do("wait 239");
			Assert.Contains(" FeverButton CameraButton", g.Screen());
			g.Do("wait 122");
			Assert.Contains(" FeverButton=\"1\" CameraButton", g.Screen());
			g.Quit();
			Assert.Equal(1, g.Prefs().GetProperty("FeverCount").GetInt32());
		}
	}

	[Fact]
	public void BeforeAReviewTheFeverButtonOffersTheReview()
	{
		// With a count of one the dialog adds a use button next to the review offer; with no count
		// it offers only the review.
		Assert.Contains("dialog: \"やる気ボタン\" \"やる気ボタンを使うと、フィーバーが発生！\" [星5ﾚﾋﾞｭｰでｹﾞｯﾄ!] [使う] [やめとく]",
			Game.Play(Game.Saved(("FeverCount", 1)), "wait 4", "click FeverButton", "screen"));
		Assert.Contains("dialog: \"やる気ボタン\" \"やる気ボタンを使うと、フィーバーが発生！\" [星5でレビューをしてゲット！] [やめとく]",
			Game.Play(Game.Saved(), "wait 4", "click FeverButton", "screen"));
	}

	[Fact]
	public void AFeverTalksThenRainsItems()
	{
		using (var g = new Game(Game.Saved(("FeverCount", 1), ("IsReviewEnded", "True"))))
		{
			g.Do("seed 4", "wait 4", "click FeverButton", "wait 0.5");
			Assert.Contains("TalkEventCanvas(Clone): <fever0> \"やる気ボタンじゃ！フィーバーするぞい\"", g.Screen());
			for (int i = 0; i < 4; i++) g.Do("click TalkButton", "wait 0.5");
			Assert.Contains("FeverTapCanvas(Clone): \n    buttons: FeverTapButton\n", g.Screen());
			g.Do("click FeverTapButton");
			string s = g.Screen();
			Assert.Contains("FeverTapButton<pressed>", s);
			Assert.Contains("EyeRight<eye>", s);
			Assert.Contains(" FeverButton CameraButton", s);
			g.Do("wait 2");
			s = g.Screen();
			Assert.DoesNotContain("FeverTapCanvas", s);
			g.Do("wait 30");
			s = g.Screen();
			// The rain is checked as a range of items on screen, 24 to 33, not as an exact number.
			Assert.InRange(Screens.Items(s).Count, 24, 33);
			Assert.DoesNotContain("EyeRight", s);
			string log = g.Quit();
			// After the tap, the log must show the two webviews and then the top banner, in that
			// order, before the next screen command; (.*\n)* lets any lines sit between the tap
			// and them.
			Assert.Matches(@"> click FeverTapButton\n(.*\n)*\[webview\] IconTop shown\n\[webview\] IconBottom shown\n\[ad\] banner TopBanner shown\n> screen", log);
			Assert.Equal(0, g.Prefs().GetProperty("FeverCount").GetInt32());
		}
	}

	[Fact]
	public void WithoutACountTheFeverButtonOffersAShareOnceInSixHours()
	{
		using (var g = new Game(Game.Saved(("IsReviewEnded", "True"))))
		{
			g.Do("wait 4", "click FeverButton");
			Assert.Contains("dialog: \"やる気ボタン\" \"友達にシェアでやる気ボタン１回プレゼント\" [Twitter] [Facebook] [やめとく]", g.Screen());
			g.Do("press Facebook", "wait 1");
			Assert.Contains("dialog: \"シェアありがとうございます！\" \"やる気ボタンがプレゼントされました。\" [使う] [キャンセル]", g.Screen());
			g.Do("press 使う", "wait 0.5");
			Assert.Contains("TalkEventCanvas(Clone): <fever0>", g.Screen());
			string log = g.Quit();
			// The share goes out with the first screenshot and a callback, and
			// isIncFeverShareEnded is saved as True. The second run also dates incFeverSharedTime
			// an hour back, so it gets the wait-for-the-count dialog instead of the share offer.
			Assert.Matches(@"\[share\] Facebook ""http://studyapp.example/k/r"" image=.*/screenshot1.png \(callback\)", log);
			Assert.Equal("True", g.Prefs().GetProperty("isIncFeverShareEnded").GetString());
		}
		string data = Game.Saved(("IsReviewEnded", "True"), ("isIncFeverShareEnded", "True"), ("incFeverSharedTime", Recently));
		Assert.Contains("dialog: \"フィーバーモード\" \"10分ぐらいでたまるぞい！もう少し待つのじゃ！\" [OK]", Game.Play(data, "wait 4", "click FeverButton", "screen"));
	}

	[Fact]
	public void ComingBackFromTheReviewAfterTwelveSecondsGivesACount()
	{
		using (var g = new Game(Game.Saved()))
		{
			g.Do("wait 4", "click FeverButton", "press 星5でレビューをしてゲット！", "pause");
			g.Screen();
			// A real sleep rather than a wait command, because the time away is taken from
			// DateTime.Now ticks (see ComeBackAfter). 13.5 s is past the twelve-second mark, so
			// the resume grants the count.
			Thread.Sleep(13500);
			g.Do("resume", "wait 0.2");
			Assert.Contains("dialog: \"レビューありがとうございます！\" \"やる気ボタンがプレゼントされました。\" [使う] [キャンセル]", g.Screen());
			g.Do("press 使う", "wait 0.5");
			Assert.Contains("TalkEventCanvas(Clone): <fever0>", g.Screen());
			string log = g.Quit();
			Assert.Contains("[url] market://details?id=com.example.studyapp", log);
			Assert.Equal("True", g.Prefs().GetProperty("IsReviewEnded").GetString());
			Assert.Equal(1, g.Prefs().GetProperty("FeverCount").GetInt32());
		}
	}

	[Fact]
	public void TheCameraSharesTheScreenshotAndItsRewardOnceInSixHours()
	{
		using (var g = new Game(Game.Saved()))
		{
			// seed 1 makes the camera's draw the share dialog rather than a setback; compare seed
			// 35 in the last EventTests case.
			g.Do("wait 1", "click CameraButton", "wait 3", "seed 1", "click CameraButton", "wait 0.5");
			string s = g.Screen();
			Assert.Contains("DialogCanvas(Clone): \"シェアで『受験ポイント』 / 1回分回復だぞい！\"", s);
			Assert.True(File.Exists(Path.Combine(g.Data, "screenshot1.png")));
			g.Do("click DialogTwitterButton", "wait 0.5");
			s = g.Screen();
			Assert.DoesNotContain("DialogCanvas", s);
			Assert.Contains("dialog: \"受験ポイントUP\" \"受験ポイントが付与されたぞい！\" [OK]", s);
			// The Twitter share's reward raises the exam points shown on ExamButton to 4.
			Assert.Contains("ExamButton=\"4\"", s);
			// A second camera share inside six hours gets the dialog with no reward, and closing
			// it goes back to the floor.
			g.Do("press OK", "seed 1", "click CameraButton", "wait 0.5");
			Assert.Contains("DialogCanvas(Clone): \"明日のシェアでは / 『受験ポイント』出現するぞい\"", g.Screen());
			g.Do("click DialogFacebookButton", "click DialogCloseButton");
			Assert.Contains("FloorCanvas: \"40.\"", g.Screen());
			string log = g.Quit();
			Assert.Matches(@"\[share\] Twitter ""受験勉強中じゃ！ #受験生"" image=.*/screenshot1.png \(callback\)\n", log);
			Assert.Matches(@"\[share\] Facebook ""http://studyapp.example/k/r"" image=.*/screenshot2.png\n", log);
			// Making screenshot2 removed screenshot1, so only the latest capture stays on disk.
			Assert.False(File.Exists(Path.Combine(g.Data, "screenshot1.png")));
			Assert.Equal("True", g.Prefs().GetProperty("isIncJidoriShareEnded").GetString());
		}
	}

	[Fact]
	public void ScreenshotsGoOnNumberingAfterARestartAndReplaceTheLastFile()
	{
		// With ScreenShotCount 4 and a one-byte screenshot4.png on disk, the next capture is
		// numbered 5 and the old file is deleted.
		string data = Game.Saved(("ScreenShotCount", 4));
		File.WriteAllBytes(Path.Combine(data, "screenshot4.png"), new byte[] { 1 });
		Game.Play(data, "wait 4", "seed 1", "click CameraButton", "wait 0.5");
		Assert.False(File.Exists(Path.Combine(data, "screenshot4.png")));
		byte[] png = File.ReadAllBytes(Path.Combine(data, "screenshot5.png"));
		// Bytes 1 to 3 of a PNG are the ASCII letters after the leading 137 byte of the signature.
		Assert.Equal("PNG", System.Text.Encoding.ASCII.GetString(png, 1, 3));
		// Bytes 16 to 23 hold the IHDR width and height, big-endian: EncodeToPNG writes them after
		// the 8-byte signature, the 4-byte length and the 4-byte type. Only the low two bytes are
		// read; for example, 640 is 0x0280, so png[18] is 2 and png[19] is 128.
		Assert.Equal((640, 1136), (png[18] << 8 | png[19], png[22] << 8 | png[23]));
	}

	/// <summary>
	/// The shared tail of the real setback test. It steps through the talk, checks the result
	/// canvas and shares to Twitter. It checks the status canvas with its 80-coin gift and the
	/// ratio reset from 30% to 0%. It then restarts as a rōnin, checks the floor, the player and
	/// the diary, quits and returns the log.
	/// </summary>
	static string Setback(string data, Game g)
	{
		for (int i = 0; i < 4; i++) g.Do("click TalkButton", "wait 0.5");
		string s = g.Screen();
		Assert.Contains("SetbackItemResultCanvas(Clone): <items/0> \"理由 / 芯が折れてやる気がなくなった\" \"えんぴつはけずりすぎに注意じゃ\"\n    buttons: SetbackShowHideButton SetbackCloseButton", s);
		g.Do("click SetbackShowHideButton", "click SetbackTwitterButton", "wait 0.5", "click SetbackCloseButton");
		Assert.Contains("SetbackStatusCanvas(Clone): \"80コインプレゼント\" \"芯が折れてやる気がなくなった\" \"ざせつ率:30% → 0%\" \"新発見(ざせつ/不合格)\" \"偏差値ボーナス 0% → 15%\"", g.Screen());
		g.Do("click RoninButton", "wait 0.5");
		Assert.Contains("TalkEventCanvas(Clone): <apprentice/character> \"ざせつしても、また一からやり直せばよいのじゃ\"", g.Screen());
		for (int i = 0; i < 3; i++) g.Do("click TalkButton", "wait 0.5");
		g.Do("wait 5");
		s = g.Screen();
		// From the 10 saved coins the 80-coin gift gives 90; the floor is back at 40 with the
		// counter at 1回目.
		Assert.Contains("FloorCanvas: \"40.\" \"000\" \"1回目\" \"90コイン\"", s);
		Assert.Contains("Player<player0>", s);
		g.Do("click DiaryButton", "click DiarySetbackTab");
		Assert.Contains("DiaryItem1<items/0> DiaryItem2(off)", g.Screen());
		return g.Quit();
	}

	[Fact]
	public void ACollectedItemCanBringARealSetback()
	{
		string data = Game.Saved(("PlayerLevel", 1), ("PlayerDeviation", "44"), ("PlayerCoin", 10));
		using (var g = new Game(data))
		{
			g.Do("wait 10");
			var (x, y) = Screens.Items(g.Screen())[0];
			// Seed 62 makes the tap on the first item a real setback; seed 154 in the next test
			// makes it a fake one.
			g.Do("seed 62", $"tap {x} {y}", "wait 1");
			Assert.Contains("TalkEventCanvas(Clone): <items/0> \"えんぴつのせいで、ざせつしてしもうた…\"", g.Screen());
			string log = Setback(data, g);
			Assert.Contains("[share] Twitter \"芯が折れてやる気がなくなった…ざせつしたぞい #受験生\"", log);
			Assert.Equal(0, g.Prefs().GetProperty("item1Setback").GetInt32());
			Assert.Equal("True", g.Prefs().GetProperty("item1SetbackExperienced").GetString());
		}
	}

	[Fact]
	public void ACollectedItemCanBringAFakeSetback()
	{
		using (var g = new Game(Game.Saved(("PlayerLevel", 1), ("PlayerDeviation", "44"))))
		{
			g.Do("wait 10");
			var (x, y) = Screens.Items(g.Screen())[0];
			g.Do("seed 154", $"tap {x} {y}", "wait 1");
			Assert.Contains("TalkEventCanvas(Clone): <items/0> \"えんぴつでざせつ…と思ったら気のせいじゃった\"", g.Screen());
			for (int i = 0; i < 4; i++) g.Do("click TalkButton", "wait 0.5");
			// A fake setback leaves deviation 44 and PlayerLevel 1 as they were.
			Assert.Contains("FloorCanvas: \"44.\" \"000\" \"0回目\"", g.Screen());
			g.Quit();
			Assert.Equal(1, g.Prefs().GetProperty("PlayerLevel").GetInt32());
		}
	}

	[Fact]
	public void TheCharacterAndTheCameraCanBringARealSetback()
	{
		using (var g = new Game(Game.Saved()))
		{
			g.Do("wait 4");
			var (x, y) = Screens.Player(g.Screen());
			// Seed 580 on the player tap here, and seed 35 on the camera below, each draw a
			// setback, shown with items/3 and items/4.
			g.Do("seed 580", $"tap {x} {y}", "wait 0.5");
			Assert.Contains("TalkEventCanvas(Clone): <items/3> \"受験生のせいで、ざせつしてしもうた…\"", g.Screen());
		}
		string camera = Game.Play(Game.Saved(), "wait 4", "seed 35", "click CameraButton", "wait 0.5", "screen");
		Assert.Contains("TalkEventCanvas(Clone): <items/4> \"カメラのせいで、ざせつしてしもうた…\"", camera);
	}
}

/// <summary>
/// Works on the live static singletons and PlayerPrefs, so it sits in the live collection, whose
/// tests xUnit runs one at a time rather than in parallel.
/// </summary>
[Collection("live")]
public class EventRuleTests
{
	[Fact]
	public void AShareRewardClosesForSixHoursThenOpensAgain()
	{
		Live.Saved();
		UtilityManager u = UtilityManager.instance;
		Assert.False(u.IsIncentiveFeverShareEnded);
		u.IsIncentiveFeverShareEnded = true;
		Assert.True(u.IsIncentiveFeverShareEnded);
		// A time one minute inside the six hours: setting the flag false and then true again must
		// keep this stored time rather than restart the window.
		string inside = DateTime.Now.AddHours(-6).AddMinutes(1).Ticks.ToString();
		PlayerPrefs.SetString("incFeverSharedTime", inside);
		u.IsIncentiveFeverShareEnded = false;
		u.IsIncentiveFeverShareEnded = true;
		Assert.True(u.IsIncentiveFeverShareEnded);
		Assert.Equal(inside, PlayerPrefs.GetString("incFeverSharedTime"));
		// The exam share flag is kept apart from the fever one and stays false.
		Assert.False(u.IsIncentiveExamShareEnded);
		// Two seconds past six hours, the getter reports the reward open again and writes the flag
		// back as lowercase "false".
		PlayerPrefs.SetString("incFeverSharedTime", DateTime.Now.AddHours(-6).AddSeconds(-2).Ticks.ToString());
		Assert.False(u.IsIncentiveFeverShareEnded);
		Assert.Equal("false", PlayerPrefs.GetString("isIncFeverShareEnded"));
	}

	[Fact]
	public void ANewScreenshotReleasesThePreviousOne()
	{
		Live.Saved();
		// Each capture runs as a coroutine on GameManager, and Host.Run(0.5f) advances the frames
		// before the sprite is read.
		GameManager.instance.StartCoroutine(UtilityManager.instance.TakeScreenShot());
		Host.Run(0.5f);
		Sprite first = UtilityManager.instance.ScreenShotSprite;
		GameManager.instance.StartCoroutine(UtilityManager.instance.TakeScreenShot());
		Host.Run(0.5f);
		Assert.True(first.texture == null);
		Assert.False(UtilityManager.instance.ScreenShotSprite.texture == null);
	}

	[Fact]
	public void ThePictureDialogShowsItsCapture()
	{
		Live.Saved();
		UnityEngine.Random.InitState(1);
		Host.Click("CameraButton");
		Host.Run(0.5f);
		var shot = GameObject.Find("DialogCanvas(Clone)").transform.GetChild(1).GetChild(0).GetChild(0).GetComponent<UnityEngine.UI.Image>();
		// The capture is as wide as Screen.width, which is 640 here.
		Assert.Equal(Screen.width, shot.sprite.texture.width);
	}

	static void ComeBackAfter(double seconds)
	{
		// Starts the review event, then pauses and resumes with OnPauseTime set between the two,
		// the given seconds before now, so the resume sees that much time away.
		EventManager.instance.EventStart(EventManager.EventTypeEnum.FEVER_DIALOG_REVIEW);
		Host.Pause(true);
		PlayerPrefs.SetString("OnPauseTime", (DateTime.Now.Ticks - (long)(seconds * TimeSpan.TicksPerSecond)).ToString());
		Host.Pause(false);
	}

	[Fact]
	public void TheReviewCountsOnlyAfterMoreThanTwelveSecondsAway()
	{
		Live.Saved();
		// 12.9 s is not enough: the event ends with no reward and no dialog.
		ComeBackAfter(12.9);
		Assert.False(EventManager.instance.IsEvent);
		Assert.False(UtilityManager.instance.IsReviewEnded);
		Assert.False(DialogManager.Instance.IsOpen);
		// 13.1 s counts: it sets IsReviewEnded, gives FeverCount 1 and opens the thank-you dialog.
		ComeBackAfter(13.1);
		Assert.True(UtilityManager.instance.IsReviewEnded);
		Assert.Equal(1, FeverManager.instance.FeverCount);
		Assert.True(DialogManager.Instance.IsOpen);
	}
}
