/*
 * Fixed color pairs for status levels. Each subclass passes a background and a text color string
 * to the base, which exposes them read-only.
 */
namespace CapPerformer.Other
{
    public abstract class StatusLevel
    {
        /// <summary>
        /// The colors are plain strings, either named colors or hex such as #B4FFA0 or the
        /// eight-digit #FF007ACC, and this class does not check them.
        /// </summary>
        protected StatusLevel(string backgroundColor, string textColor)
        {
            BackgroundColor = backgroundColor;
            TextColor = textColor;
        }

        public string BackgroundColor { get; }
        public string TextColor { get; }
    }

    public class StatusLevelNormal : StatusLevel
    {
        public StatusLevelNormal() : base("Transparent", "Black")
        {
        }
    }

    public class StatusLevelOk : StatusLevel
    {
        public StatusLevelOk() : base("#B4FFA0", "Black")
        {
        }
    }

    public class StatusLevelWarning : StatusLevel
    {
        public StatusLevelWarning() : base("orange", "Black")
        {
        }
    }

    public class StatusLevelError : StatusLevel
    {
        /// <summary>
        /// Error and Info use white text, and the other levels use black.
        /// </summary>
        public StatusLevelError() : base("red", "White")
        {
        }
    }

    public class StatusLevelInfo : StatusLevel
    {
        public StatusLevelInfo() : base("#FF007ACC", "White")
        {
        }
    }
}
