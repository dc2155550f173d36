/// <summary>
/// Holds one static flag, which keeps its value across scene loads.
/// </summary>
public class GameStatus
{
    public static bool fromBack;
}
