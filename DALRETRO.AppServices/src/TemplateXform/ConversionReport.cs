using System;
using System.Collections.Generic;
using System.Linq;

namespace TemplateXform
{
    public enum ConversionIssueKind
    {
        /// <summary>The tag is not known to the template.</summary>
        Unrecognized,
        /// <summary>The tag is known to the template but nothing in this document took its value.</summary>
        Unbound,
        /// <summary>A value could not be converted.</summary>
        Error
    }

    /// <summary>
    /// One problem found while a document was converted. Repeats of a tag on the same path are
    /// counted in one issue.
    /// </summary>
    public class ConversionIssue
    {
        public ConversionIssue()
        {
            Count = 1;
        }

        public ConversionIssueKind Kind { get; set; }

        /// <summary>Tag name with its prefix, for example "csdo:AddressKindCode".</summary>
        public string Name { get; set; }

        /// <summary>Path from the declaration; a repeated element is written with [*].</summary>
        public string Path { get; set; }

        /// <summary>Value of the first occurrence.</summary>
        public string Value { get; set; }

        /// <summary>What the template says about the tag.</summary>
        public string Comment { get; set; }

        public int Count { get; set; }

        public Exception Exception { get; set; }
    }

    /// <summary>
    /// Structured report of the tags a conversion did not recognise or did not use.
    /// </summary>
    public class ConversionReport
    {
        public ConversionReport()
        {
            Issues = new List<ConversionIssue>();
        }

        public List<ConversionIssue> Issues { get; private set; }

        /// <summary>
        /// Adds an issue, or counts it on the issue of the same kind and path.
        /// </summary>
        public void Add(ConversionIssueKind kind, string name, string path, string value, string comment)
        {
            ConversionIssue issue = Issues.FirstOrDefault(i => i.Kind == kind && i.Path == path);
            if (issue != null)
            {
                issue.Count++;
                return;
            }
            Issues.Add(new ConversionIssue { Kind = kind, Name = name, Path = path, Value = value, Comment = comment });
        }

        public void AddError(string name, string path, Exception exception)
        {
            Issues.Add(new ConversionIssue { Kind = ConversionIssueKind.Error, Name = name, Path = path, Exception = exception });
        }
    }
}
