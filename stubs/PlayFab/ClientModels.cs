// Stand-in for the PlayFab sign-in service's request and result classes.
namespace PlayFab.ClientModels
{
	public class RegisterPlayFabUserRequest
	{
		public string Email { get; set; }
		public string Password { get; set; }
		public bool RequireBothUsernameAndEmail { get; set; }
	}

	public class LoginWithEmailAddressRequest
	{
		public string Email { get; set; }
		public string Password { get; set; }
	}

	public class RegisterPlayFabUserResult
	{
	}

	public class LoginResult
	{
	}
}
