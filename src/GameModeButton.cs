/*
 * When pressed, stores its exported game type in GameModeManager.Instance, then has SceneSwitcher
 * open the game scene.
 */
using Godot;

public partial class GameModeButton : Button
{
	[Export] public GameModeManager.GameType Type { get; set; }

	public override void _Ready()
	{
		Pressed += StartGame;
	}

	public void StartGame()
	{
		GameModeManager.Instance.Type = Type;
		SceneSwitcher.Instance.GotoScene("res://Assets/Scenes/Game/Game.tscn");
	}
}
