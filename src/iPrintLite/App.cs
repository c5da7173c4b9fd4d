/*
 * WPF application class: after base startup it creates an ApplicationController and calls Run;
 * exit only defers to the base class.
 */
namespace iPrintLite
{
	public partial class App : global::System.Windows.Application
	{
		#region Constructors and Methods

		public App()
		{
		}
		protected override void OnStartup(global::System.Windows.StartupEventArgs e)
		{
		base.OnStartup(e);
		// Created after base.OnStartup, so Startup event handlers have already run.
		global::iPrintLite.ApplicationController appCtlObj=new global::iPrintLite.ApplicationController();
		appCtlObj.Run();
		}

		protected override void OnExit(global::System.Windows.ExitEventArgs e)
		{
		base.OnExit(e);
		}
		#endregion Constructors and Methods
	}
}
