/*
 * Registers a PlayFab account from the email and password fields on each press, then reports the
 * outcome in an alert label and in the log.
 */
using Godot;
using PlayFab;
using PlayFab.ClientModels;
using System;
using System.Threading.Tasks;

public partial class SignupButton : Button
{
	AuthAlertLabel authAlertLabel;
	public EmailTextbox EmailTextbox { get; set; }

	public PasswordTextbox PasswordTextbox { get; set; }

	public override void _Ready()
	{
		// Both textboxes are children of the grandparent node and are found once here, so presses
		// depend on _Ready having run.
		EmailTextbox = GetParent().GetParent().GetNode<EmailTextbox>("EmailTextbox");
		PasswordTextbox = GetParent().GetParent().GetNode<PasswordTextbox>("PasswordTextbox");

		Pressed += async () => await OnSignupButtonPressed();
	}
	public override void _Process(double delta)
	{
	}
	public async Task OnSignupButtonPressed()
	{
		// The path is relative to the grandparent, so the label is that node's sibling.
		authAlertLabel = GetParent().GetParent().GetNode<AuthAlertLabel>("../AuthAlertLabel");

		var request = new RegisterPlayFabUserRequest
		{
			Email = EmailTextbox.Text,
			Password = PasswordTextbox.Text,
			RequireBothUsernameAndEmail = false
		};

		var result = await PlayFabClientAPI.RegisterPlayFabUserAsync(request);

		// Every error gets the same alert text; only the log shows PlayFab's reason.
		if (result.Error != null)
		{
			authAlertLabel.DisplayAlert("Signup Failed: Email address not available.");

			GD.Print("Could not create user because " + result.Error.ErrorMessage);
		}
		else
		{
			authAlertLabel.DisplayAlert("Signup Successfull!");

			GD.Print("Succesfully created user");
		}
	}
}
