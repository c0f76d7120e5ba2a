using Godot;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;

public partial class LogoutButton : Button
{
	// Called when the node enters the scene tree for the first time.
	public override void _Ready()
	{
		this.Pressed += LogoutUser;
	}

	// Called every frame. 'delta' is the elapsed time since the previous frame.
	public override void _Process(double delta)
	{
	}

	public void LogoutUser()
	{
		// Clears the stored session before leaving, so the login page starts without the previous
		// player's credentials.
		PlayFabClientAPI.ForgetAllCredentials();
		SceneSwitcher.Instance.GotoScene("res://Assets/Scenes/Auth/LoginSignupPage.tscn");
		GD.Print("User logged out successfully and redirected to login.");
	}
}
