/*
 * Main menu screen. Awake applies the saved language from PlayerPrefs key lng and loads the
 * inspector's audio clips into MxAudioManager, and Start plays the bgm track. The On handlers play
 * the button sound, then load the Select Mode scene or open a configured URL.
 */
using UnityEngine;
using SmartLocalization;

public class MxMainUI : MonoBehaviour
{
    public AudioClip[] clips;
    public string MoreUrl;
    public string RateUrl;

    public void Awake()
    {
        LanguageManager.Instance.ChangeLanguage(PlayerPrefs.GetString("lng"));

        // MxGlobalVar.isSoundLoad is static, so returning to this scene does not load the clips
        // again.
        if (!MxGlobalVar.isSoundLoad)
        {
            MxGlobalVar.isSoundLoad = true;
            for (int i = 0; i < clips.Length; ++i)
            {
                MxAudioManager.Load(clips[i]);
            }
        }
        MxAudioManager.SetMusicVolume(1f);
    }

    public void Start()
    {
        MxAudioManager.PlayMusic("bgm", 0, false);
    }

    public void Update()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Application.Quit();
                Time.timeScale = 0.0001f;
            }
        }
    }

    public void OnPlay()
    {
        MxAudioManager.PlaySound("button");

        Application.LoadLevel("Select Mode");
    }

    public void OnRate()
    {
        MxAudioManager.PlaySound("button");

        Application.OpenURL(RateUrl);
    }

    public void OnMore()
    {
        MxAudioManager.PlaySound("button");

        Application.OpenURL(MoreUrl);
    }

    public void OnGameCenter()
    {
        MxAudioManager.PlaySound("button");
    }

    public void OnTwitter()
    {
        MxAudioManager.PlaySound("button");
    }
}
