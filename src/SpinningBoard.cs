/*
 * Shows a spinning board with loading and title text as a splash screen, then after three seconds
 * asks SceneSwitcher to load the menu scene.
 */
using Godot;

public partial class SpinningBoard : MeshInstance3D
{
	/// <summary>
	/// Radians per second; the negative sign turns the board clockwise seen from above.
	/// </summary>
	private float rotationSpeed = -1.6f;
	private Label loadingLabel;
	private Label titleLabel;
	private float timer = 0f;

	public override void _Ready()
	{
		loadingLabel = GetNode<Label>("../Label");
		titleLabel = GetNode<Label>("../Label2");
		loadingLabel.Text = "Loading...";
		titleLabel.Text = "Number Game";
	}

    public override void _Process(double delta)
    {
		rotateObject(delta);
		timer += (float)delta;
		if (timer >= 3)
		{
			SceneSwitcher.Instance.GotoScene("res://Assets/Scenes/Menue/Menue.tscn");
		}
    }

    private void rotateObject(double delta)
    {
		// Rotate the object around the Y-axis
        Transform = this.Transform.Rotated(Godot.Vector3.Up, rotationSpeed * (float)delta);
    }
}
