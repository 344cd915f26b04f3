/*
 * Plays the game from a fresh folder and from saved data and checks the screen text. It also
 * checks that managers in a live scene keep their first instance when a second copy is created,
 * and that a replacement FeverManager still refills the fever button.
 */
using System;
using Solleren;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void FreshGameShowsThePrologueAndASaveShowsItsHeader()
	{
		string fresh = Game.Play(Game.Folder(), "wait 4", "screen");
		Assert.Contains("TalkEventCanvas(Clone): \"ワシは受験の先生じゃ\" \"よろしくおねがいします\"", fresh);
		// A fresh game shows no count header, since "回目" only appears in the saved header.
		Assert.DoesNotContain("回目", fresh);
		Assert.DoesNotContain("Exception", fresh);

		string data = Game.Saved(("PlayerLevel", 1), ("PlayerDeviation", "45.25"), ("PlayerDeadCount", 2), ("PlayerCoin", 130));
		string saved = Game.Play(data, "wait 4", "screen");
		// The saved deviation "45.25" shows as two texts, "45." and "250".
		Assert.Contains("FloorCanvas: \"45.\" \"250\" \"2回目\" \"130コイン\"", saved);
		Assert.DoesNotContain("TalkEventCanvas", saved);
		// Playing the same data again must give the same header.
		string again = Game.Play(data, "wait 4", "screen");
		Assert.Contains("FloorCanvas: \"45.\" \"250\" \"2回目\" \"130コイン\"", again);
		Assert.DoesNotContain("Exception", saved + again);
	}
}

/// <summary>A scene loaded again beside the first: its managers.</summary>
[Collection("live")]
public class StartRuleTests
{
	[Fact]
	public void ASecondManagerDestroysItselfAndLeavesTheFirstInCharge()
	{
		Live.Saved();
		foreach (Type t in new[] { typeof(ThirdPartyManager), typeof(GameManager), typeof(UtilityManager), typeof(SoundManager), typeof(ItemManager), typeof(FloorManager),
			typeof(EventManager), typeof(MiniGameManager), typeof(StoreManager), typeof(FeverManager), typeof(SettingManager), typeof(TutorialManager) })
		{
			// Reads each type's public static instance field through reflection, so every listed
			// type needs that field.
			object first = t.GetField("instance").GetValue(null);
			new GameObject(t.Name, t);
			Assert.Same(first, t.GetField("instance").GetValue(null));
		}
		Assert.True(GameManager.instance.IsSplashEnded);
	}

	[Fact]
	public void AFeverManagerThatReplacesADestroyedOneRefillsTheFeverButton()
	{
		Live.Saved();
		UnityEngine.Object.Destroy(FeverManager.instance.gameObject);
		// Lets the destroy finish before a replacement is created.
		Host.Frame();
		new GameObject("FeverManager", typeof(FeverManager));
		Host.Run(361f);
		Assert.Equal(1, FeverManager.instance.FeverCount);
	}
}
