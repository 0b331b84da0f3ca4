/*
 * Holds the message and colours shown in the status bar at the bottom of the window. SetNewMessage
 * replaces the message and level and, by default, starts a timer that later clears the message and
 * returns to the normal level. The helper methods only pick the level. Changing StatusLevel pushes
 * its colours into the bound colour properties.
 */
using System;
using System.Timers;

using CapPerformer.Other;

namespace CapPerformer.ViewModels.Common
{
    public class BottomStatusInformation : BaseViewModel
    {
        private StatusLevel _statusLevel;
        private string _backgroundColor;
        private string _message;
        private string _textColor; 

        const int DefaultTime = 5000;
        private Timer stsStrpTimer;

        private StatusLevel StatusLevel
        {
            get => _statusLevel ?? (_statusLevel = new StatusLevelNormal());
            set
            {
                Set(() => StatusLevel, ref _statusLevel, value);
                BackgroundColor = value.BackgroundColor;
                TextColor = value.TextColor;
            }
        }

        public string BackgroundColor
        {
            get => _backgroundColor ?? (_backgroundColor = StatusLevel.BackgroundColor);
            set => Set(() => BackgroundColor, ref _backgroundColor, value);
        }

        public string Message
        {
            get => _message ?? (_message = string.Empty);
            set => Set(() => Message, ref _message, value);
        }

        public string TextColor
        {
            get => _textColor ?? (_textColor = StatusLevel.TextColor);
            set => Set(() => TextColor, ref _textColor, value);
        }

        public void SetNewMessage(string message, StatusLevel level, int? time = DefaultTime)
        {
            // Stopping the previous timer keeps an older message's countdown from clearing this
            // newer message.
            stsStrpTimer?.Stop();

            Message = message;
            StatusLevel = level;

            
            // A null time keeps the message until the next call; the default of 5000 clears it
            // after five seconds.
            if (time.HasValue)
            {
                stsStrpTimer = new Timer(Convert.ToDouble(time));
                // Elapsed runs on a thread-pool thread, and the timer stops itself at its first
                // tick.
                stsStrpTimer.Elapsed += (s, e) =>
                {
                    stsStrpTimer.Stop();
                    Message = string.Empty;
                    StatusLevel = new StatusLevelNormal();
                };
                stsStrpTimer.Start();
            }
        }

        public void Error(string message, int? time = DefaultTime) => SetNewMessage(message, new StatusLevelError(), time);
        public void Ok(string message, int? time = DefaultTime) => SetNewMessage(message, new StatusLevelOk(), time);
        public void Info(string message, int? time = DefaultTime) => SetNewMessage(message, new StatusLevelInfo(), time);
        public void Warning(string message, int? time = DefaultTime) => SetNewMessage(message, new StatusLevelWarning(), time);
        public void Normal(string message, int? time = DefaultTime) => SetNewMessage(message, new StatusLevelNormal(), time);
    }
}
