/*
 * Lists the selectable communication modes; None is zero, while STS and DALRETRO carry explicit
 * values 1 and 10.
 */
namespace Cat.Desktop.SDK.Enums
{
    public enum CommunicationMode
    {
        [System.ComponentModel.Description("Не выбрано")]
        None,
        [System.ComponentModel.Description("D-Sector TS")]
        STS = 1,
        [System.ComponentModel.Description("Sector ВЭД+")]
        DALRETRO = 10
    }
}
