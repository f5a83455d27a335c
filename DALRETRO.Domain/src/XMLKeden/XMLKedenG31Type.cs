/*
 * Four G31 kinds; implicit numbering runs from Goody 0 through Empty 3.
 */
namespace DALRETRO.Domain.XMLKeden
{
    public enum XMLKedenG31Type
    {
        Goody, Auto, Both, Empty
    }
}
