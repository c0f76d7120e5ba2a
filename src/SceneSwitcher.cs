/*
 * A singleton, set in _Ready, that replaces the current scene with the one at a path.
 */
using Godot;

#nullable enable
public partial class SceneSwitcher : Node
{
	public static SceneSwitcher Instance { get; private set; } = null!;

	public override void _Ready()
	{
		Instance = this;
	}

	public void GotoScene(string path)
	{
		GetTree().ChangeSceneToFile(path);
	}
}
