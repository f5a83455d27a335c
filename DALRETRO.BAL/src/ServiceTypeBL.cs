/*
 * Forwards service type operations to a ServiceTypeDL through IServiceType, handing arguments on
 * and returning results unchanged. The instance holds one data-layer reference for its lifetime.
 * List and download filter by search text and branch; the fill method filters by branch alone. No
 * checks or exception handling are added here.
 */
using System.Collections.Generic;
using DALRETRO.Core.Repository;
using DALRETRO.DAL;
using DALRETRO.Core.Entity;
using System.Data;

namespace DALRETRO.BAL
{
    public class ServiceTypeBL
    {

        IServiceType serviceType;
        public ServiceTypeBL()
        {
            // No constructor accepts an IServiceType, so a different implementation requires
            // changing this assignment.
            serviceType = new ServiceTypeDL();
        }

        public bool AddServiceType(ServiceType _ServiceType)
        {
            return serviceType.AddServiceType(_ServiceType);
        }

        public bool UpdateServiceType(ServiceType _ServiceType)
        {
            return serviceType.UpdateServiceType(_ServiceType);
        }

        public ServiceType GetServiceType(int ServiceTypeId)
        {
            return serviceType.GetServiceType(ServiceTypeId);
        }

        public ServiceTypeList GetServiceTypeList(string SearchText, int BranchId)
        {
            return serviceType.GetServiceTypeList(SearchText, BranchId);
        }

        /// <summary>
        /// The parameter named ServiceType shadows the entity type name inside this method;
        /// arguments go on as name, own id, branch, and swapping the ints would compile.
        /// </summary>
        public bool IsUniqueServiceType(string ServiceType, int ServiceTypeId, int BranchId)
        {
            return serviceType.IsUniqueServiceType(ServiceType, ServiceTypeId, BranchId);
        }

        public DataTable ServiceTypeList_Download(string SearchText, int BranchId)
        {
            return serviceType.ServiceTypeList_Download(SearchText, BranchId);
        }

        /// <summary>
        /// Branch-only sequence rather than the ServiceTypeList returned by GetServiceTypeList.
        /// </summary>
        public IEnumerable<ServiceType> FillServiceTypeList(int BranchId)
        {
            return serviceType.FillServiceTypeList(BranchId);
        }

        public bool DeleteServiceType(int ServiceTypeId)
        {
            return serviceType.DeleteServiceType(ServiceTypeId);
        }
    }
}
