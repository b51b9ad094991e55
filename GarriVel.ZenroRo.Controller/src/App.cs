using System;
using System.Windows;
using System.Windows.Threading;
using GarriVel.ZenroRo.Domain;
using GarriVel.ZenroRo.Domain.impl;

namespace GarriVel.ZenroRo.Controller
{
	public class App : Application
	{
		public App()
		{
			DispatcherUnhandledException += onUnhandledException;
		}
		
		void onUnhandledException(object sender,DispatcherUnhandledExceptionEventArgs e)
		{
			// Marking the error handled keeps the dispatcher running, so the message box replaces
			// a crash.
			e.Handled=true;
			MessageBox.Show(e.Exception.Message);
		}
		
		void start(object sender,StartupEventArgs args)
		{
			// Only Windows 7 gets the main window. Elsewhere the program ends: with no window ever
			// opened, the default shutdown on the last window's close never comes.
			if(SysInfoAPI.OS!=OS.Windows7)
			{
				Shutdown();
				return;
			}
			MainWindow=new Main();
			MainWindow.Show();
		}
		
		public void InitializeComponent()
		{
			this.Startup+=new StartupEventHandler(start);
		}
		[STAThread]public static void Main()
		{
			App application=new App();
			// Startup must be subscribed before Run raises it.
			application.InitializeComponent();
			application.Run();
		}
	}
}
