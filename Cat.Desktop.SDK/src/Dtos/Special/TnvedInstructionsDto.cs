/*
 * Holds an IsWarning flag with optional Category and Information text.
 */
namespace Cat.Desktop.SDK.Dtos.Special
{
    public class TnvedInstructionsDto
    {
        public bool IsWarning { get; set; }

        public string? Category { get; set; }

        public string? Information { get; set; }    
    }
}
