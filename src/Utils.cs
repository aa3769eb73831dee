/// <summary>
/// Helpers shared by the scripts.
/// </summary>
public class Utils
{
    /// <summary>
    /// The one random source of the game.
    /// </summary>
    public static System.Random r = new System.Random();
}
