/// <summary>
/// The player's social account state.
/// </summary>
public class AccountManager
{
	public static bool IsFbAuthentificated;
	public static string FacebookUserName = string.Empty;
}
