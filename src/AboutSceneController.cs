using UnityEngine;

public class AboutSceneController : SceneController
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Unity reports the Android back button as Escape, so this covers both.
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
