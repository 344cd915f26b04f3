/*
 * Checks that quitting and pausing write PlayerPrefs that a later start reads back. It also checks
 * how time away adds floor items and shortens the exam timer, and the order of ad, push and
 * web-view log lines around screen changes. SaveTests runs the example as a separate process
 * through Game. ServiceTests runs the scene in-process through Live and advances frames with Host,
 * in the "live" collection, so it never overlaps BarRuleTests.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Solleren;
using UnityEngine;
using Xunit;

/// <summary>Saving and resuming, ads and push, the server fetch, the icon web view.</summary>
public class SaveTests
{
	[Fact]
	public void QuittingSavesWhatTheNextStartShows()
	{
		// With a bonus of 15, one collected item adds 0.6 × 1.15 = 0.69, taking 44 to the 44.69
		// checked on screen and in the saved prefs.
		string data = Game.Saved(("PlayerLevel", 1), ("PlayerDeviation", "44"), ("PlayerCoin", 120), ("PlayerDeadCount", 2), ("PlayerDeviationBonus", 15), ("examExcuteCount", 2));
		int items;
		using (var g = new Game(data))
		{
			g.Do("seed 7", "wait 12");
			var (x, y) = Screens.Items(g.Screen())[0];
			g.Do($"tap {x} {y}", "wait 20", "click SettingButton", "click SoundButton", "click SettingCloseButton", "wait 1");
			string s = g.Screen();
			Assert.Contains("FloorCanvas: \"44.\" \"690\" \"2回目\" \"120コイン\" \"2\"", s);
			items = Screens.Items(s).Count;
			Assert.True(items > 1);
			g.Quit();
			var prefs = g.Prefs();
			Assert.Equal("44.69", prefs.GetProperty("PlayerDeviation").GetString());
			// The saved item count is one more than the number of items counted on the screen.
			Assert.Equal(items + 1, prefs.GetProperty("CurrentItemCount").GetInt32());
			// The waits before quitting add up to about 12 + 20 + 1 = 33 seconds, so the saved
			// exam-cure seconds fall between 30 and 40.
			Assert.InRange(prefs.GetProperty("examExcuteCuredSec").GetInt32(), 30, 40);
			Assert.Equal("True", prefs.GetProperty("IsMute").GetString());
			Assert.True(prefs.TryGetProperty("OnQuitTime", out _));
		}
		using (var g = new Game(data))
		{
			g.Do("wait 4");
			string s = g.Screen();
			Assert.Contains("FloorCanvas: \"44.\" \"690\" \"2回目\" \"120コイン\" \"2\"", s);
			Assert.Contains("Player<player1>", s);
			Assert.Equal(items, Screens.Items(s).Count);
			g.Do("click ExamButton");
			// The exam timer shows 44:1x or 44:2x remaining, with 2 attempts left.
			Assert.Matches("\"44:(2|1)\\d\" \"残り：2回\"", g.Screen());
			g.Do("click ExamCancelButton", "click SettingButton");
			Assert.Contains("SoundButton<sound_off>", g.Screen());
		}
	}

	[Fact]
	public void PausingSavesAndResumingCountsTheTimeAway()
	{
		using (var g = new Game(Game.Saved(("examExcuteCount", 2), ("PlayerCoin", 5))))
		{
			// The secret banner adds 220 to the 5 coins, and the 225 is already in the file after
			// pause, which saves.
			g.Do("wait 4", "click SettingButton", "click SecretBanner", "press OK", "click SettingCloseButton", "click ExamButton");
			string before = Regex.Match(g.Screen(), "\"(\\d\\d:\\d\\d)\" \"残り").Groups[1].Value;
			g.Do("click ExamCancelButton");
			int items = Screens.Items(g.Screen()).Count;
			g.Do("pause");
			g.Screen();
			Assert.Equal(225, g.Prefs().GetProperty("PlayerCoin").GetInt32());
			// A real 11-second sleep while paused; on resume, 1 or 2 items are added and the exam
			// timer has dropped by 11 to 20 seconds.
			Thread.Sleep(11000);
			g.Do("resume");
			Assert.InRange(Screens.Items(g.Screen()).Count, items + 1, items + 2);
			g.Do("wait 0.6", "click ExamButton");
			string after = Regex.Match(g.Screen(), "\"(\\d\\d:\\d\\d)\" \"残り").Groups[1].Value;
			// The timer prints as mm:ss, so "00:" is put in front to make TimeSpan.Parse read
			// minutes and seconds rather than hours and minutes.
			Assert.InRange(TimeSpan.Parse("00:" + before) - TimeSpan.Parse("00:" + after), TimeSpan.FromSeconds(11), TimeSpan.FromSeconds(20));
			// The interstitial shows right after the first wait following resume; a badge-cleared
			// push line may come between resume and the screen.
			Assert.Matches(@"> resume\n(\[push\] badge cleared\n)?> screen\n(.*\n)*?> wait 0.6\n\[ad\] interstitial shown\n", g.Quit());
		}
	}

	[Fact]
	public void TheBestDeviationOnlyRises()
	{
		// The saved best of 60.5 is reported as 60 even though the current deviation is only 44.
		string log = Game.Play(Game.Saved(("PlayerLevel", 1), ("PlayerDeviation", "44"), ("PlayerMaxDeviation", "60.5")), "wait 4", "click RankingButton");
		Assert.Contains("[games] score 60 reported to YOUR_ANDROID_LEADERBOARD_ID", log);
	}

	[Fact]
	public void ItemsForTheTimeAwayStopAtTheLimit()
	{
		// OnQuitTime a day back, stored as ticks, would add many items, but the count stops at the
		// limit of 8.
		string away = DateTime.Now.AddDays(-1).Ticks.ToString();
		Assert.Equal(8, Screens.Items(Game.Play(Game.Saved(("OnQuitTime", away)), "wait 0.5", "screen")).Count);
	}

	[Fact]
	public void AdsAndPushFollowTheScreens()
	{
		string data = Game.Folder();
		// A fresh folder runs the tutorial: the push set-up lines come first, and the interstitial
		// loads but never shows. No banner appears, and both icon HTML files are written into the
		// data folder.
		string tutorial = Game.Play(data, "wait 10");
		Assert.StartsWith("[push] initialized 0 Production\n[push] event Launch\n[push] device tags\n[push] badge cleared\n", tutorial);
		Assert.Contains("[ad] interstitial loaded", tutorial);
		Assert.DoesNotContain("[ad] banner", tutorial);
		Assert.DoesNotContain("[ad] interstitial shown", tutorial);
		Assert.True(File.Exists(Path.Combine(data, "icon_top_nend.html")) && File.Exists(Path.Combine(data, "icon_bottom_nend.html")));

		string log = Game.Play(Game.Saved(), "wait 3.9", "screen", "wait 0.2", "screen",
			"click StoreButton", "click StoreItemButton", "click StoreListBackButton", "click StoreBackButton", "click DiaryButton", "click DiaryCloseButton", "screen",
			"click ExamButton", "click ExamStartButton");
		// Pieces split on the screen command: [0] up to 3.9 seconds, [1] the next 0.2, [2] the
		// store and diary clicks, [3] the exam clicks.
		string[] steps = log.Split("> screen\n");
		Assert.DoesNotContain("interstitial shown", steps[0]);
		Assert.Contains("[ad] banner TopBanner shown\n[webview] IconTop shown\n[webview] IconBottom shown\n", steps[0]);
		Assert.Contains("[ad] interstitial shown", steps[1]);
		Assert.Contains("> click StoreButton\n[ad] banner StoreBanner shown\n[ad] banner TopBanner hidden\n[webview] IconTop hidden\n", steps[2]);
		Assert.Contains("> click StoreItemButton\n[ad] banner StoreBanner hidden\n", steps[2]);
		Assert.Contains("> click StoreBackButton\n[ad] banner TopBanner shown\n[ad] banner StoreBanner hidden\n[webview] IconTop shown\n", steps[2]);
		Assert.Contains("> click DiaryButton\n[ad] banner DiaryBanner shown\n[ad] banner TopBanner hidden\n", steps[2]);
		Assert.Contains("> click ExamButton\n[ad] banner MiniGameBanner shown\n[ad] banner TopBanner hidden\n", steps[3]);
		Assert.Contains("> click ExamStartButton\n[ad] banner MiniGameBanner hidden\n", steps[3]);
	}
}

[Collection("live")]
public class ServiceTests
{
	[Fact]
	public void TheServerFetchLogsTheAnswerTheErrorOrGivesUp()
	{
		Live.Saved();
		// Binding port 0 lets the system pick a free port, which is released again so HttpListener
		// can take it.
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		using (var server = new HttpListener())
		{
			server.Prefixes.Add("http://127.0.0.1:" + port + "/");
			server.Start();
			var answering = new Thread(() =>
			{
				while (server.IsListening)
				{
					HttpListenerContext c;
					try { c = server.GetContext(); } catch { return; }
					// Requests for slow.json get no response, so that fetch waits until the game
					// gives up.
					if (c.Request.Url.AbsolutePath.EndsWith("slow.json")) continue;
					byte[] body = Encoding.UTF8.GetBytes("{\"answer\":\"hello\"}");
					// ok.json answers 200; anything else answers 404 with the same body, which the
					// 404 error line checks.
					c.Response.StatusCode = c.Request.Url.AbsolutePath.EndsWith("ok.json") ? 200 : 404;
					c.Response.OutputStream.Write(body);
					c.Response.Close();
				}
			}) { IsBackground = true };
			answering.Start();
			Config.BASE_URL = "http://127.0.0.1:" + port + "/k/json/";
			foreach (string name in new[] { "ok.json", "missing.json" })
			{
				// Remembers the current line count so the wait loop only looks at lines printed
				// after this fetch, running up to 190 frames.
				int lines = Live.Log.ToString().Split('\n').Length;
				GameManager.instance.StartCoroutine(UtilityManager.instance.LoadWWW(name));
				for (int i = 0; i < 190 && !Live.Log.ToString().Split('\n').Skip(lines).Any(l => l.StartsWith("{") || l.StartsWith("Error")); i++) { Host.Frame(); Thread.Sleep(10); }
			}
			GameManager.instance.StartCoroutine(UtilityManager.instance.LoadWWW("slow.json"));
			// 9.9 seconds pass with no timeout error; the 0.1 seconds that follow bring the empty
			// "www Error:" line.
			Host.Run(9.9f);
			Assert.DoesNotContain("www Error:\n", Live.Log.ToString());
			Host.Run(0.1f);
			server.Stop();
		}
		string log = Live.Log.ToString();
		Assert.Contains("Loading...\n{\"answer\":\"hello\"}\n", log);
		Assert.Contains("Error: www Error:404 Not Found\n", log);
		Assert.Contains("Error: www Error:\n", log);
	}

	[Fact]
	public void TheIconWebViewOpensItsViewAtStart()
	{
		Live.Saved();
		// Adding the component and running one frame logs the margins and the shown state, and
		// loads no page.
		new GameObject("Icon").AddComponent<IconWebView>();
		Host.Frame();
		string log = Live.Log.ToString();
		Assert.Contains("[webview] WebViewObject margins 5,5,5,40\n[webview] WebViewObject shown\n", log);
		Assert.DoesNotContain("[webview] WebViewObject load", log);
	}
}
