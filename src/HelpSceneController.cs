/*
 * Sets up the help screen for the running platform: it shows the platform name and removes the
 * on-screen controls unless running on iPhone, Android or in the editor, also removing the
 * desktop-only controls on WebGL; Escape or GoMainMenu plays a click and loads the main menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelpSceneController : SceneController
{
    public GameObject onScreenControls;
    public GameObject onlyDesktopControls;
    public UnityEngine.UI.Text platformText;

    void OnEnable()
    {
        RuntimePlatform rplatform = Application.platform;
        // The editor counts as mobile here, so the on-screen controls are kept when running in the
        // editor.
        bool mobilePlatform = rplatform == RuntimePlatform.IPhonePlayer || rplatform == RuntimePlatform.Android || Application.isEditor;

        platformText.text = rplatform.ToString();

        if (!mobilePlatform)
        {
            if (onScreenControls.gameObject != null) DestroyImmediate(onScreenControls);
            if (Application.platform == RuntimePlatform.WebGLPlayer && onlyDesktopControls.gameObject != null) DestroyImmediate(onlyDesktopControls);
        }
    }

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            GoMainMenu();
        }
    }

    public void GoMainMenu()
    {
        SoundManager.Click();
        LoadScene(SceneType.MainMenu);
    }
}
