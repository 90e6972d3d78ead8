/*
 * Holds the string constants for the sign-in page, from the heading and credential labels to the
 * password reminder and the invite request.
 */
namespace BlazorSharedUI.Resources.Pages;
public class LoginKeys
{
    public const string SignIn = "Sign in";
    public const string SignInToAccess = "Sign in to access";
    public const string Login = "Login";
    public const string Password = "Password";
    public const string RememberMe = "Remember me";
    public const string ForgotPassword = "Forgot password?";

    public const string DontHaveAnAccount = "Dont have an account";
    public const string RequestInvite = "Request an invite.";
}
