/*
 * Implements ITnvedDescription with TreeName, Name and CData strings; TnvedDto inherits all three.
 */
namespace Cat.Desktop.SDK.Dtos
{
    public class TnvedDescriptionDto: ITnvedDescription
    {
        public string TreeName { get; set; }

        public string Name { get; set; }

        public string CData { get; set; }
    }
}
