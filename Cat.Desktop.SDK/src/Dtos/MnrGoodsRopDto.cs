/*
 * Holds a GroupCode and an optional EndDate; both may be null.
 */
using System;

namespace Cat.Desktop.SDK.Dtos
{
    public class MnrGoodsRopDto
    {
        public string? GroupCode { get; set; }

        public DateTime? EndDate { get; set; }
    }
}
