namespace ZennoRio.Tests
{
	/// <summary>Steps a person takes on the sign-in screens.</summary>
	static class Accounts
	{
		/// <summary>From the sign-in screen: creates an account and waits for the main screen.</summary>
		public static void Create(Phone phone, string email, string password)
		{
			phone.Send("tap btnCreateAccount");
			phone.Send("type txtEmail " + email);
			phone.Send("type txtPassword " + password);
			phone.Send("type txtFirstName Ann");
			phone.Send("type txtLastName Field");
			phone.Send("row lstUserType 0 0");
			phone.Send("row lstCountry 2 8");
			phone.Send("tap btnRegister");
			phone.WaitFor("== MainActivity");
		}
	}
}
