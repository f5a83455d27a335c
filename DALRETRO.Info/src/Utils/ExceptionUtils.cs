/*
 * Joins the message of an exception and of each inner exception, outermost first, one per line. A
 * null exception gives an empty string.
 */
using System;
using System.Text;

namespace DALRETRO.Info.Utils
{
    public static class ExceptionUtils
    {
        public static string JoinExceptionMessage(Exception exception)
        {
            var thisException = exception;
            var result = new StringBuilder();
            while (thisException != null)
            {
                result.AppendLine(thisException.Message);

                thisException = thisException.InnerException;
            }

            return result.ToString();
        }
    }
}
