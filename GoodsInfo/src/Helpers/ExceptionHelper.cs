/*
 * Joins the messages of an exception and of each nested inner exception, outermost first and one
 * per line; a null exception gives an empty string.
 */
using System;
using System.Text;

namespace GoodsInfo.Helpers
{
    public static class ExceptionHelper
    {
        public static string GetInnerExceptionString(Exception e)
        {
            if (e == null)
                return "";

            var sb = new StringBuilder();
            sb.AppendLine(e.Message);
            for (Exception ex = e.InnerException; ex != null; ex = ex.InnerException)
            {
                sb.AppendLine(ex.Message);
            }
            return sb.ToString();
        }
    }
}
