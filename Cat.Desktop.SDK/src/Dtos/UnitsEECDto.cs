/*
 * Unit record with a Guid Id, many optional code, name and symbol strings, two int fields
 * CategoryId and ElCopySectorAttribute, and BeginDate with a nullable EndDate.
 */
using System;

namespace Cat.Desktop.SDK.Dtos
{
    public class UnitsEECDto
    {
        public Guid Id { get; set; }

        public string? Code { get; set; }

        public string? CodeGlobal { get; set; }

        public string? CodeMK00297 { get; set; }

        public string? ShortNames { get; set; }

        public string? Name { get; set; }

        public string? NameEng { get; set; }

        public string? FormalSymbolEng { get; set; }

        public string? FormalSymbolRus { get; set; }

        public string? Note { get; set; }

        /// <summary>
        /// An int like UnitsEECCategoriesDto.Id, while this class's own Id is a Guid.
        /// </summary>
        public int CategoryId { get; set; }

        public int ElCopySectorAttribute { get; set; }

        public string? ShortName2Base { get; set; }

        public string? ShortName { get; set; }

        public string? ShortName2 { get; set; }

        public DateTime BeginDate { get; set; }

        public DateTime? EndDate { get; set; }
    }
}
