// The host's part, which Unity plays for these scripts: it builds the objects of each scene (no scene files; art is
// blank, an atlas carries only its element names), runs frames, and turns typed lines into touches, keys and the
// physics engine's reports. `dotnet run --project example [RuntimePlatform]`; the commands are in README.md.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Host
{
	/// <summary>
	/// The button the last Press reached; Up sends it OnMouseUp off the phones, then forgets it.
	/// </summary>
	private static GameObject m_pressed;

	public static void Main(string[] p_args)
	{
		// The first argument must be a RuntimePlatform name in its exact case, since Enum.Parse
		// throws here, outside the loop's catch; with no argument the game runs as Android.
		Start(p_args.Length > 0 ? (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), p_args[0]) : RuntimePlatform.Android);
		string line;
		// Reading stops when the game quits, as the escape key does on the main menu, or when
		// input ends and ReadLine returns null.
		while (!Application.hasQuit && (line = Console.ReadLine()) != null)
		{
			try
			{
				// A failing command, such as a missing number or a ball command where no Ball
				// exists, prints a message and the loop goes on, skipping that command's closing
				// frame.
				Command(line);
			}
			catch (Exception)
			{
				Console.WriteLine("can't do: " + line);
			}
		}
	}

	public static void Start(RuntimePlatform p_platform)
	{
		// Resets the shared static state so each test can start over; the frame after LoadLevel is
		// where Build makes the menu's objects.
		Application.platform = p_platform;
		Application.hasQuit = false;
		Time.timeScale = 1;
		Input.touches = new Touch[0];
		Application.LoadLevel("MainMenu");
		Frame();
	}

	public static void Command(string p_line)
	{
		string[] words = p_line.Split(' ');
		// Everything after the first word is one name, spaces kept: 'hit Player(Clone) 1' gives
		// the command 'hit' and the name 'Player(Clone) 1'.
		string name = p_line.Substring(words[0].Length).Trim();
		GameObject target = GameObject.Find(name);
		// Both lookups run for every command; GameObject.Find returns null when nothing matches.
		GameObject ball = GameObject.Find("Ball");
		switch (words[0])
		{
			case "click":
				// A click is a press, one frame held, a lift, then 0.3 s, or 18 frames, for what
				// follows the lift to finish.
				if (Press(target))
				{
					Frame();
					Up();
					Wait(0.3f);
				}
				break;
			case "press":
				Press(target);
				break;
			case "touch":
				// The gesture begins only while no touch is held; otherwise the finger moves, as
				// in 'touch 640 100' after 'press BtnPlay'.
				Finger(new Vector2(Number(words[1]), Number(words[2])), Input.touches.Length == 0 ? TouchPhase.Began : TouchPhase.Moved);
				break;
			case "up":
				Up();
				break;
			case "key":
				Input.keyDown = (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
				break;
			case "wait":
				Wait(Number(name));
				break;
			case "ball":
				ball.transform.position = new Vector3(Number(words[1]), ball.transform.position.y, Number(words[2]));
				break;
			case "hit":
				if (Known(target))
				{
					// Sent as the physics engine would report a contact, with only the other
					// object filled in.
					ball.SendMessage("OnCollisionEnter", new Collision { gameObject = target });
				}
				break;
			case "goal":
				if (Known(target))
				{
					// The ball reads the collider's name to learn which goal it entered.
					ball.SendMessage("OnTriggerEnter", target.GetComponent<Collider>());
				}
				break;
			case "pref":
				int value;
				// Whole numbers are stored as ints and anything else as a string: 'pref MaxScore
				// 2' against 'pref lng fr'.
				if (int.TryParse(words[2], out value))
				{
					PlayerPrefs.SetInt(words[1], value);
				}
				else
				{
					PlayerPrefs.SetString(words[1], words[2]);
				}
				break;
			case "show":
				foreach (GameObject g in GameObject.FindObjectsOfType<GameObject>())
				{
					exSprite s = g.GetComponent<exSprite>();
					// For sprites the line adds the shown element name, x scale and alpha; an
					// index outside the atlas prints no name.
					Console.WriteLine(g.name + " " + g.transform.position + (s ? string.Format(CultureInfo.InvariantCulture,
						" {0} {1:0.##} {2:0.##}", s.atlas.elements.ElementAtOrDefault(s.index), s.scale.x, s.color.a) : ""));
				}
				break;
			default:
				Console.WriteLine("unknown command: " + words[0]);
				break;
		}
		Frame();
	}

	private static float Number(string p_text)
	{
		return float.Parse(p_text, CultureInfo.InvariantCulture);
	}

	private static bool Known(GameObject p_object)
	{
		// Unity's bool test on a GameObject is false for null, so a missing name prints a message
		// and the command does nothing.
		if (!p_object)
		{
			Console.WriteLine("unknown name");
		}
		return p_object;
	}

	private static void Finger(Vector2 p_position, TouchPhase p_phase)
	{
		Input.touches = new[] { new Touch { position = p_position, phase = p_phase } };
	}

	// A finger down on the button, which Unity tells the button of
	private static bool Press(GameObject p_button)
	{
		if (!Known(p_button))
		{
			return false;
		}
		// a button shown by the last frame wakes at the start of the next one, before a finger can reach it
		Frame();
		m_pressed = p_button;
		Vector3 p = p_button.transform.position;
		// Converts world units to pixels around the screen's centre: on a 1280 by 720 screen with
		// the camera size of 3.6, ScreenRatio is 100, so a button at (0, 1.5) is touched at (640,
		// 510).
		Finger(new Vector2(p.x * MxUtils.ScreenRatio + Screen.width / 2, p.y * MxUtils.ScreenRatio + Screen.height / 2), TouchPhase.Began);
		p_button.SendMessage("OnMouseDown");
		return true;
	}

	// The finger lifted; where MxButton follows no touch (off the phones), Unity tells the button of the mouse going up
	private static void Up()
	{
		if (Input.touches.Length > 0)
		{
			// The touch is kept with its phase set to Ended, so a later 'touch' counts as a move,
			// not a new gesture.
			Input.touches[0].phase = TouchPhase.Ended;
		}
		if (m_pressed && Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer)
		{
			m_pressed.SendMessage("OnMouseUp");
		}
		m_pressed = null;
	}

	private static void Wait(float p_seconds)
	{
		// Sixty frames per second, partial frames rounded up: 'wait 0.5' runs 30 frames and 'wait
		// 0.31' runs 19.
		for (int i = 0; i < p_seconds * 60; i++)
		{
			Frame();
		}
	}

	private static void Frame()
	{
		// Build runs only when RunFrame returns true, and then makes the objects of whatever level
		// is loaded.
		if (Application.RunFrame())
		{
			Build(Application.loadedLevelName);
		}
	}

	private static GameObject Make(string p_name, params string[] p_sprites)
	{
		return Sprite(new GameObject(p_name), p_sprites);
	}

	private static GameObject Sprite(GameObject p_object, params string[] p_sprites)
	{
		if (p_sprites.Length > 0)
		{
			p_object.AddComponent<exSprite>().atlas = new exAtlas { elements = p_sprites };
		}
		return p_object;
	}

	private static MxButton Button(string p_name, float p_x, float p_y)
	{
		GameObject button = Make(p_name, p_name);
		button.transform.position = new Vector3(p_x, p_y, 0);
		button.AddComponent<BoxCollider>().size = new Vector3(1, 0.5f, 0);
		return button.AddComponent<MxButton>();
	}

	private static void Build(string p_level)
	{
		// Every scene starts with a camera; its orthographic size of 3.6 fixes
		// MxUtils.ScreenRatio.
		new GameObject("Main Camera").AddComponent<Camera>().orthographicSize = 3.6f;
		if (p_level == "MainMenu")
		{
			MxMainUI ui = new GameObject("MainUI").AddComponent<MxMainUI>();
			ui.clips = new[] { "bgm", "button", "hit", "inhole", "win", "lose" }.Select(n => new AudioClip { name = n }).ToArray();
			ui.RateUrl = "market://details?id=com.mx.airhockey";
			ui.MoreUrl = "market://search?q=pub:MX";
			string[] handlers = { "Play", "Rate", "More", "GameCenter", "Twitter" };
			for (int i = 0; i < handlers.Length; i++)
			{
				Button("Btn" + handlers[i], 0, 1.5f - i);
			}
			// the scene's first frame wakes the buttons; then its wiring sends each click to the menu
			Application.RunFrame();
			foreach (string h in handlers)
			{
				// The foreach gives each lambda its own h, so BtnRate sends OnRate.
				GameObject.Find("Btn" + h).GetComponent<MxButton>().AddClickEvent(b => ui.gameObject.SendMessage("On" + h));
			}
		}
		else if (p_level == "Select Mode")
		{
			// One button per GameMode, each loading the level of the same name, which Build then
			// hands to BuildMatch.
			string[] modes = Enum.GetNames(typeof(MxGame.GameMode));
			for (int i = 0; i < modes.Length; i++)
			{
				MxButton button = Button(modes[i], 0, 1.5f - i);
				button.IsLoadLevel = true;
				button.LevelName = modes[i];
			}
		}
		else
		{
			BuildMatch((MxGame.GameMode)Enum.Parse(typeof(MxGame.GameMode), p_level));
		}
	}

	private static void BuildMatch(MxGame.GameMode p_mode)
	{
		bool x4 = p_mode == MxGame.GameMode.PlayerVsPlayerX4;
		bool bluetooth = p_mode == MxGame.GameMode.PlayerVsPlayer_Bluetooth;
		// in Bluetooth, the connection made before this scene: this device is the server
		Network.isServer = bluetooth;
		Network.isClient = false;
		GameObject camera = GameObject.Find("Main Camera");
		// MxGame sits on the camera, where MxBall and MxPlayerController look it up by the name
		// 'Main Camera'.
		MxGame game = camera.AddComponent<MxGame>();
		camera.AddComponent<NetworkView>();
		game.Mode = p_mode;
		new GameObject("GUI").AddComponent<MxGameUI>().gameObject.AddComponent<NetworkView>();
		Button("BtnPause", 5.5f, 3);
		Button("BtnMenu", -1.5f, -1);
		Button("BtnResume", 1.5f, -1);
		Button("BtnReplay", 1.5f, -2);
		string[] wins = { "win_1", "win_2", "win_3", "win_4" };
		Make("TitlePause");
		game.TitleWin = Make("TitleWin", wins).GetComponent<exSprite>();
		game.WinTextures = wins.Select(n => new Texture2D { name = n }).ToArray();
		Make("TitleLose");
		Make("NumTime", "countdown1", "countdown2", "countdown3");
		Make("GameResult", "goal_player", "goal_ai");
		Make("Back");
		Make("Container");
		string[] numbers = Enumerable.Range(0, 10).Select(n => "num_" + n).ToArray();
		// Score digits: Num1 and Num2 for two sides, Num0 to Num3 in the four-player mode.
		for (int i = x4 ? 0 : 1; i <= (x4 ? 3 : 2); i++)
		{
			Make("Num" + i, numbers);
		}
		// Eight border glows plus the ball's and the AI's glow, each hidden by its fade's Awake.
		foreach (string glow in "LU LT LB LL RU RT RB RL".Split(' ').Select(s => "Border" + s + "1Glow").Concat(new[] { "BallSprite2", "AISprite2" }))
		{
			Make(glow, "glow").AddComponent<MXBorderFade>();
		}
		Make("Border").AddComponent<BoxCollider>();
		// goal N is PlayerPos N-1's; its spawn point lies before it
		float[] x = { 1.2f, 1.2f, 2f, 0.4f };
		float[] z = { 0.8f, 4f, 2.41f, 2.41f };
		// All four spawn points are made, but only the first two, or all four in X4, become ball
		// spawns and get a goal.
		Transform[] spawns = new Transform[x4 ? 4 : 2];
		for (int i = 0; i < 4; i++)
		{
			Transform spawn = Make("Spawn" + (i + 1)).transform;
			spawn.position = new Vector3(x[i], -0.6114149f, z[i]);
			if (i < spawns.Length)
			{
				spawns[i] = spawn;
				Make("Goal" + (i + 1)).AddComponent<BoxCollider>();
			}
		}
		// Whatever its first name, MxBall's Awake renames it 'Ball', the name the ball, hit and
		// goal commands look for.
		GameObject ball = bluetooth ? new GameObject("BallNetwork", true) : Make("Ball");
		ball.transform.position = new Vector3(1.2f, -0.6114149f, 2.41f);
		ball.AddComponent<Rigidbody>();
		ball.AddComponent<MxBall>().PointOfSpawn = spawns;
		ball.AddComponent<NetworkView>();
		game.goBallNetwork = ball;
		game.goPlayer = Mallet("Player");
		game.goPlayerNetwork = Mallet("PlayerNetwork");
		game.goPlayerNetwork.AddComponent<NetworkView>();
		game.goAI = new GameObject("AI", true);
		game.goStar = new GameObject("Star", true);
		if (bluetooth)
		{
			new GameObject("MxBluetooth").AddComponent<MxBluetooth>();
		}
	}

	private static GameObject Mallet(string p_name)
	{
		GameObject mallet = Sprite(new GameObject(p_name, true), "glow");
		// The controller's Border is the mallet's own fade, so the mallet starts hidden.
		mallet.AddComponent<MxPlayerController>().Border = mallet.AddComponent<MXBorderFade>();
		return mallet;
	}
}
