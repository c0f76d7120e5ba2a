/*
 * Logs a user in through PlayFab with the email and password from two text boxes found two levels
 * up in _Ready. A press awaits the request; an error shows a failure alert, otherwise the result
 * goes to User.Instance and the menu scene loads.
 */
using Godot;
using System.Threading.Tasks;
using PlayFab;
using PlayFab.ClientModels;

public partial class LoginButton : Button
{
	private AuthAlertLabel authAlertLabel;

	public EmailTextbox EmailTextbox { get; set; }
	public PasswordTextbox PasswordTextbox { get; set; }

	public override void _Ready()
	{
		EmailTextbox = GetParent().GetParent().GetNode<EmailTextbox>("EmailTextbox");
		PasswordTextbox = GetParent().GetParent().GetNode<PasswordTextbox>("PasswordTextbox");

		// The async lambda lets the awaited login run from the parameterless Pressed signal.
		this.Pressed += async () => await OnLoginButtonPressed();
	}

	public override void _Process(double delta)
	{
	}

	public async Task OnLoginButtonPressed()
	{
		authAlertLabel = GetNode<AuthAlertLabel>("../../../AuthAlertLabel");
		var request = new LoginWithEmailAddressRequest
		{
			Email = EmailTextbox.Text,
			Password = PasswordTextbox.Text
		};

		var userCredentials = await PlayFabClientAPI.LoginWithEmailAddressAsync(request);

		if (userCredentials.Error != null)
		{
			authAlertLabel.DisplayAlert("Login Failed.");
			GD.Print("Failed to log in");
		}
		else
		{
			User.Instance.PlayFabUserInfo = userCredentials.Result;
			SceneSwitcher.Instance.GotoScene("res://Assets/Scenes/Menue/Menue.tscn");
			GD.Print("Succesfully logged user in and navigated into game");
		}
	}
}
