/*
 * Holds one container number read from an XD3 container item.
 */
namespace DALRETRO.Domain.XD3 {
    public class XD3ContainerInfo {
        public string ContainerNumber { get; set; }
    }
}
