/*
 * Runs one match on the table. Start builds the players for the chosen GameMode. A three-step
 * countdown in Update then moves m_gameState from -1 to 0. A goal call (AddAiGoal, AddPlayGoal or
 * its four-player overload) updates the scores and shows a goal banner that grows and shrinks.
 * After the banner, play either restarts with a new countdown or ends with GameOver. PauseGame
 * freezes the ball and stores its velocities, and the next countdown end restores them. The static
 * players list serves the four-player and Bluetooth modes and is refilled each Start.
 */
using UnityEngine;
using System.Collections.Generic;

public class MxGame : MonoBehaviour
{
    /// <summary>
    /// Set in the inspector. Start, ReplayGame and MxGameUI branch on it, and in Bluetooth mode
    /// Start skips the ball lookup and leaves it to Update.
    /// </summary>
    public GameMode Mode = GameMode.PlayerVsEnemy;

    public GameObject goAI;
    public GameObject goPlayer;
    public GameObject goPlayerNetwork;
    public GameObject goBallNetwork;

    public GameObject goStar;

    public exSprite TitleWin;
    public Texture2D[] WinTextures;

    private GameObject m_goGoal;
    private GameObject m_goBack;
    private GameObject m_goContainer;
    private GameObject m_goPlayer;
    private GameObject m_goPlayer2;
    private GameObject m_goAI;

    /// <summary>
    /// The score at which a match ends. Awake may replace it from PlayerPrefs, and
    /// OnSerializeNetworkView copies it between Bluetooth peers.
    /// </summary>
    public int maxScore = 7;
    public bool isLoadMaxScoreCount = true;

    /// <summary>
    /// -1 means counting down, 0 playing, 1 a goal banner or pause is shown, and 3 the match is
    /// over. MxGameUI reads it through GameState to decide whether pause and resume take effect.
    /// </summary>
    private int m_gameState = -1;

    private exSprite m_sprNum1;
    private exSprite m_sprNum2;
    /// <summary>
    /// Ball velocities saved by PauseGame and put back when the countdown ends with m_paused set.
    /// </summary>
    private Vector3 m_saveVelocity;
    private Vector3 m_saveAngularVelocity;

    private GameObject m_goTime;

    private float m_beginTime;
    /// <summary>
    /// Countdown steps left: StartTime sets it to 3 and Update lowers it every half second.
    /// </summary>
    private int m_timeCounter;

    private bool m_paused;
    private Rigidbody m_ballRigid;

    /// <summary>
    /// Glow borders chosen by BorderGlow: the L fields for contact points with x below 1.202495,
    /// the R fields for the rest.
    /// </summary>
    MXBorderFade m_LUFade;
    MXBorderFade m_LTFade;
    MXBorderFade m_LBFade;
    MXBorderFade m_LLFade;
    MXBorderFade m_RUFade;
    MXBorderFade m_RTFade;
    MXBorderFade m_RBFade;
    MXBorderFade m_RLFade;

    /// <summary>
    /// Static, so it outlives this component; Start clears it so entries from an earlier scene load
    /// are dropped.
    /// </summary>
    public static List<ScorePlayerStruct> players = new List<ScorePlayerStruct>();
    private int m_scoreAI;
    private int m_scorePlayer;

    public void Awake()
    {
        if (isLoadMaxScoreCount)
        {
            // The default of 7 applies when no MaxScore key has been saved.
            maxScore = PlayerPrefs.GetInt("MaxScore", 7);
        }
    }

    public int ScoreAI
    {
        get
        {
            return m_scoreAI;
        }
    }

    public int ScorePlayer
    {
        get
        {
            return m_scorePlayer;
        }
    }

    public int GameState
    {
        get
        {
            return m_gameState;
        }
    }

    // Use this for initialization
    void Start()
    {
        m_paused = false;
        m_gameState = -1;
        m_goTime = GameObject.Find("NumTime");
        m_goTime.SetActive(false);
        m_goGoal = GameObject.Find("GameResult");
        m_goGoal.SetActive(false);
        m_goBack = GameObject.Find("Back");
        m_goBack.SetActive(false);
        m_goContainer = GameObject.Find("Container");
        // In Bluetooth mode the ball is created later in this method through Network.Instantiate,
        // so the Rigidbody lookup is left to Update.
        if (Mode != GameMode.PlayerVsPlayer_Bluetooth)
        {
            m_ballRigid = GameObject.Find("Ball").GetComponent<Rigidbody>();
        }
        m_scoreAI = 0;
        m_scorePlayer = 0;
        // Cleared before any mode adds entries, so in four-player mode index i in players matches
        // player position i.
        players.Clear();
        m_sprNum1 = GameObject.Find("Num1").GetComponent<exSprite>();
        m_sprNum1.SetSprite(m_sprNum1.atlas, m_sprNum1.atlas.GetIndexByName("num_" + m_scoreAI));
        m_sprNum2 = GameObject.Find("Num2").GetComponent<exSprite>();
        m_sprNum2.SetSprite(m_sprNum2.atlas, m_sprNum1.atlas.GetIndexByName("num_" + m_scorePlayer));

        m_LUFade = GameObject.Find("BorderLU1Glow").GetComponent <MXBorderFade>();
        m_LTFade = GameObject.Find("BorderLT1Glow").GetComponent <MXBorderFade>();
        m_LBFade = GameObject.Find("BorderLB1Glow").GetComponent <MXBorderFade>();
        m_LLFade = GameObject.Find("BorderLL1Glow").GetComponent <MXBorderFade>();
        m_RUFade = GameObject.Find("BorderRU1Glow").GetComponent <MXBorderFade>();
        m_RTFade = GameObject.Find("BorderRT1Glow").GetComponent <MXBorderFade>();
        m_RBFade = GameObject.Find("BorderRB1Glow").GetComponent <MXBorderFade>();
        m_RLFade = GameObject.Find("BorderRL1Glow").GetComponent <MXBorderFade>();

        switch (Mode)
        {
            case GameMode.PlayerVsEnemy:
                {
                    // Both paddles start at fixed table coordinates, with z 0.06867553 on the near
                    // side and about 4.65 on the far side; goal handlers reuse these values to
                    // reset positions.
                    GameObject player = GameObject.Instantiate(goPlayer, new Vector3(1.20173f, -0.6114149f, 0.06867553f), Quaternion.identity) as GameObject;
                    player.GetComponent<MxPlayerController>().Position = MxPlayerController.PlayerPos.Right;
                    m_goAI = GameObject.Instantiate(goAI, new Vector3(1.20173f, -0.6114149f, 4.647335f), Quaternion.identity) as GameObject;
                    m_goPlayer = player;
                }
                break;
            case GameMode.PlayerVsPlayer:
                {
                    m_goPlayer = GameObject.Instantiate(goPlayer, new Vector3(1.20173f, -0.6114149f, 0.06867553f), Quaternion.identity) as GameObject;
                    GameObject player2 = GameObject.Instantiate(goPlayer, new Vector3(1.20173f, -0.6114149f, 4.647335f), Quaternion.identity) as GameObject;
                    player2.name = player2.name + " 2";
                    player2.GetComponent<MxPlayerController>().Position = MxPlayerController.PlayerPos.Left;
                    m_goPlayer2 = player2;
                }
                break;
            case GameMode.PlayerVsPlayerX4:
                {
                    // Each index 0 to 3 is cast to a PlayerPos, so players[i] is the player at
                    // position i and its score is drawn on sprite Num i.
                    for (int idPlayerPosition = 0; idPlayerPosition <= 3; idPlayerPosition++)
                    {
                        GameObject player = GameObject.Instantiate(goPlayer, Vector3.zero, Quaternion.identity) as GameObject;
                        player.name = player.name + " " + idPlayerPosition;
                        MxPlayerController script = player.GetComponent<MxPlayerController>();
                        script.Position = (MxPlayerController.PlayerPos)idPlayerPosition;
                        script.BeginPos();
                        players.Add(new ScorePlayerStruct(script, 0));
                    }
                    UpdateScoreCounter();
                }
                break;
            case GameMode.PlayerVsPlayer_Bluetooth:
                {
                    // Only the server spawns the ball, while each peer spawns its own player. The
                    // server's player ends up in m_goPlayer and the client's in m_goPlayer2.
                    if (Network.isServer)
                    {
                        Network.Instantiate(goBallNetwork, Vector3.zero, Quaternion.identity, 0);
                    }
                    GameObject player = Network.Instantiate(goPlayerNetwork, Vector3.zero, Quaternion.identity, 0) as GameObject;
                    player.name += " 1";
                    MxPlayerController script = player.GetComponent<MxPlayerController>();
                    script.m_scriptGame = this;

                    script.Position = Network.isServer ? MxPlayerController.PlayerPos.BlueTooth1 : MxPlayerController.PlayerPos.BlueTooth2; 
                    // RPCMode.All runs BeginPos for this networked player on this peer and on the
                    // other one.
                    player.networkView.RPC("BeginPos", RPCMode.All);
                    if (Network.isServer)
                    {
                        m_goPlayer = player;
                    }
                    else
                    {
                        m_goPlayer2 = player;
                    }
                    players.Add(new ScorePlayerStruct(script, 0));
                }
                break;
        }

        // Every mode starts with the countdown, so play begins only once Update moves m_gameState
        // to 0.
        StartTime();
    }

    // Update is called once per frame
    void Update()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                MxAudioManager.PlaySound("button");
                // Escape pauses only during play; in other states it just plays the button sound.
                if (m_gameState == 0)
                {
                    PauseGame();
                    GameObject.Find("GUI").GetComponent<MxGameUI>().OnPause(null);
                }
            }
        }
        // Retried every frame until an object named Ball exists, which covers Bluetooth mode where
        // Start skips the lookup.
        if (!m_ballRigid)
        {
            GameObject ball = GameObject.Find("Ball");
            if (ball)
            {
                m_ballRigid = ball.GetComponent<Rigidbody>();
            }
        }

        if (m_gameState < 0)
        {
            // Steps on Time.fixedTime every half second. StartTime shows countdown3, then
            // countdown2 appears at 0.5 s and countdown1 at 1.0 s. At 1.5 s the counter reaches 0,
            // the sprite hides and play starts.
            if (Time.fixedTime - m_beginTime >= 0.5f)
            {
                m_beginTime = Time.fixedTime;
                m_timeCounter--;
                if (m_timeCounter > 0)
                {
                    exSprite ss = m_goTime.GetComponent<exSprite>();
                    ss.SetSprite(ss.atlas, ss.atlas.GetIndexByName("countdown" + m_timeCounter));
                }
                else {
                    m_goTime.SetActive(false);
                    m_gameState = 0;
                    // Clears axis input so input held during the countdown does not carry into the
                    // first frame of play.
                    Input.ResetInputAxes();
                    // The ball stayed kinematic through the countdown after a pause and gets its
                    // saved velocities back only here.
                    if (m_paused)
                    {
                        m_paused = false;
                        m_ballRigid.isKinematic = false;
                        m_ballRigid.velocity = m_saveVelocity;
                        m_ballRigid.angularVelocity = m_saveAngularVelocity;
                        m_ballRigid.WakeUp();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Restarts the three-step countdown. Callers set m_gameState to -1 first, or it is already -1
    /// from Start, so Update advances it.
    /// </summary>
    public void StartTime()
    {
        m_beginTime = Time.fixedTime;
        m_timeCounter = 3;
        m_goTime.SetActive(true);
        exSprite ss = m_goTime.GetComponent<exSprite>();
        ss.SetSprite(ss.atlas, ss.atlas.GetIndexByName("countdown3"));
    }

    /// <summary>
    /// Marked RPC so a Bluetooth peer can trigger it through networkView.RPC.
    /// </summary>
    [RPC]
    public void AddAiGoal()
    {
        MxAudioManager.PlaySound("inhole");
        m_scoreAI++;
        // Both paddles go back to their start points; the far one is the AI if present, otherwise
        // the second player.
        if (m_goPlayer)
        {
            m_goPlayer.transform.position = new Vector3(1.20173f, -0.6114149f, 0.06867553f);
        }
        if (m_goAI)
        {
            m_goAI.transform.position = new Vector3(1.20173f, -0.6114149f, 4.753047f);
        }
        else if (m_goPlayer2) {
            m_goPlayer2.transform.position = new Vector3(1.20173f, -0.6114149f, 4.753047f);
        }
        m_sprNum1.SetSprite(m_sprNum1.atlas, m_sprNum1.atlas.GetIndexByName("num_" + m_scoreAI));
        // Below maxScore the round restarts after the banner; with maxScore 7 the seventh AI goal
        // goes straight to GameOver instead.
        if (m_scoreAI < maxScore)
        {
            m_gameState = 1;
            m_goGoal.SetActive(true);
            // The banner sits at a fixed z toward the far side and starts almost invisible so
            // FadeDisplay can grow it.
            m_goGoal.transform.position = new Vector3(m_goGoal.transform.position.x, m_goGoal.transform.position.y, 3.929826f);
            m_goGoal.transform.localScale = new Vector3(0.00005f, 0.00005f, 0.00005f);
            exSprite ss = m_goGoal.GetComponent<exSprite>();
            ss.SetSprite(ss.atlas, ss.atlas.GetIndexByName("goal_ai"));
            FadeDisplay();
        }
        else {
            MxAudioManager.PlaySound("lose");
            GameOver();
        }
    }

    /// <summary>
    /// State 3 blocks the countdown and the pause checks, and MxGameUI.OnResult picks the win or
    /// lose title from the two scores.
    /// </summary>
    public void GameOver()
    {
        m_gameState = 3;
        m_goBack.SetActive(true);
        GameObject.Find("GUI").GetComponent<MxGameUI>().OnResult();
    }

    /// <summary>
    /// Resets both two-player scores and every players entry to 0, then restarts the countdown; in
    /// Bluetooth mode MxGameUI runs it on every peer.
    /// </summary>
    [RPC]
    public void ReplayGame()
    {
        m_gameState = -1;
        StartTime();

        m_goBack.SetActive(false);

        m_scoreAI = 0;
        m_scorePlayer = 0;
        m_sprNum1.SetSprite(m_sprNum1.atlas, m_sprNum1.atlas.GetIndexByName("num_" + m_scoreAI));
        m_sprNum2.SetSprite(m_sprNum2.atlas, m_sprNum1.atlas.GetIndexByName("num_" + m_scorePlayer));
        // ScorePlayerStruct is a class, so setting Score here changes the shared entries in
        // players.
        foreach (ScorePlayerStruct p in players)
        {
            p.Score = 0;
        }
        if (Mode == GameMode.PlayerVsPlayerX4)
        {
            UpdateScoreCounter();
        }
    }

    [RPC]
    public void AddPlayGoal()
    {
        MxAudioManager.PlaySound("inhole");
        m_scorePlayer++;
        if (m_goPlayer)
        {
            m_goPlayer.transform.position = new Vector3(1.20173f, -0.6114149f, 0.06867553f);
        }
        if (m_goAI)
        {
            m_goAI.transform.position = new Vector3(1.20173f, -0.6114149f, 4.753047f);
        }
        else if (m_goPlayer2) {
            m_goPlayer2.transform.position = new Vector3(1.20173f, -0.6114149f, 4.753047f);
        }
        m_sprNum2.SetSprite(m_sprNum2.atlas, m_sprNum1.atlas.GetIndexByName("num_" + m_scorePlayer));
        if (m_scorePlayer < maxScore)
        {
            m_gameState = 1;
            m_goGoal.SetActive(true);
            m_goGoal.transform.position = new Vector3(m_goGoal.transform.position.x, m_goGoal.transform.position.y, 0.863205f);
            m_goGoal.transform.localScale = new Vector3(0.00005f, 0.00005f, 0.00005f);
            exSprite ss = m_goGoal.GetComponent<exSprite>();
            ss.SetSprite(ss.atlas, ss.atlas.GetIndexByName("goal_player"));
            FadeDisplay();
        }
        else {
            MxAudioManager.PlaySound("win");
            GameOver();
        }
    }

    /// <summary>
    /// Four-player goal handler; num is the 1-based index into players. With self false, player num
    /// gains a point. With self true, every player gains one and player num then loses it again, so
    /// scores [2,2,2,2] with num 2 become [3,2,3,3].
    /// </summary>
    [RPC]
    public void AddPlayGoal(int num,bool self=false)
    {
        MxAudioManager.PlaySound("inhole");
        foreach(ScorePlayerStruct p in players)
        {
            // Every player is sent back to its start position before scores change.
            p.Player.BeginPos();
            if(self)
            {
                p.Score ++;
            }
        }
        int IndexGoal = num-1;
        if (self)
        {
            players[IndexGoal].Score--;
        }
        else
        {
            players[IndexGoal].Score++;
        }
        m_gameState = 1;
        m_goGoal.SetActive(true);
        // The banner appears at the spawn point with the same index, read from MxBall on the ball
        // object.
        m_goGoal.transform.position = m_ballRigid.gameObject.GetComponent<MxBall>().PointOfSpawn[IndexGoal].position;
        m_goGoal.transform.localScale = new Vector3(0.00005f, 0.00005f, 0.00005f);
        exSprite ss = m_goGoal.GetComponent<exSprite>();
        ss.SetSprite(ss.atlas, ss.atlas.GetIndexByName("goal_player"));
        // The leader search starts at the scorer and moves only on a strictly higher score, so on
        // a tie the earlier leader stays. Scores [3,5,5,2] after a goal with num 4 give IndexWin
        // 1.
        int IndexWin = IndexGoal;
        for (int i = 0; i < players.Count; i++)
        {
            if (players[i].Score > players[IndexWin].Score)
            {
                IndexWin = i;
            }
        }
        // The match ends only when the leader's score is above maxScore; with 7 that means 8
        // points.
        if (players[IndexWin].Score > maxScore)
        {
            MxAudioManager.PlaySound("win");            
            GameOver();
            // WinTextures needs an entry for each player index; the texture's name selects the
            // winner title sprite.
            TitleWin.SetSprite( TitleWin.atlas,TitleWin.atlas.GetIndexByName(WinTextures[IndexWin].name));
            Debug.Log("Player " + IndexWin + " win!");
        }
        else {
            FadeDisplay();
        }

       

        // Redrawn in both outcomes so the counters also show the final scores.
        UpdateScoreCounter();
    }

    /// <summary>
    /// Reads players[0] to players[3] and writes each score to sprites Num0 to Num3, so it needs
    /// the four entries that four-player mode creates.
    /// </summary>
    public void UpdateScoreCounter()
    {
        for (int idPlayerPosition = 0; idPlayerPosition < 4; idPlayerPosition++)
        {
            exSprite ss = GameObject.Find("Num" + idPlayerPosition).GetComponent<exSprite>();

            ss.SetSprite(ss.atlas, ss.atlas.GetIndexByName("num_" + (players[idPlayerPosition].Score)));
        }
    }

    /// <summary>
    /// Runs at the end of the banner animation: it hides the banner and starts the next countdown.
    /// </summary>
    public void ReStartGame()
    {
        m_goGoal.SetActive(false);
        m_gameState = -1;
        StartTime();
    }

    public void FadeDisplay()
    {
        // Grows the banner to 0.005 over 0.8 s, then iTween sends DisplayOut to this object by
        // name. DisplayOut waits 1 s, shrinks the banner and sends DisplayOver, which restarts
        // play. Renaming any of these methods breaks the chain.
        iTween.ScaleTo(m_goGoal, iTween.Hash("scale", new Vector3(0.005f, 0.005f, 0.005f), "time", 0.8f, "easetype", iTween.EaseType.easeOutExpo, "delay", 0, "oncompletetarget", gameObject, "oncomplete", "DisplayOut"));

    }

    public void DisplayOut()
    {
        iTween.ScaleTo(m_goGoal, iTween.Hash("scale", new Vector3(0.00005f, 0.00005f, 0.00005f), "time", 0.8f, "easetype", iTween.EaseType.easeOutExpo, "delay", 1f, "oncompletetarget", gameObject, "oncomplete", "DisplayOver"));
    }

    public void DisplayOver()
    {
        ReStartGame();
    }

    /// <summary>
    /// State 1 stops Escape handling and the countdown. The ball goes kinematic after its
    /// velocities are stored, so it holds still until the countdown in Update restores them.
    /// </summary>
    public void PauseGame()
    {
        m_gameState = 1;
        m_goBack.SetActive(true);

        m_paused = true;
        m_saveVelocity = m_ballRigid.velocity;
        m_saveAngularVelocity = m_ballRigid.angularVelocity;
        m_ballRigid.isKinematic = true;
    }

    /// <summary>
    /// Keeps m_paused set so the ball gets its stored velocities back when the countdown ends, not
    /// at once.
    /// </summary>
    public void ResumeGame()
    {
        m_gameState = -1;
        m_paused = true;
        StartTime();

        m_goBack.SetActive(false);
    }

    public void CreateStar(Vector3 p_pos)
    {
        // At most five stars live under Container at a time; further requests are dropped.
        if (m_goContainer.transform.childCount < 5)
        {
            GameObject star = GameObject.Instantiate(goStar, p_pos, Quaternion.identity) as GameObject;
            star.transform.parent = m_goContainer.transform;
        }
    }

    /// <summary>
    /// Splits the table into eight zones: x is compared with 1.202495, and z falls into one of four
    /// bands (above 5.028068, above 2.410649, below -0.1858287, or between). For example, pos (1.0,
    /// 0, 3.0) lights m_LTFade.
    /// </summary>
    public void BorderGlow(Vector3 pos)
    {
        if (pos.x < 1.202495f)
        {
            if (pos.z > 2.410649f)
            {
                if (pos.z > 5.028068f)
                {
                    m_LUFade.StartGlow();
                }
                else
                {
                    m_LTFade.StartGlow();
                }
            }
            else if (pos.z < -0.1858287f)
            {
                m_LBFade.StartGlow();
            }
            else
            {
                m_LLFade.StartGlow();
            }
        }
        else
        {
            if (pos.z > 2.410649f)
            {
                if (pos.z > 5.028068f)
                {
                    m_RUFade.StartGlow();
                }
                else
                {
                    m_RTFade.StartGlow();
                }
            }
            else if (pos.z < -0.1858287f)
            {
                m_RBFade.StartGlow();
            }
            else
            {
                m_RLFade.StartGlow();
            }
        }
    }

    public void SphereGlow()
    {
        MxAudioManager.PlaySound("hit");
        GameObject.Find("BallSprite2").GetComponent<MXBorderFade>().StartGlow();
    }

    public void PlayerGlow( MxPlayerController controller)
    {
        controller.Border.StartGlow();
    }

    public void AiGlow()
    {
        GameObject.Find("AISprite2").GetComponent<MXBorderFade>().StartGlow();
    }

    public enum GameMode
    {
        PlayerVsEnemy,
        PlayerVsPlayer,
        PlayerVsPlayerX4,
        PlayerVsPlayer_Bluetooth
    }

    public class ScorePlayerStruct
    {
        public MxPlayerController Player;
        public int Score;

        public ScorePlayerStruct(MxPlayerController p, int s)
        {
            Player = p;
            Score = s;
        }
    }

    /// <summary>
    /// BitStream.Serialize with ref writes the value when sending and reads into it when receiving,
    /// so both branches keep maxScore matching the peer that owns this view.
    /// </summary>
    void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
    {
        if (stream.isWriting)
        {
            stream.Serialize(ref maxScore);
        }
        else
        {
            stream.Serialize(ref maxScore);
        }
    }
}
