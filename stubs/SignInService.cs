// Stand-in for the sign-in service (a sign-in service is not rebuilt here): its plainest answer
// signs in the user of this machine.
namespace Manuscript2
{
	internal static class SignInService
	{
		internal static string SignIn()
		{
			return System.Environment.UserName;
		}
	}
}
