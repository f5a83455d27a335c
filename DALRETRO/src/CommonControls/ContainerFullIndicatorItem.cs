/*
 * Holds one fullness choice: its bool value, its code, and a display title built as "code — name",
 * for example "1 — весь контейнер".
 */
namespace DALRETRO.CommonControls
{
    public class ContainerFullIndicatorItem
    {
        public ContainerFullIndicatorItem(bool value, string code, string name)
        {
            Value = value;
            Code = code;
            Title = code + " — " + name;
        }

        public bool Value { get; }

        public string Code { get; }

        public string Title { get; }
    }
}
