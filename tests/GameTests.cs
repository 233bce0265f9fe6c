// Each test drives the game through the example's commands, as a player would. The engine stand-in is static: one test at a time.
using System;
using System.IO;
using SmartLocalization;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a fresh main menu on Android, with console output captured only from then
/// on.
/// </summary>
public class GameTests
{
	/// <summary>
	/// Collects printed lines such as 'play button' or 'RPC AddPlayGoal All'.
	/// </summary>
	private StringWriter m_out = new StringWriter();

	public GameTests()
	{
		Host.Start(RuntimePlatform.Android);
		Console.SetOut(m_out);
	}

	private static void Run(params string[] p_lines)
	{
		foreach (string line in p_lines)
		{
			Host.Command(line);
		}
	}

	private static GameObject Find(string p_name)
	{
		return GameObject.Find(p_name);
	}

	private static string Sprite(string p_name)
	{
		exSprite sprite = Find(p_name).GetComponent<exSprite>();
		// The element the sprite shows, such as 'countdown3' on NumTime.
		return sprite.atlas.elements[sprite.index];
	}

	private static float Alpha(string p_name)
	{
		return Find(p_name).GetComponent<exSprite>().color.a;
	}

	private static MxGame Game
	{
		get { return Find("Main Camera").GetComponent<MxGame>(); }
	}

	private string[] Said()
	{
		return m_out.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries);
	}

	[Fact]
	public void MainMenuOpensInStoredLanguageWithMusic()
	{
		// 'wait 1.6' is 96 frames, past the three half-second countdown steps; back on the menu,
		// 'fr' must be loaded and the music still playing with no new 'play bgm'.
		Run("pref lng fr", "click BtnPlay", "click PlayerVsEnemy", "wait 1.6", "click BtnPause", "click BtnMenu");
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.Equal("fr", LanguageManager.Instance.LoadedLanguage);
		Assert.True(MxGlobalVar.isSoundLoad);
		AudioSource music = Find("MxAudioManager").GetComponent<AudioSource>();
		Assert.True(music.isPlaying && music.loop && music.volume == 1 && music.clip.name == "bgm");
		Assert.DoesNotContain("play bgm", Said());
	}

	[Fact]
	public void PlayOpensSelectMode()
	{
		Run("click BtnPlay");
		Assert.Equal(new[] { "play button", "level Select Mode" }, Said());
	}

	[Fact]
	public void RateMoreGameCenterAndTwitterSoundAndOpenTheirLinks()
	{
		Run("click BtnRate", "click BtnMore", "click BtnGameCenter", "click BtnTwitter");
		// GameCenter and Twitter only sound; Rate and More also open their links.
		Assert.Equal(new[] { "play button", "open market://details?id=com.mx.airhockey", "play button", "open market://search?q=pub:MX",
			"play button", "play button" }, Said());
	}

	[Fact]
	public void BackKeyQuitsFromMainMenu()
	{
		Run("key escape");
		Assert.True(Application.hasQuit);
	}

	[Fact]
	public void ButtonShrinksGrowsBackThenClicks()
	{
		// Held 0.3 s, the button has shrunk to 0.85; the click comes only after the lift, once 0.3
		// s more has grown it back to 1.
		Run("press BtnRate", "wait 0.3");
		Assert.Equal(0.85f, Find("BtnRate").GetComponent<exSprite>().scale.x, 3);
		Run("up");
		Assert.Empty(Said());
		Run("wait 0.3");
		Assert.Equal(1f, Find("BtnRate").GetComponent<exSprite>().scale.x, 3);
		Assert.Contains("open market://details?id=com.mx.airhockey", Said());
		Run("click BtnPlay", "click PlayerVsPlayer");
		Assert.Equal("PlayerVsPlayer", Application.loadedLevelName);
	}

	[Fact]
	public void FingerSlidingOffGivesNoClick()
	{
		// The finger slides to (640, 100), off BtnPlay, before lifting; on Android no OnMouseUp is
		// sent, so nothing loads.
		Run("press BtnPlay", "touch 640 100", "up", "wait 0.3");
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Run("click BtnPlay");
		Assert.Equal("Select Mode", Application.loadedLevelName);
	}

	[Theory]
	[InlineData("PlayerVsEnemy", "Player(Clone)", "AI(Clone)")]
	[InlineData("PlayerVsPlayer", "Player(Clone)", "Player(Clone) 2")]
	[InlineData("PlayerVsPlayerX4", "Player(Clone) 0", "Player(Clone) 3")]
	[InlineData("PlayerVsPlayer_Bluetooth", "PlayerNetwork(Clone) 1", "Ball")]
	public void MatchStartsAfterCountdown(string p_mode, string p_player, string p_other)
	{
		Run("click BtnPlay", "click " + p_mode);
		// 0.0687 is the Right and BlueTooth1 starting z in BeginPos, 0.06867553.
		Assert.Equal(0.0687f, Find(p_player).transform.position.z, 3);
		Assert.NotNull(Find(p_other));
		// The countdown steps down every 0.5 s; after 1.5 s play begins (GameState 0) and NumTime
		// is gone.
		Assert.Equal("countdown3", Sprite("NumTime"));
		Run("wait 0.5");
		Assert.Equal("countdown2", Sprite("NumTime"));
		Run("wait 0.5");
		Assert.Equal("countdown1", Sprite("NumTime"));
		Run("wait 0.5");
		Assert.Equal(0, Game.GameState);
		Assert.Null(Find("NumTime"));
	}

	[Fact]
	public void FingerMovesOwnMalletOnlyInPlay()
	{
		// The touch comes before the countdown ends, so the mallet stays.
		Run("click BtnPlay", "click PlayerVsPlayer", "touch 960 360");
		Assert.Equal(0.0687f, Find("Player(Clone)").transform.position.z, 3);
		// On the 1280 by 720 screen, scale = 5.2138967 / 1280 = 0.0040734, so (960, 300) gives z =
		// 5.028068 - 960 * 0.0040734 = 1.118 and x = 1.202495 - 60 * 0.0040734 = 0.958.
		Run("wait 1.6", "touch 960 300");
		Vector3 right = Find("Player(Clone)").transform.position;
		Assert.Equal(1.118f, right.z, 3);
		Assert.Equal(0.958f, right.x, 3);
		// (320, 360) lies in the left half, so only the second mallet moves, to z = 5.028068 - 320
		// * 0.0040734 = 3.725.
		Run("touch 320 360");
		Assert.Equal(right, Find("Player(Clone)").transform.position);
		Assert.Equal(3.725f, Find("Player(Clone) 2").transform.position.z, 3);
	}

	[Fact]
	public void TwoPlayerGoalScoresThenMaxScoreEndsMatch()
	{
		// Goal2 gives Num2 one point and sends the mallets back; 0.8 s later the result has shrunk
		// to 0.005, and 2 s more restart the countdown (GameState -1).
		Run("pref MaxScore 2", "click BtnPlay", "click PlayerVsPlayer", "wait 1.6", "touch 960 300", "touch 320 400", "goal Goal2");
		Assert.Equal("num_1", Sprite("Num2"));
		Assert.Equal(0.0687f, Find("Player(Clone)").transform.position.z, 3);
		Assert.Equal(new Vector3(1.20173f, -0.6114149f, 4.753047f), Find("Player(Clone) 2").transform.position);
		Assert.Equal("goal_player", Sprite("GameResult"));
		Run("wait 0.8");
		Assert.Equal(0.005f, Find("GameResult").transform.localScale.x, 4);
		Run("wait 2");
		Assert.Equal(-1, Game.GameState);
		Assert.Equal("countdown3", Sprite("NumTime"));
		// The second goal reaches MaxScore 2: GameState 3 and the win screen.
		Run("wait 1.6", "goal Goal2");
		Assert.Equal(3, Game.GameState);
		Assert.Contains("play win", Said());
		Assert.NotNull(Find("TitleWin"));
		Assert.Null(Find("TitleLose"));
		Assert.NotNull(Find("BtnMenu"));
		Assert.NotNull(Find("BtnReplay"));
	}

	[Fact]
	public void FourPlayerGoalsGoToStrikerOrEveryOtherPlayer()
	{
		// With a striker who does not own Goal1, only the striker scores.
		Run("pref MaxScore 1", "click BtnPlay", "click PlayerVsPlayerX4", "wait 1.6", "hit Player(Clone) 1", "goal Goal1");
		Assert.Equal("num_1", Sprite("Num1"));
		Assert.Equal(1, Game.GameState);
		// With no striker, the ball in Goal1 counts as its owner's own goal, so every other player
		// gains one and Num1 reaches 2, shown as win_2.
		Run("wait 4.2", "goal Goal1");
		Assert.Equal(new[] { "num_0", "num_2", "num_1", "num_1" }, new[] { Sprite("Num0"), Sprite("Num1"), Sprite("Num2"), Sprite("Num3") });
		Assert.Equal(3, Game.GameState);
		Assert.Equal("win_2", Sprite("TitleWin"));
	}

	[Fact]
	public void HitsLightGlowsAndStars()
	{
		// At (0.5, 1) a border hit lights the LL glow but not the RL one.
		Run("click BtnPlay", "click PlayerVsEnemy", "wait 1.6", "ball 0.5 1", "hit Border");
		Assert.Equal(1, Alpha("BorderLL1Glow"));
		Assert.Equal(0, Alpha("BorderRL1Glow"));
		// A mallet hit plays 'hit' and lights the ball's and that mallet's glow, not the AI's.
		Run("hit Player(Clone)");
		Assert.Contains("play hit", Said());
		Assert.Equal(new[] { 1f, 1f, 0f }, new[] { Alpha("BallSprite2"), Alpha("Player(Clone)"), Alpha("AISprite2") });
		Run("hit AI(Clone)");
		Assert.Equal(1, Alpha("AISprite2"));
		// After 0.6 s the 0.5 s fade is over; each border hit adds a star to Container.
		Run("wait 0.6", "hit Border", "hit Border", "hit Border", "hit Border", "hit Border");
		Assert.Equal(0, Alpha("Player(Clone)"));
		Assert.Equal(5, Find("Container").transform.childCount);
	}

	[Fact]
	public void PauseFreezesBallAndResumeGivesItBack()
	{
		Run("click BtnPlay", "click PlayerVsEnemy", "wait 1.6");
		Rigidbody ball = Find("Ball").GetComponent<Rigidbody>();
		ball.velocity = new Vector3(1, 0, 2);
		// Pausing makes the ball kinematic; resuming restarts the countdown and, once it is over,
		// gives back the earlier velocity.
		Run("click BtnPause");
		Assert.True(ball.isKinematic);
		Assert.NotNull(Find("TitlePause"));
		Run("click BtnResume");
		Assert.Equal("countdown3", Sprite("NumTime"));
		Run("wait 1.6");
		Assert.False(ball.isKinematic);
		Assert.Equal(new Vector3(1, 0, 2), ball.velocity);
		Run("key escape");
		Assert.True(ball.isKinematic);
	}

	[Fact]
	public void ReplayStartsAgainFromZero()
	{
		// One goal ends a MaxScore 1 match; Replay clears the score, the end screen and its
		// buttons, and counts down again.
		Run("pref MaxScore 1", "click BtnPlay", "click PlayerVsPlayer", "wait 1.6", "goal Goal1", "click BtnReplay");
		Assert.Equal("num_0", Sprite("Num1"));
		Assert.Equal("countdown3", Sprite("NumTime"));
		Assert.Null(Find("TitleLose"));
		Assert.Null(Find("BtnReplay"));
	}

	[Fact]
	public void MenuStopsBluetoothThenLoadsMainMenu()
	{
		// Escape pauses and shows BtnMenu; the menu disconnects before loading the main menu.
		Run("click BtnPlay", "click PlayerVsPlayer_Bluetooth", "wait 1.6", "key escape", "click BtnMenu");
		Assert.Equal(new[] { "disconnect", "level MainMenu" }, Said()[^2..]);
		Assert.False(Network.isServer);
	}

	[Fact]
	public void BluetoothSendsPauseResumeReplayAndReversesResultOnClient()
	{
		Run("pref MaxScore 1", "click BtnPlay", "click PlayerVsPlayer_Bluetooth", "wait 1.6", "click BtnPause", "click BtnResume",
			"wait 1.6", "touch 100 360", "goal Goal2");
		Assert.Equal(0.0687f, Find("PlayerNetwork(Clone) 1").transform.position.z, 3);
		Run("click BtnReplay");
		// As the server: start positions, pause and resume go to the others, and the goal, replay
		// and restart go to all.
		Assert.Equal(new[] { "RPC BeginPos All", "RPC OnPauseRPC Others", "RPC OnResumeRPC Others", "RPC AddPlayGoal All", "RPC OnReplayRPC All", "RPC ReplayGame All" },
			Array.FindAll(Said(), s => s.StartsWith("RPC")));
		Assert.Equal(0, Game.ScorePlayer);
		// As a client, the same player goal shows the lose screen, because the result is reversed.
		Network.isServer = false;
		Network.isClient = true;
		Run("wait 1.6");
		Game.networkView.RPC("AddPlayGoal", RPCMode.All);
		Assert.NotNull(Find("TitleLose"));
	}

	[Fact]
	public void NextFourPlayerMatchAndReplayStartFromZero()
	{
		// MaxScore 0 ends the match at its first goal; Replay starts the scores again from 0.
		Run("pref MaxScore 0", "click BtnPlay", "click PlayerVsPlayerX4", "wait 1.6", "hit Player(Clone) 0", "goal Goal2", "click BtnReplay");
		Assert.Equal("num_0", Sprite("Num0"));
		Run("wait 1.6", "hit Player(Clone) 1", "goal Goal1");
		Assert.Equal(new[] { "num_0", "num_1" }, new[] { Sprite("Num0"), Sprite("Num1") });
		// A new four-player match from the menu holds exactly four players and fresh scores.
		Run("click BtnMenu", "click BtnPlay", "click PlayerVsPlayerX4");
		Assert.Equal(4, MxGame.players.Count);
		Assert.Equal("num_0", Sprite("Num1"));
	}
}
