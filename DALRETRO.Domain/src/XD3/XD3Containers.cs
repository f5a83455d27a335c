/*
 * Reads container numbers from an XD3 XML element: GetContainerInfo walks the Item children of its
 * ContainerInfo child and turns each into an XD3ContainerInfo.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace DALRETRO.Domain.XD3 {
    public class XD3Containers {
        private readonly XElement element;

        public XD3Containers(XElement element) {
            this.element = element;
        }

        /// <summary>
        /// Returns an empty list when the element or ContainerInfo is missing. An Item without
        /// ContainerNumber still adds an entry whose number stays null, so the count equals the
        /// number of Item elements.
        /// </summary>
        public List<XD3ContainerInfo> GetContainerInfo() {
            List<XD3ContainerInfo> containers = new List<XD3ContainerInfo>();
            if (element != null) {
                var items = element.Element("ContainerInfo");
                if (items != null) {
                    foreach (var containerItem in items.Elements("Item")) {
                        XD3ContainerInfo container = new XD3ContainerInfo();

                        var containerNumber = containerItem.Element("ContainerNumber");
                        if (containerNumber != null) {
                            container.ContainerNumber = containerNumber.Value;
                        }

                        containers.Add(container);

                    }
                }
            }

            return containers;
        }
    }

}
