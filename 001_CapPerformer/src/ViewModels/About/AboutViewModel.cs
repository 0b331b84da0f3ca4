using System;
using System.Diagnostics;
using System.Net.Http;
using System.Reflection;

using AutoUpdaterDotNET;

using GalaSoft.MvvmLight.Command;

using CapPerformer.Properties;
using CapPerformer.ViewModels.Common;

namespace CapPerformer.ViewModels.About
{
    public class AboutViewModel : BaseViewModel
    {
        public AboutViewModel()
        {
            OpenHyperlinkCommand = new RelayCommand<string>(OpenHyperlink);
        }

        /// <summary>
        /// The version is read from the executing assembly's metadata each time the property is
        /// read.
        /// </summary>
        public string ApplicationVersion => $"{Assembly.GetExecutingAssembly().GetName().Version}";

        public string CopyrightInformation => $"© Example Author 2015-{DateTime.Now.Year}";

        public RelayCommand<string> OpenHyperlinkCommand { get; }

        private void OpenHyperlink(string hyperlink) => Process.Start(hyperlink);
    }
}
