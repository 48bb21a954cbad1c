
/// <summary>
/// Constants shared by the whole application.
/// </summary>
public static class QGlobalConstants
{
    /// <summary>
    /// The game server's entry point. Calls append Wparam.METHOD and the method name, e.g.
    /// SERVER_URL + Wparam.METHOD + Wparam.map_save.
    /// </summary>
    public const string SERVER_URL = "https://api.gameserver.example/API-V3/rest.php";
}
