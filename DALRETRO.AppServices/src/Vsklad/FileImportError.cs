using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace DALRETRO.AppServices.Vsklad
{
    /// <summary>
    /// One line of the "load results" window: what kind of problem, a title and the details.
    /// </summary>
    public class FileImportError
    {
        /// <summary>
        /// Deepest level of inner exceptions written to the details.
        /// </summary>
        private const int MaxExceptionDepth = 10;

        public FileImportError(FileImportErrorType type, string title, string details)
        {
            Type = type;
            Title = title ?? string.Empty;
            Details = details ?? string.Empty;
        }

        public FileImportError(FileImportErrorType type, string title, Exception exception)
            : this(type, title, JoinMessages(exception))
        {
            Exception = exception;
        }

        public FileImportErrorType Type { get; private set; }

        public string TypeDisplayName
        {
            get
            {
                FieldInfo field = typeof(FileImportErrorType).GetField(Type.ToString());
                var attribute = field == null ? null : field.GetCustomAttribute<DescriptionAttribute>();
                return attribute == null ? Type.ToString() : attribute.Description;
            }
        }

        public string Title { get; private set; }

        public string Details { get; private set; }

        public Exception Exception { get; private set; }

        /// <summary>
        /// Messages of the exception and its inner exceptions, outer first, joined by " -> ".
        /// </summary>
        public static string JoinMessages(Exception exception)
        {
            var messages = new List<string>();
            for (Exception e = exception; e != null && messages.Count < MaxExceptionDepth; e = e.InnerException)
            {
                messages.Add(e.Message);
            }
            return string.Join(" -> ", messages);
        }
    }
}
