using Xamarin.Forms;

namespace CalraNex
{
	/// <summary>
	/// Application entry; the page built here holds all matching state, so a new App starts with no
	/// photos loaded.
	/// </summary>
	public class App : Application
	{
		public App ()
		{
			// The root page of your application
			MainPage = new Page1();

		}

		protected override void OnStart ()
		{
			// Handle when your app starts
		}

		protected override void OnSleep ()
		{
			// Handle when your app sleeps
		}

		protected override void OnResume ()
		{
			// Handle when your app resumes
		}
	}
}
