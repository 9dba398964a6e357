/// <summary>
/// Mutable static match settings: rounds per match, pre-fight delay in seconds, shock time.
/// </summary>
public static class GameConsts
{
    public static int roundsCount = 3;
    public static float roundDelay = 2;
    public static float shockTime = 1;
}
