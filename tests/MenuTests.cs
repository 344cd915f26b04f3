/*
 * Drives the store, diary, settings and ranking screens of the example process through Game. It
 * sends text commands, reads printed screens back, and checks the PlayerPrefs file written at
 * quit. Each test builds its own data folder with Game.Saved, so the tutorial counts as ended and
 * only the listed prefs differ. Screen() returns only what was printed since its previous call, so
 * asserts inside a using block see just the latest screen. Tests built on Game.Play search the
 * whole log instead.
 */
using System.Linq;
using Xunit;

/// <summary>The store, the diary, the settings, the ranking.</summary>
public class MenuTests
{
	[Fact]
	public void TheStoreSellsWhatItsPreconditionAndTheCoinsAllow()
	{
		// 500 coins is enough for the 300-coin university once, leaving 200, which then falls
		// short of the 600-coin one.
		using (var g = new Game(Game.Saved(("PlayerCoin", 500))))
		{
			g.Do("wait 4", "click StoreButton");
			string s = g.Screen();
			Assert.Contains("StoreTopCanvas(Clone): \"500コイン\"", s);
			Assert.Contains("FloorSpriteGameObject<store>", s);
			g.Do("click StoreUniversityButton");
			s = g.Screen();
			// Only the first university is marked bought, with no price, on a save with no
			// purchases; the other two carry prices and get the two buy buttons.
			Assert.Contains("StoreContentsCanvas(Clone): \"大学\" \"500コイン\" \"大学を開放すると受験できるぞい\" \"アジア大学\" \"偏差値+1.5up\" <universities/0> <bought> \"ヨーロッパ大学\" \"偏差値+3up\" <universities/1> \"300コイン\" \"アメリカ大学\" \"偏差値+6up\" <universities/2> \"600コイン\"\n", s);
			Assert.Contains("buttons: BuyButton BuyButton#2 StoreListBackButton", s);
			// BuyButton#2 is the second buy button, for the third university; it fails on its
			// precondition (owning the second) before coins are considered.
			g.Do("click BuyButton#2");
			Assert.Contains("dialog: \"条件不足\" \"条件：「ヨーロッパ大学」を開放する\" [OK]", g.Screen());
			g.Do("press OK", "click BuyButton");
			Assert.Contains("dialog: \"ヨーロッパ大学\" \"300コインで開放しますか？\" [はい] [キャンセル]", g.Screen());
			// Cancelling the confirm dialog must leave the coins untouched at 500.
			g.Do("press キャンセル");
			Assert.Contains("\"500コイン\"", g.Screen());
			// 500 - 300 = 200 coins; the bought entry loses its buy button, so only one BuyButton
			// remains.
			g.Do("click BuyButton", "press はい");
			s = g.Screen();
			Assert.Contains("dialog: \"開放\" \"「ヨーロッパ大学」が開放されました\" [OK]", s);
			Assert.Contains("\"200コイン\" \"大学を開放すると受験できるぞい\" \"アジア大学\" \"偏差値+1.5up\" <universities/0> <bought> \"ヨーロッパ大学\" \"偏差値+3up\" <universities/1> <bought> \"アメリカ大学\"", s);
			Assert.Contains("buttons: BuyButton StoreListBackButton", s);
			// The remaining university costs 600, more than the 200 held, so the coin-shortage
			// dialog shows.
			g.Do("press OK", "click BuyButton");
			Assert.Contains("dialog: \"コイン不足\"", g.Screen());
			g.Do("press OK", "click StoreListBackButton", "click StoreItemButton");
			s = g.Screen();
			// Buying the second item for 150 leaves 200 - 150 = 50 coins, which the item-count
			// list and the top canvas then show.
			Assert.Contains("\"アイテム\" \"200コイン\" \"アイテムを開放すると出てくるぞい\" \"えんぴつ\" \"偏差値+0.6up\" <items/0> <bought> \"参考書\" \"偏差値+1.2up\" <items/1> \"150コイン\" \"赤本\" \"偏差値+2.5up\" <items/2> \"400コイン\"\n", s);
			g.Do("click BuyButton", "press はい", "press OK", "click StoreListBackButton", "click StoreItemCountButton");
			s = g.Screen();
			Assert.Contains("\"アイテムの数\" \"50コイン\" \"アイテムがたくさん出るようになるぞい\" \"アイテムの数が\" \"8個になる\" <itemcount> \"8\" <bought> \"アイテムの数が\" \"9個になる\" <itemcount> \"9\" \"200コイン\"\n", s);
			g.Do("click StoreListBackButton");
			Assert.Contains("StoreTopCanvas(Clone): \"50コイン\"", g.Screen());
			// The long wait lets items fill the floor up to the limit, 8 because only the 8-count
			// entry is owned, and the newly bought item2 can now appear.
			g.Do("click StoreBackButton", "wait 200");
			s = g.Screen();
			Assert.Contains("FloorCanvas: \"40.\" \"000\" \"0回目\" \"50コイン\"", s);
			Assert.Contains("item2", s);
			Assert.Equal(8, Screens.Items(s).Count);
			// Quit saves, so the prefs read afterwards show both purchases stored as the string
			// "True".
			string log = g.Quit();
			Assert.DoesNotContain("Exception", log);
			Assert.Equal("True", g.Prefs().GetProperty("EuropeHave").GetString());
			Assert.Equal("True", g.Prefs().GetProperty("item2Have").GetString());
		}
	}

	[Fact]
	public void CoinsEqualToThePriceAreEnough()
	{
		// Coins exactly equal to the 300 price still buy, leaving 0; the final "screen" prints the
		// new coin text into the log before quitting.
		string log = Game.Play(Game.Saved(("PlayerCoin", 300)), "wait 4", "click StoreButton", "click StoreUniversityButton", "click BuyButton", "press はい", "screen");
		Assert.Contains("dialog: \"開放\"", log);
		Assert.Contains("\"0コイン\"", log);
	}

	[Fact]
	public void TheDiaryShowsWhatWasPassedOwnedAndExperienced()
	{
		// These prefs open the first two universities' success entries, the second character and
		// one item setback, so the third university and characters 3 and 4 show as (off).
		string data = Game.Saved(("AsiaSuccessExperienced", "True"), ("EuropeHave", "True"), ("EuropeSuccessExperienced", "True"),
			("2Number", "True"), ("item1SetbackExperienced", "True"));
		using (var g = new Game(data))
		{
			g.Do("wait 4", "click DiaryButton");
			string s = g.Screen();
			Assert.Contains("DiaryCanvas(Clone): <Asia/character> \"アジア大学\"", s);
			Assert.Contains("buttons: DiaryCharacterTab DiarySetbackTab DiaryTwitterButton DiaryFacebookButton DiaryUniversity1<universities/0> DiaryUniversity2<universities/1> DiaryUniversity3(off)<universities/2> DiaryCloseButton", s);
			// Each share prints a [share] line, checked after quit; its screenshot file is
			// numbered by the order of shares within the run, 1 to 3 here.
			g.Do("click DiaryUniversity2", "click DiaryTwitterButton", "wait 0.5");
			Assert.Contains("DiaryCanvas(Clone): <Europe/character> \"ヨーロッパ大学\"", g.Screen());
			g.Do("click DiaryCharacterTab");
			s = g.Screen();
			Assert.Contains("DiaryCanvas(Clone): \"ひよっこ受験生\" <characters/0> \"40くらい\" \"まだまだ勉強を始めたばかりじゃ\" \"がんばるぞい！\"", s);
			Assert.Contains("buttons: DiaryExamTab DiarySetbackTab DiaryTwitterButton DiaryFacebookButton DiaryCharacter1<characters/0> DiaryCharacter2<characters/1> DiaryCharacter3(off)<characters/2> DiaryCharacter4(off)<characters/3>", s);
			g.Do("click DiaryCharacter2", "click DiaryFacebookButton", "wait 0.5");
			Assert.Contains("\"見習い受験生\" <characters/1> \"43くらい\"", g.Screen());
			g.Do("click DiarySetbackTab", "click DiaryTwitterButton", "wait 0.5");
			s = g.Screen();
			Assert.Contains("DiaryCanvas(Clone): \"理由 / 芯が折れてやる気がなくなった\" <items/0> \"えんぴつはけずりすぎに注意じゃ\"", s);
			Assert.Contains("buttons: DiaryExamTab DiaryCharacterTab ", s);
			g.Do("click DiaryCloseButton");
			Assert.Contains("FloorCanvas: \"40.\"", g.Screen());
			string log = g.Quit();
			Assert.Matches(@"\[share\] Twitter ""ヨーロッパ大学に合格したぞい！ #受験生"" image=.*/screenshot1.png\n", log);
			Assert.Matches(@"\[share\] Facebook ""http://studyapp.example/k/r"" image=.*/screenshot2.png\n", log);
			Assert.Matches(@"\[share\] Twitter ""芯が折れてやる気がなくなった…ざせつしたぞい #受験生"" image=.*/screenshot3.png\n", log);
		}
	}

	[Fact]
	public void TheDiarySharesOnlyTheShownTabsEntry()
	{
		// A fresh save has no exam entries, so sharing from the exam tab shows the no-image dialog
		// instead of sharing.
		string log = Game.Play(Game.Saved(), "wait 4", "click DiaryButton", "screen", "click DiaryCharacterTab", "click DiaryTwitterButton", "wait 0.5",
			"click DiaryExamTab", "click DiaryTwitterButton", "wait 0.5", "screen");
		Assert.Contains("DiaryCanvas(Clone): \"データがないぞい\"", log);
		Assert.Contains("[share] Twitter \"ひよっこ受験生になったぞい！まだまだ勉強を始めたばかりじゃ #受験生\"", log);
		// Splitting on "[share]" and skipping the first piece leaves one piece per share, so
		// Single means exactly one share happened.
		Assert.Single(log.Split("[share]").Skip(1));
		Assert.Contains("dialog: \"ダイアリー\" \"シェア可能な画像がありません\" [OK]", log);
	}

	[Fact]
	public void SettingsMuteReviewContactSecretBannerAndDeleteData()
	{
		// 10 coins plus the secret banner's 220 gives the 230 checked after closing settings.
		string data = Game.Saved(("PlayerCoin", 10));
		using (var g = new Game(data))
		{
			g.Do("wait 4", "click SettingButton");
			Assert.Contains("buttons: SoundButton<sound_on> ReviewButton ContactButton DeleteDataButton SettingCloseButton SecretBanner\n", g.Screen());
			// After use, SecretBanner no longer appears in the button list, and the sound button
			// shows the off state.
			g.Do("click SoundButton", "click ReviewButton", "click ContactButton", "click SecretBanner");
			string s = g.Screen();
			Assert.Contains("buttons: SoundButton<sound_off> ReviewButton ContactButton DeleteDataButton SettingCloseButton\n", s);
			Assert.Contains("dialog: \"220コインプレゼント\"", s);
			g.Do("press OK", "click SettingCloseButton", "wait 1");
			Assert.Contains("\"230コイン\"", g.Screen());
			string log = g.Quit();
			Assert.Contains("[url] market://details?id=com.example.studyapp", log);
			Assert.Contains("[url] twitter://user?screen_name=studyapp_official", log);
			Assert.Equal("True", g.Prefs().GetProperty("IsMute").GetString());
		}
		// A second run on the same folder shows the mute setting kept; deleting data then removes
		// the coin and tutorial keys from the saved prefs.
		using (var g = new Game(data))
		{
			g.Do("wait 4", "click SettingButton");
			Assert.Contains("buttons: SoundButton<sound_off> ReviewButton ContactButton DeleteDataButton SettingCloseButton\n", g.Screen());
			g.Do("click DeleteDataButton");
			g.Quit();
			Assert.False(g.Prefs().TryGetProperty("PlayerCoin", out _));
			Assert.False(g.Prefs().TryGetProperty("IsTutorialEnded", out _));
		}
	}

	[Fact]
	public void TheRankingSignsInReportsAndShowsTheBoard()
	{
		// Two ranking clicks sign in once but report twice; a deviation of 44.5 is reported as 44.
		string log = Game.Play(Game.Saved(("PlayerLevel", 1), ("PlayerDeviation", "44.5")), "wait 4", "click RankingButton", "click RankingButton");
		Assert.Single(log.Split("[games] local player signed in").Skip(1));
		// Split length minus one counts how often the report-then-board pair of lines occurs.
		Assert.Equal(2, log.Split("[games] score 44 reported to YOUR_ANDROID_LEADERBOARD_ID\n[games] leaderboard YOUR_ANDROID_LEADERBOARD_ID: best 44\n").Length - 1);
	}
}
