/*
 * Plays the tutorial and the main floor in the example process, tapping items and the character at
 * screen positions that Screens parses from printed screens. The tests check the printed
 * deviation, coin, exam-count and level texts. Several scripts send a seed command before the
 * first wait and then assert exact positions, counts or gains. BarRuleTests runs the scene inside
 * the test process through Live instead. It sits in the "live" collection, whose parallelization
 * is disabled, because Live.Start resets static fields that every in-process test shares.
 */
using System.Collections.Generic;
using System.Linq;
using Solleren;
using Xunit;

/// <summary>The tutorial, collecting items, tapping the character, levelling up.</summary>
public class PlayTests
{
	/// <summary>
	/// Clicks the talk button the given number of times, sending wait 0.5 after each click.
	/// </summary>
	static void Talk(Game g, int clicks)
	{
		for (int i = 0; i < clicks; i++) g.Do("click TalkButton", "wait 0.5");
	}

	[Fact]
	public void TutorialPlaysToItsEnd()
	{
		// An empty folder has no PlayerPrefs, so the run starts at the tutorial's opening talk.
		string data = Game.Folder();
		using (var g = new Game(data))
		{
			g.Do("seed 3", "wait 4");
			// Five talk clicks still leave the talk canvas up; the sixth leads into a fade, and
			// the tutorial message follows after the wait.
			Talk(g, 5);
			Assert.Contains("TalkEventCanvas(Clone)", g.Screen());
			Talk(g, 1);
			Assert.Contains("FadeScreenCanvas(Clone)", g.Screen());
			g.Do("wait 3.5");
			string s = g.Screen();
			Assert.Contains("TutorialCanvas(Clone): \"アイテムで偏差値が上がるのじゃ\"", s);
			Assert.Contains("\"40.\" \"000\"", s);
			g.Do("click TutorialBalloon");
			s = g.Screen();
			Assert.Contains("\"アイテムをタップして取るのじゃ！\"", s);
			var (x, y) = Screens.Items(s).Single();
			// The first tutorial item sits at a fixed spot; collecting it raises 40.000 to 40.600,
			// the +0.6 of the first item.
			Assert.Equal((192, 682), (x, y));
			g.Do($"tap {x} {y}", "wait 2");
			s = g.Screen();
			Assert.Contains("\"40.\" \"600\"", s);
			Assert.Contains("\"よくやったぞい！\"", s);
			Assert.Empty(Screens.Items(s));

			g.Do("click TutorialBalloon", "wait 0.5");
			s = g.Screen();
			Assert.Contains("\"どんどんアイテムを集めるのじゃ！\"", s);
			Assert.Equal(9, Screens.Items(s).Count);
			// Re-reads the screen after each tap because collecting changes the list; the cap of 9
			// stops the loop even if items stay on screen.
			for (int i = 0; i < 9 && Screens.Items(s).Count > 0; i++)
			{
				(x, y) = Screens.Items(s)[0];
				g.Do($"tap {x} {y}", "wait 1.5");
				s = g.Screen();
			}
			g.Do("wait 5");
			Assert.Contains("\"レベルアップじゃ！見習い受験生になったぞい\"", g.Screen());
			Talk(g, 4);
			g.Do("wait 5");
			s = g.Screen();
			Assert.Contains("\"次は受験じゃ！\"", s);
			// After the level-up the deviation reads 43.000 with 100 coins.
			Assert.Contains("\"43.\" \"000\" \"0回目\" \"100コイン\"", s);
			g.Do("click TutorialBalloon");
			Assert.Contains("\"受験ボタンを押すのじゃ！\"", g.Screen());

			g.Do("click ExamButton");
			Assert.Contains("ExamCancelButton(off)", g.Screen());
			g.Do("click ExamStartButton", "wait 0.5");
			Talk(g, 4);
			g.Do("wait 1", "click SelectStartButton", "wait 1.5");
			// Four clicks on the first answer lead to the failure canvas, and the pass rate then
			// rises from 20% to 40%.
			for (int i = 0; i < 4; i++) g.Do("click Answer1", "wait 2");
			g.Do("wait 2", "click ShowResultButton", "click JudgeButton");
			Assert.Contains("MiniGameFailureCanvas(Clone)", g.Screen());
			g.Do("click FailureCloseButton");
			Assert.Contains("\"合格率:20% → 40%\"", g.Screen());
			g.Do("click RoninButton", "wait 0.5");
			Assert.Contains("\"アジア大学はまた受ければよいぞい\"", g.Screen());
			Talk(g, 4);
			g.Do("wait 5");
			s = g.Screen();
			Assert.Contains("\"コインでアイテムを買えるぞい\"", s);
			// After the ronin path the deviation is back at 40.000, the count shows 1 and the
			// coins are 180.
			Assert.Contains("\"40.\" \"000\" \"1回目\" \"180コイン\"", s);
			g.Do("click TutorialBalloon", "click StoreButton");
			s = g.Screen();
			Assert.Contains("StoreTopCanvas(Clone): \"180コイン\"", s);
			Assert.DoesNotContain("TutorialCanvas", s);
			Assert.DoesNotContain("Exception", g.Quit());
			Assert.Equal("True", g.Prefs().GetProperty("IsTutorialEnded").GetString());
			Assert.Equal("True", g.Prefs().GetProperty("2Number").GetString());
		}
		// A later run on the same folder shows neither the talk nor the tutorial canvas, because
		// the tutorial-ended flag was saved.
		string again = Game.Play(data, "wait 4", "screen");
		Assert.DoesNotContain("TalkEventCanvas", again);
		Assert.DoesNotContain("TutorialCanvas", again);
	}

	[Fact]
	public void TheStoreStepEndsAtItsLastMessage()
	{
		// Every tutorial step flag is set except the store step's, and both runs show the store
		// message, so showing it alone does not mark that step as ended.
		string data = Game.Folder(new Dictionary<string, object> { ["IsPrologueEnded"] = "True", ["IsItemHowToGetEnded"] = "True",
			["IsItemInstantiateEnded"] = "True", ["IsItemGetsEnded"] = "True", ["IsExamEnded"] = "True" });
		string first = Game.Play(data, "wait 4", "screen");
		Assert.Contains("TutorialCanvas(Clone): \"コインでアイテムを買えるぞい\"", first);
		string again = Game.Play(data, "wait 4", "screen");
		Assert.Contains("TutorialCanvas(Clone): \"コインでアイテムを買えるぞい\"", again);
	}

	[Fact]
	public void UnderACommaLocaleTheDottedDataReadsAsWritten()
	{
		// Under the German locale, decimals in the game's own data still read as dotted: the item
		// lands at the same spot and adds 0.6. Store labels, by contrast, format with a comma.
		using (var g = new Game(Game.Folder(), "de_DE.UTF-8"))
		{
			g.Do("wait 4");
			Talk(g, 6);
			g.Do("wait 3.5", "click TutorialBalloon");
			Assert.Equal((192, 682), Screens.Items(g.Screen()).Single());
			g.Do("tap 192 682", "wait 2");
			Assert.Contains("\"40.\" \"600\"", g.Screen());
		}
		using (var g = new Game(Game.Saved(), "de_DE.UTF-8"))
		{
			g.Do("wait 4", "click StoreButton", "click StoreUniversityButton");
			Assert.Contains("\"アジア大学\" \"偏差値+1,5up\"", g.Screen());
			g.Do("click StoreListBackButton", "click StoreItemButton");
			Assert.Contains("\"えんぴつ\" \"偏差値+0,6up\"", g.Screen());
		}
	}

	[Fact]
	public void CollectingAnItemAddsItsGainWithTheBonus()
	{
		// With a bonus of 15, the first item's 0.6 becomes 0.6 × 1.15 = 0.69, shown as "+0.690"
		// and then as 40.690.
		using (var g = new Game(Game.Saved(("PlayerDeviationBonus", 15))))
		{
			g.Do("seed 5", "wait 4");
			Assert.Empty(Screens.Items(g.Screen()));
			g.Do("wait 9");
			string s = g.Screen();
			var items = Screens.Items(s);
			Assert.NotEmpty(items);
			// A tap away from any item removes no item and adds nothing: the deviation stays at
			// 40.000 and no "+" gain text appears.
			g.Do("tap 600 100", "wait 1");
			string after = g.Screen();
			Assert.Empty(items.Except(Screens.Items(after)));
			Assert.True(Screens.Player(after).x < 500);
			Assert.Contains("\"40.\" \"000\"", after);
			Assert.DoesNotContain("\"+", after);

			// The player walks to the tapped item, ending within 20 units of it; the gain text
			// appears first, and the header total follows after the extra wait.
			g.Do($"tap {items[0].x} {items[0].y}", "wait 0.7");
			s = g.Screen();
			Assert.Contains("\"+0.690\"", s);
			Assert.DoesNotContain(items[0], Screens.Items(s));
			var (px, py) = Screens.Player(s);
			Assert.InRange(px, items[0].x - 20, items[0].x + 20);
			Assert.InRange(py, items[0].y - 20, items[0].y + 20);
			g.Do("wait 2");
			Assert.Contains("\"40.\" \"690\"", g.Screen());
			Assert.DoesNotContain("Exception", g.Quit());
		}
	}

	[Fact]
	public void ThirtyTapsOnTheCharacterBringAnItem()
	{
		using (var g = new Game(Game.Saved()))
		{
			g.Do("seed 2", "wait 4");
			string s = g.Screen();
			// Each tap on the player lowers the number shown on the floor canvas to 30 - k; the
			// 30th tap brings the item mark and exactly one item.
			for (int k = 1; k <= 30; k++)
			{
				var (x, y) = Screens.Player(s);
				g.Do($"tap {x} {y}");
				s = g.Screen();
				if (k < 30) Assert.Matches("FloorCanvas: .*\"" + (30 - k) + "\"\n", s);
			}
			Assert.Contains("<itemmark>", s);
			Assert.Single(Screens.Items(s));
			Assert.DoesNotContain("Exception", g.Quit());
		}
	}

	/// <summary>
	/// Starts at 42.5 deviation and 50 coins; one item lifts it past 43, setting off the level-up.
	/// The run ends with 43.100 and 150 coins, then returns the whole log for the caller to check.
	/// </summary>
	static string LevelUp(string finish)
	{
		using (var g = new Game(Game.Saved(("PlayerDeviation", "42.5"), ("PlayerCoin", 50))))
		{
			g.Do("seed 5", "wait 12");
			var (x, y) = Screens.Items(g.Screen())[0];
			g.Do($"tap {x} {y}", "wait 1");
			var (px, _) = Screens.Player(g.Screen());
			g.Do("wait 5");
			string s = g.Screen();
			// The player keeps moving right while the level-up event plays.
			Assert.True(Screens.Player(s).x > px);
			Assert.Contains("TalkEventCanvas(Clone): <beginner/character> \"レベルアップじゃ！見習い受験生になったぞい\"", s);
			Talk(g, 4);
			Assert.True(Screens.Player(g.Screen()).x > 400);
			g.Do("wait 4");
			Assert.Contains("DialogCanvas(Clone): \"見習い受験生\" <characters/1> \"43くらい\" \"少しずつ勉強になれてきたぞい\" \"コツコツが大事じゃ\"", g.Screen());
			g.Do("click " + finish, "wait 2");
			s = g.Screen();
			Assert.Contains("FloorCanvas: \"43.\" \"100\" \"0回目\" \"150コイン\"", s);
			g.Do("click DiaryButton", "click DiaryCharacterTab");
			Assert.Contains(" DiaryCharacter2<characters/1> ", g.Screen());
			return g.Quit();
		}
	}

	[Fact]
	public void LevellingUpShowsTheNewCharacterAndCloses()
	{
		Assert.DoesNotContain("Exception", LevelUp("DialogCloseButton"));
	}

	[Fact]
	public void LevellingUpSharesTheScreenshot()
	{
		string log = LevelUp("DialogFacebookButton");
		// The level-up share logs a "(callback)" suffix, which the diary shares do not.
		Assert.Matches(@"\[share\] Facebook ""http://studyapp.example/k/r"" image=.*/screenshot1.png \(callback\)", log);
	}

	[Fact]
	public void ATalkClickedInTheFrameItAppearsGoesOn()
	{
		// Polls in 0.05 steps, up to 200 times, until the talk canvas first appears, so the first
		// talk click comes right in the frame it shows.
		using (var g = new Game(Game.Saved(("PlayerDeviation", "42.9"))))
		{
			g.Do("seed 3", "wait 12");
			var (x, y) = Screens.Items(g.Screen())[0];
			g.Do($"tap {x} {y}");
			for (int i = 0; i < 200 && !g.Screen().Contains("TalkEventCanvas(Clone)"); i++) g.Do("wait 0.05");
			Talk(g, 5);
			g.Do("wait 4");
			Assert.Contains("DialogCanvas(Clone): \"見習い受験生\"", g.Screen());
			Assert.DoesNotContain("Exception", g.Quit());
		}
	}

	[Fact]
	public void TheItemLimitIsTheLargestOwnedItemCount()
	{
		// Without item-count prefs the floor fills to 8 items; owning itemcount2 raises the limit
		// to 9.
		Assert.Equal(8, Screens.Items(Game.Play(Game.Saved(), "wait 200", "screen")).Count);
		Assert.Equal(9, Screens.Items(Game.Play(Game.Saved(("itemcount2Have", "True")), "wait 200", "screen")).Count);
	}
}

[Collection("live")]
public class BarRuleTests
{
	[Fact]
	public void TheBarStartsTheLevelUpExactlyAtTheNextCharactersDeviation()
	{
		// A saved 42.99 shows on the bar as 2.99 above the 40 base; setting exactly 43 and
		// refreshing the header must pick LEVEL_UP, with the level still 1 at that point.
		Live.Saved(("PlayerDeviation", "42.99"));
		Assert.False(EventManager.instance.IsEvent);
		Assert.Equal(2.99, FloorManager.BarController.Deviation, 6);
		PlayerManager.instance.PlayerStatus.CurrentDeviation = 43;
		FloorManager.instance.RefreshFloorHeaderPlayerStatus();
		Assert.Equal((int)EventManager.EventTypeEnum.LEVEL_UP, EventManager.instance.EventTypeVal);
		Assert.Equal(1, PlayerManager.instance.PlayerStatus.Level);
	}
}
