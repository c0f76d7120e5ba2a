using Godot;
using PlayFab.ClientModels;

#nullable enable
public partial class User : Node
{
	/// <summary>
	/// Set only in _Ready; reading it before that gives null.
	/// </summary>
	public static User Instance { get; private set; } = null!;

	/// <summary>
	/// The result of the latest successful login; null until then.
	/// </summary>
	public LoginResult? PlayFabUserInfo { get; set; }

	public override void _Ready()
	{
		Instance = this;
	}
}
