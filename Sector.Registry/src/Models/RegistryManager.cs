/*
 * Creates a RegistryLogic for each of the four registry families. Each call pairs a registry type
 * with its matching remain and turnover types, as StockContext's entity sets do, and returns a new
 * instance.
 */
using System.Data.Entity;
using Sector.Registry.Data;

namespace Sector.Registry.Models
{
    public class RegistryManager
    {
        public RegistryLogic<PartRegistry, PartRemain, PartTurnover> CreatePartRegistry() =>
            new RegistryLogic<PartRegistry, PartRemain, PartTurnover>();
        public RegistryLogic<DetailPartRegistry, DetailPartRemain, DetailPartTurnover> CreateDetailPartRegistry() =>
            new RegistryLogic<DetailPartRegistry, DetailPartRemain, DetailPartTurnover>();
        public RegistryLogic<FSPartRegistry, FSPartRemain, FSPartTurnover> CreateFSPartRegistry() =>
            new RegistryLogic<FSPartRegistry, FSPartRemain, FSPartTurnover>();
        public RegistryLogic<CSPartRegistry, CSPartRemain, CSPartTurnover> CreateCSPartRegistry() =>
            new RegistryLogic<CSPartRegistry, CSPartRemain, CSPartTurnover>();
    }
}
