using Godot;

#nullable enable
public partial class GameModeManager : Node
{
	/// <summary>
	/// Set only in _Ready; reading it before that gives null.
	/// </summary>
	public static GameModeManager Instance { get; private set; } = null!;

	public enum GameType
	{
		User,
		UserComputer,
		Computer
	}

	/// <summary>
	/// User until a menu button sets it.
	/// </summary>
	public GameType Type { get; set; } = GameType.User;

	public override void _Ready()
	{
		Instance = this;
	}
}
