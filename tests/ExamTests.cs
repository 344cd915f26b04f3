/*
 * Checks the exam mini game from outside and its rules from inside. ExamTests plays whole runs
 * from home to result, while ExamRuleTests calls the live MiniGameManager, StoreManager and
 * university data directly. SitExam carries a run through the start talk and four questions,
 * answering all right or all wrong by matching Right, and returns the result screen. The callers
 * then judge with a fixed seed and follow the success or failure path. The remaining cases cover
 * exam points, recovered one per 2700 s up to three, the six-hour share that restores one, and how
 * failures step a university's pass ratio.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Solleren;
using UnityEngine;
using Xunit;

/// <summary>The exam (quiz mini game) and the recovery of exam points.</summary>
public class ExamTests
{
	/// <summary>
	/// Right answers to the four questions. SitExam picks by membership in this set, so the order
	/// of the answers on screen does not matter.
	/// </summary>
	static readonly string[] Right = { "2", "東京", "9", "12か月" };

	/// <summary>From home to the result: answers every question right or every one wrong.</summary>
	static string SitExam(Game g, bool right)
	{
		g.Do("click ExamButton");
		string s = g.Screen();
		Assert.Contains("MiniGameTopCanvas(Clone): \"受験\" \"00:00\" \"残り：3回\"", s);
		g.Do("click ExamStartButton", "wait 0.5");
		Assert.Contains("TalkEventCanvas(Clone): <Asia/character> \"アジア大学の試験じゃ！\"", g.Screen());
		for (int i = 0; i < 4; i++) g.Do("click TalkButton", "wait 0.5");
		g.Do("wait 0.5");
		Assert.Contains("MiniGameSelectCanvas(Clone): <universities/0> \"アジア大学\" \"Stage1\" \"合格率：20％\"", g.Screen());
		g.Do("click SelectStartButton");
		Assert.Contains("Answer1(off)", g.Screen());
		g.Do("wait 1");
		for (int q = 0; q < 4; q++)
		{
			s = g.Screen();
			var answers = Regex.Matches(s, @"(Answer\d)=""([^""]*)""").Select(m => (button: m.Groups[1].Value, text: m.Groups[2].Value)).ToList();
			Assert.Equal(4, answers.Count);
			Assert.DoesNotContain("(off)", s);
			// Clicks the first of the four answers whose text is in Right, or, for a wrong run, is
			// not in it.
			g.Do("click " + answers.First(a => Right.Contains(a.text) == right).button, "wait 0.3");
			s = g.Screen();
			// A right answer at question q shows +(2 + 0.5q) and (30 + 10q)%, so +2, +2.5, +3,
			// +3.5 and 30% to 60%. The double sum prints as "2" and "3" without ".0". A wrong
			// answer is expected to show +1.5 and 20% at every question.
			Assert.Contains(right ? "\"偏差値 +" + (2 + 0.5 * q) + "\" \"合格率:" + (30 + 10 * q) + "％\"" : "\"偏差値 +1.5\" \"合格率:20％\"", s);
			Assert.Contains("Answer1(off)", s);
			// Each round takes 0.3 s plus 1.7 s, two seconds in all, before the next question's
			// buttons are read.
			g.Do("wait 1.7");
		}
		g.Do("wait 1");
		s = g.Screen();
		Assert.Contains(right ? "<Asia/character> \"偏差値 +3.5\" \"合格率：60％\"" : "<Asia/character> \"偏差値 +1.5\" \"合格率：20％\"", s);
		Assert.DoesNotContain("JudgeButton", s);
		g.Do("click ShowResultButton");
		Assert.Contains("ShowResultButton(off) JudgeButton", g.Screen());
		return s;
	}

	[Fact]
	public void PassingAnExam()
	{
		using (var g = new Game(Game.Saved(("PlayerLevel", 1), ("PlayerDeviation", "44"), ("PlayerCoin", 100))))
		{
			g.Do("wait 4", "click ExamButton", "click ExamCancelButton");
			Assert.Contains("FloorCanvas: \"44.\" \"000\"", g.Screen());
			SitExam(g, true);
			// seed 1 at the 60% mark from four right answers gives a pass; FailingAnExam judges
			// with seed 2 at 20%.
			g.Do("seed 1", "click JudgeButton");
			string s = g.Screen();
			Assert.Contains("MiniGameSuccessCanvas(Clone): <Asia/character> \"アジア大学\" \"stage1\" \"アジア大学に合格じゃ！よくやったぞい\"", s);
			Assert.DoesNotContain("SuccessTwitterButton", s);
			g.Do("click SuccessShowHideButton", "click SuccessTwitterButton", "wait 0.5");
			g.Do("click SuccessCloseButton", "wait 0.3");
			Assert.Contains("\"+3.500\"", g.Screen());
			g.Do("wait 2");
			// Deviation 44 plus 3.5 reads 47.500, and the coins go from 100 to 200.
			Assert.Contains("FloorCanvas: \"47.\" \"500\" \"0回目\" \"200コイン\"", g.Screen());
			g.Do("click ExamButton");
			// Sitting the exam used one of the three points.
			Assert.Contains("\"残り：2回\"", g.Screen());
			string log = g.Quit();
			Assert.Contains("[share] Twitter \"アジア大学に合格したぞい！ #受験生\" image=", log);
			Assert.DoesNotContain("Exception", log);
			Assert.Equal("True", g.Prefs().GetProperty("AsiaSuccessExperienced").GetString());
		}
	}

	[Fact]
	public void FailingAnExamIsAGameOver()
	{
		using (var g = new Game(Game.Saved(("PlayerLevel", 1), ("PlayerDeviation", "44"), ("PlayerCoin", 100))))
		{
			g.Do("wait 4");
			SitExam(g, false);
			g.Do("seed 2", "click JudgeButton");
			string s = g.Screen();
			Assert.Contains("MiniGameFailureCanvas(Clone): <Asia/character> <Asia/eye> \"アジア大学\" \"stage1\" \"アジア大学に落ちてしもうた…次こそじゃ\"", s);
			g.Do("click FailureShowHideButton", "click FailureFacebookButton", "wait 0.5", "click FailureTwitterButton", "wait 0.5", "click FailureCloseButton");
			// The failure moves Asia's ratio to its next step, 20% to 40%, which is saved as
			// AsiaRatioNumber 1.
			Assert.Contains("SetbackStatusCanvas(Clone): \"80コインプレゼント\" \"アジア大学\" \"合格率:20% → 40%\" \"新発見(ざせつ/不合格)\" \"偏差値ボーナス 0% → 15%\"", g.Screen());
			g.Do("click RoninButton", "wait 0.5");
			Assert.Contains("TalkEventCanvas(Clone): <Asia/character> \"アジア大学はまた受ければよいぞい\"", g.Screen());
			for (int i = 0; i < 4; i++) g.Do("click TalkButton", "wait 0.5");
			g.Do("wait 5");
			// The 100 saved coins plus the 80-coin gift make 180; deviation is back at 40 and
			// PlayerLevel at 0.
			Assert.Contains("FloorCanvas: \"40.\" \"000\" \"1回目\" \"180コイン\"", g.Screen());
			string log = g.Quit();
			Assert.Contains("[share] Twitter \"アジア大学に落ちて浪人じゃ… #受験生\" image=", log);
			Assert.Contains("[share] Facebook \"http://studyapp.example/k/r\" image=", log);
			var prefs = g.Prefs();
			Assert.Equal(0, prefs.GetProperty("PlayerLevel").GetInt32());
			Assert.Equal(15, prefs.GetProperty("PlayerDeviationBonus").GetInt32());
			Assert.Equal(1, prefs.GetProperty("AsiaRatioNumber").GetInt32());
			Assert.Equal("True", prefs.GetProperty("AsiaFailureExperienced").GetString());
		}
	}

	[Fact]
	public void WithoutPointsTheStartButtonOffersAShareOnceInSixHours()
	{
		using (var g = new Game(Game.Saved(("examExcuteCount", 0))))
		{
			g.Do("wait 4", "click ExamButton");
			Assert.Contains("\"残り：0回\"", g.Screen());
			g.Do("click ExamStartButton");
			Assert.Contains("dialog: \"受験ポイントGet!\" \"シェアすると、受験ポイント回復！\" [Twitter] [やめとく]", g.Screen());
			g.Do("press Twitter", "wait 1");
			Assert.Contains("dialog: \"受験ポイントUP\"", g.Screen());
			g.Do("press OK", "wait 1");
			Assert.Contains("\"残り：1回\"", g.Screen());
			string log = g.Quit();
			Assert.Contains("[share] Twitter \"受験ポイントを回復するぞい！ #受験生\" image=", log);
			Assert.Equal("True", g.Prefs().GetProperty("isIncExamShareEnded").GetString());
		}
		// Five hours is inside the six-hour window, so with no points the start button stays
		// inactive instead of offering the share.
		string data = Game.Saved(("examExcuteCount", 0), ("isIncExamShareEnded", "True"), ("incExamSharedTime", DateTime.Now.AddHours(-5).Ticks.ToString()));
		Assert.Contains("ExamStartButton(off)<inactive>", Game.Play(data, "wait 4", "click ExamButton", "screen"));
	}

	[Fact]
	public void ExamPointsComeBackEveryFortyFiveMinutesAndWhileAway()
	{
		// With two points, the timer reads 44:00 of the 45 minutes after 60 s. 2645 s more make
		// 2705 s, past 2700, so the third point is back and the timer shows 00:00.
		string playing = Game.Play(Game.Saved(("examExcuteCount", 2)), "wait 60", "click ExamButton", "screen", "wait 2645", "screen");
		Assert.Contains("\"44:00\" \"残り：2回\"", playing);
		Assert.Contains("\"00:00\" \"残り：3回\"", playing);

		string away = DateTime.Now.AddMinutes(-50).Ticks.ToString();
		// Fifty minutes away from a quit give one 45-minute point and five minutes toward the
		// next, so 40:00 remains; 39:5x allows for the seconds the run itself takes.
		string quit = Game.Play(Game.Saved(("examExcuteCount", 1), ("OnQuitTime", away)), "wait 4", "click ExamButton", "screen");
		Assert.Matches("\"(40:00|39:5\\d)\" \"残り：2回\"", quit);
	}
}

[Collection("live")]
public class ExamRuleTests
{
	[Fact]
	public void TimeAwayCarriesIntoPointsAndSecondsUpToThree()
	{
		Live.Saved(("examExcuteCount", 0), ("examExcuteCuredSec", 2000));
		var mini = MiniGameManager.instance;
		PlayerPrefs.SetInt("examExcuteCount", 0);
		PlayerPrefs.SetInt("examExcuteCuredSec", 2000);
		// 2000 saved seconds plus 1000 away make 3000: one 2700 s point and 300 s carried over.
		Live.Call(mini, "SetExamExcuteCureByTimeSpan", 1000L);
		Assert.Equal((1, 300), (mini.ExamExcuteCount, mini.ExamExcuteCuredSec));
		PlayerPrefs.SetInt("examExcuteCuredSec", 2000);
		// 2 × 2700 + 800 = 6200 s on top of the 2000 saved make 8200, more than three periods. At
		// the cap of three points, the carried seconds are 0.
		Live.Call(mini, "SetExamExcuteCureByTimeSpan", 2L * 2700 + 800);
		Assert.Equal((3, 0), (mini.ExamExcuteCount, mini.ExamExcuteCuredSec));
	}

	[Fact]
	public void TheExamPicksAnOwnedUniversityNotYetPassedAtThePassMark()
	{
		Live.Saved(("AsiaSuccessExperienced", "True"), ("AsiaRatioNumber", 3), ("EuropeHave", "True"));
		// All twenty draws give Europe, because Asia has been passed at ratio number 3, its last
		// step, and Europe is owned and not yet passed.
		for (int i = 0; i < 20; i++)
		{
			Live.Call(MiniGameManager.instance, "InitUniversity");
			Assert.Equal("Europe", MiniGameManager.instance.MiniGameClassInstance.Tag);
		}
		// Once Europe is passed at the same mark too, both universities come up over forty draws.
		StoreManager.instance.UniversityDictionary["Europe"].IsSuccessExperienced = true;
		StoreManager.instance.UniversityDictionary["Europe"].RatioNumber = 3;
		var picked = Enumerable.Range(0, 40).Select(i => { Live.Call(MiniGameManager.instance, "InitUniversity"); return MiniGameManager.instance.MiniGameClassInstance.Tag; }).Distinct().OrderBy(t => t);
		Assert.Equal(new[] { "Asia", "Europe" }, picked);
	}

	[Fact]
	public void FailuresMoveTheRatioThroughTheFourRatiosAndStopAtTheLast()
	{
		Live.Saved();
		UniversityClass asia = StoreManager.instance.UniversityDictionary["Asia"];
		var seen = new int[5];
		// RatioNumber is raised five times from 0. Ratio reads 20, 40, 60, 80 and then stays at
		// 80, and the saved number stops at 3.
		for (int i = 0; i < 5; i++) { seen[i] = asia.Ratio; asia.RatioNumber++; }
		Assert.Equal(new[] { 20, 40, 60, 80, 80 }, seen);
		Assert.Equal(3, PlayerPrefs.GetInt("AsiaRatioNumber"));
	}
}
