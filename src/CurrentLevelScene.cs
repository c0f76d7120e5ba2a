/*
 * A label that names the current level: ShowLevel(2) makes it read "Level 2".
 */
using Godot;

public partial class CurrentLevelScene : Label
{
	public void ShowLevel(int level)
	{
		Text = "Level " + level;
	}
}
