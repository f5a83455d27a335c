/*
 * Declares company data access. GetCompany takes no id and returns a single company record, with
 * add, update, delete and a DataTable of company details.
 */
using System;
using DALRETRO.Core.Entity;
using System.Data;

namespace DALRETRO.Core.Repository
{
    public interface ICompany : IDisposable
    {
        bool AddCompany(Company _Company);
        bool UpdateCompany(Company _Company);
        Company GetCompany();
        bool DeleteCompany(int CompanyId);
        DataTable FillCompanyDetails();
    }
}
