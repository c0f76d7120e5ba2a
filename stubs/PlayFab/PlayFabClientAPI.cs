// Stand-in for the PlayFab sign-in service's client API. Accounts live in memory for the life of
// the process; nothing leaves this machine.
using System.Collections.Generic;
using System.Threading.Tasks;
using PlayFab.ClientModels;

namespace PlayFab
{
	public static class PlayFabClientAPI
	{
		private static readonly Dictionary<string, string> passwords = new();
		private static string signedInEmail;

		/// <summary>
		/// RequireBothUsernameAndEmail is never read here, unlike the real service, which then also
		/// demands a username.
		/// </summary>
		public static Task<PlayFabResult<RegisterPlayFabUserResult>> RegisterPlayFabUserAsync(RegisterPlayFabUserRequest request)
		{
			if (string.IsNullOrEmpty(request.Email) || string.IsNullOrEmpty(request.Password))
			{
				return Answer<RegisterPlayFabUserResult>(null, "Email and password are required.");
			}
			if (!passwords.TryAdd(request.Email, request.Password))
			{
				return Answer<RegisterPlayFabUserResult>(null, "Email address not available.");
			}
			return Answer(new RegisterPlayFabUserResult(), null);
		}

		public static Task<PlayFabResult<LoginResult>> LoginWithEmailAddressAsync(LoginWithEmailAddressRequest request)
		{
			if (request.Email == null || !passwords.TryGetValue(request.Email, out var password) || password != request.Password)
			{
				return Answer<LoginResult>(null, "Invalid email address or password.");
			}
			signedInEmail = request.Email;
			return Answer(new LoginResult(), null);
		}

		public static void ForgetAllCredentials() => signedInEmail = null;

		public static bool IsClientLoggedIn() => signedInEmail != null;

		/// <summary>
		/// Each answer is a task that has already finished, unlike the real service's network
		/// calls.
		/// </summary>
		private static Task<PlayFabResult<T>> Answer<T>(T result, string error) where T : class =>
			Task.FromResult(new PlayFabResult<T> { Result = result, Error = error == null ? null : new PlayFabError { ErrorMessage = error } });
	}

	public class PlayFabResult<T> where T : class
	{
		public T Result { get; set; }
		public PlayFabError Error { get; set; }
	}

	public class PlayFabError
	{
		public string ErrorMessage { get; set; }
	}
}

// The scripts' using lines need this namespace; nothing in it is called.
namespace PlayFab.Json
{
}
