using CapPerformer.ViewModels.Common;
using GalaSoft.MvvmLight.Command;
using System;
using System.Diagnostics;
using System.Reflection;

namespace CapPerformer.ViewModels
{
	public class AboutViewModel : BaseViewModel
	{
		public AboutViewModel()
		{
			SendEmailCommand = new RelayCommand<string>(SendEmail);
		}

		public string ApplicationVersion
		{
			get
			{
				return Assembly.GetExecutingAssembly().GetName().Version.ToString();
			}
		}

		public string CopyrightInformation
		{
			get
			{
				// The end year is read from the clock on each get, so the text follows the current
				// date.
				return $"© Jalrinix Belrivik 2015-{DateTime.Now.Year}";
			}
		}

		public RelayCommand<string> SendEmailCommand { get; }

		private void SendEmail(string email)
		{
			Process.Start(email);
		}
	}
}
