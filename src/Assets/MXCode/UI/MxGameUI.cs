/*
 * In-game overlay tied to the MxGame on Main Camera: its pause, menu, resume and replay buttons
 * call into MxGame and toggle the title sprites and buttons. In Bluetooth mode, pause, resume and
 * replay are mirrored to the other peer through networkView RPCs. MxGame.GameState checks stop
 * those calls from bouncing back and forth. OnResult, called by MxGame.GameOver, shows the win or
 * lose title from the final scores.
 */
using UnityEngine;

public class MxGameUI : MonoBehaviour
{
	private MxButton m_btnPause;
    private MxButton m_btnMenu;
    private MxButton m_btnResume;
    private MxButton m_btnReplay;
	
    private GameObject goTitlePause;
    private GameObject goTitleWin;
    private GameObject goTitleLose;
    private MxGame m_scriptGame;

    public void Awake()
    {
        m_btnPause = GameObject.Find("BtnPause").GetComponent<MxButton>();
        m_btnMenu = GameObject.Find("BtnMenu").GetComponent<MxButton>();
        m_btnResume = GameObject.Find("BtnResume").GetComponent<MxButton>();
        m_btnReplay = GameObject.Find("BtnReplay").GetComponent<MxButton>();

        goTitlePause = GameObject.Find("TitlePause");
        goTitleWin = GameObject.Find("TitleWin");
        goTitleLose = GameObject.Find("TitleLose");

        m_scriptGame = GameObject.Find("Main Camera").GetComponent<MxGame>();
    }

    public void Start()
    {
        m_btnPause.AddClickEvent(OnPause);
        m_btnMenu.AddClickEvent(OnMenu);
        m_btnResume.AddClickEvent(OnResume);
        m_btnReplay.AddClickEvent(OnReplay);

        ShowPauseUI(false);
        ShowResultUI(false);
    }

    public void Update()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                OnPause(null);
            }
        }
    }

    public void ShowPauseUI(bool p_show)
    {
        goTitlePause.SetActive(p_show);

        m_btnMenu.gameObject.SetActive(p_show);
        m_btnResume.gameObject.SetActive(p_show);
    }

    public void ShowResultUI(bool p_show)
    {
        m_btnMenu.gameObject.SetActive(p_show);
        m_btnReplay.gameObject.SetActive(p_show);

        // Hiding clears both titles; showing leaves the choice of title to OnResult.
        if(!p_show)
        {
            goTitleLose.SetActive(false);
            goTitleWin.SetActive(false);
        }
    }

    public void OnResult()
    {
        ShowResultUI(true);
        // Ties fall to the else branch, so 7 to 7 shows win except on a Bluetooth client. On a
        // Bluetooth client the titles are swapped, so each peer sees the opposite result from the
        // same scores.
        if (m_scriptGame.ScoreAI > m_scriptGame.ScorePlayer)
        {
            if(m_scriptGame.Mode == MxGame.GameMode.PlayerVsPlayer_Bluetooth && Network.isClient){
                goTitleLose.SetActive(false);
                goTitleWin.SetActive(true);
            }else{
                goTitleLose.SetActive(true);
                goTitleWin.SetActive(false);
            }
        }
        else
        {
            if(m_scriptGame.Mode == MxGame.GameMode.PlayerVsPlayer_Bluetooth && Network.isClient){
                goTitleLose.SetActive(true);
                goTitleWin.SetActive(false);
            }else{
                goTitleLose.SetActive(false);
                goTitleWin.SetActive(true);
            }
        }
    }

    [RPC]
    public void OnPauseRPC()
    {
        Debug.Log("OnPauseRPC()");
        OnPause(null);
    }

    public void OnPause(MxButton btn)
    {
        // Sent only while in play. PauseGame then sets state 1, so when the other peer's echo
        // arrives, this side neither sends again nor pauses twice.
        if(m_scriptGame.Mode == MxGame.GameMode.PlayerVsPlayer_Bluetooth && m_scriptGame.GameState == 0){
            networkView.RPC("OnPauseRPC",RPCMode.Others);
        }
        MxAudioManager.PlaySound("button");
        ShowPauseUI(true);
        if(m_scriptGame.GameState == 0)
        {
            m_scriptGame.PauseGame();
        }
    }

    public void OnMenu(MxButton btn)
    {
        MxAudioManager.PlaySound("button");
        // Networking is shut down through MxBluetooth before leaving, and only if a connection is
        // active.
        MxBluetooth mxblu = FindObjectOfType<MxBluetooth>();
        if(mxblu){
            if(Network.isClient || Network.isServer){
                mxblu.StopServer();
            }
        }
        Application.LoadLevel("MainMenu");
    }

    [RPC]
    public void OnResumeRPC()
    {
        Debug.Log("OnResumeRPC()");
        // OnResume also sends this call to the other side. After ResumeGame the state here is -1,
        // so that echo is ignored.
        if(m_scriptGame.GameState == 1){
            OnResume(null);
        }
    }

    public void OnResume(MxButton btn)
    {
        if(m_scriptGame.Mode == MxGame.GameMode.PlayerVsPlayer_Bluetooth){
            networkView.RPC("OnResumeRPC",RPCMode.Others);
        }
        MxAudioManager.PlaySound("button");
        m_scriptGame.ResumeGame();
        ShowPauseUI(false);
    }

    [RPC]
    public void OnReplayRPC()
    {
        MxAudioManager.PlaySound("button");
        ShowResultUI(false);
    }

    public void OnReplay(MxButton btn)
    {
        // RPCMode.All runs both calls on this peer as well as the other, so neither is called
        // directly here.
        if(m_scriptGame.Mode == MxGame.GameMode.PlayerVsPlayer_Bluetooth)
        {
            networkView.RPC("OnReplayRPC",RPCMode.All);
            m_scriptGame.networkView.RPC("ReplayGame",RPCMode.All);
        }
        else
        {
            OnReplayRPC();
            m_scriptGame.ReplayGame();
        }
    }
}
