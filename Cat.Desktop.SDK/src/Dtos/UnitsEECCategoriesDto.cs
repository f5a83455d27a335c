/*
 * Pairs an int Id with a Name; UnitsEECDto.CategoryId has the same int type.
 */
namespace Cat.Desktop.SDK.Dtos
{
    public class UnitsEECCategoriesDto
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
