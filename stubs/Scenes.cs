// Stand-in for what project.godot and the .tscn scene files would hold: the autoloads, the main
// scene and the node trees that the scripts look up, registered by their res:// paths.
using System;
using Godot;

public static class Scenes
{
	public const string MainScene = "res://Assets/Scenes/Loading/Loading.tscn";

	/// <summary>
	/// What the engine does with project.godot at start: autoloads first, then the main scene.
	/// </summary>
	public static void Start(SceneTree tree)
	{
		Register(MainScene, Loading);
		Register("res://Assets/Scenes/Menue/Menue.tscn", Menue);
		Register("res://Assets/Scenes/Auth/LoginSignupPage.tscn", LoginSignupPage);
		Register("res://Assets/Scenes/Game/Game.tscn", Game);
		foreach (var autoload in new Node[] { new SceneSwitcher(), new GameModeManager(), new User(), new Ai() })
		{
			autoload.Name = autoload.GetType().Name;
			tree.Root.AddChild(autoload);
		}
		// Godot adds the main scene during startup; here it is only queued, so CurrentScene stays
		// null until the first Process.
		tree.ChangeSceneToFile(MainScene);
	}

	private static void Register(string path, Func<Node> build) => ResourceLoader.Resources[path] = new PackedScene(build);

	private static T Named<T>(string name, params Node[] children) where T : Node, new()
	{
		var node = new T { Name = name };
		foreach (var child in children)
		{
			node.AddChild(child);
		}
		return node;
	}

	private static Node Loading() =>
		Named<Node3D>("Loading", Named<SpinningBoard>("SpinningBoard"), Named<Label>("Label"), Named<Label>("Label2"));

	private static Node Menue()
	{
		var menue = Named<Control>("Menue", Named<LogoutButton>("LogoutButton"));
		foreach (GameModeManager.GameType type in Enum.GetValues<GameModeManager.GameType>())
		{
			var button = Named<GameModeButton>(type + "Button");
			button.Set("Type", type);
			menue.AddChild(button);
		}
		return menue;
	}

	private static Node LoginSignupPage() =>
		Named<Control>("LoginSignupPage", Named<AuthAlertLabel>("AuthAlertLabel"),
			Named<VBoxContainer>("Form", Named<EmailTextbox>("EmailTextbox"), Named<PasswordTextbox>("PasswordTextbox"),
				Named<BoxContainer>("Buttons", Named<LoginButton>("LoginButton"), Named<SignupButton>("SignupButton"))));

	private static Node Game()
	{
		var board = Named<Board>("Board");
		for (int row = 0; row < 7; row++)
		{
			var squares = Named<VBoxContainer>("Row" + (row + 1));
			for (int col = 0; col < 7; col++)
			{
				squares.AddChild(Named<Square>("Square" + (row * 7 + col + 1)));
			}
			board.AddChild(squares);
		}
		var currentLevel = Named<CurrentLevelScene>("CurrentLevelScene");
		var gameOverAnimation = Named<AnimationPlayer>("GameOverAnimation");
		var computerTurnLabel = Named<Label>("ComputerTurnLabel");
		computerTurnLabel.Text = "Computer's turn";
		var turnControl = Named<TurnControl>("TurnControl", computerTurnLabel);
		board.Set("gameOverAnimation", gameOverAnimation);
		board.Set("currentLevelScene", currentLevel);
		turnControl.Set("ComputerTurnLabel", computerTurnLabel);
		return Named<Control>("Game", board, currentLevel, gameOverAnimation, Named<InGameAlertLabel>("InGameAlertLabel"),
			Named<Control>("Hud", turnControl));
	}
}
