/// <summary>
/// The scenes that the game's scenes go to, by their names.
/// </summary>
public enum SceneType
{
    MainMenu
}
