using System;
using System.Text;

namespace DALRETRO.AppServices.TnvedInfo.VtoExemptions
{
    /// <summary>
    /// The text shown when a TN VED information search fails.
    /// </summary>
    public static class ExceptionHelper
    {
        /// <summary>
        /// The messages of the exception and its inner exceptions, outermost first, one a line;
        /// an empty string for null.
        /// </summary>
        public static string GetFullExceptionMessage(Exception exception)
        {
            var text = new StringBuilder();
            for (var e = exception; e != null; e = e.InnerException)
            {
                if (text.Length > 0)
                    text.AppendLine();
                text.Append(e.Message);
            }
            return text.ToString();
        }
    }
}
