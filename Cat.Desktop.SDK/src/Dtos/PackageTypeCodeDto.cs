/*
 * Pairs an integer Code with an optional Name.
 */
namespace Cat.Desktop.SDK.Dtos
{
    public class PackageTypeCodeDto
    {
        public int Code { get; set; }

        public string? Name { get; set; }
    }
}
