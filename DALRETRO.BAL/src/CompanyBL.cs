/*
 * Forwards company operations to a CompanyDL created for each CompanyBL instance, returning each
 * ICompany result unchanged.
 */
using DALRETRO.Core.Entity;
using DALRETRO.Core.Repository;
using DALRETRO.DAL;

namespace DALRETRO.BAL
{
    public class CompanyBL
    {
        private ICompany _Company;

        public CompanyBL()
        {
            this._Company = new CompanyDL();
        }

        public bool AddCompany(Company s)
        {
            return _Company.AddCompany(s);
        }

        public bool UpdateCompany(Company s)
        {
            return _Company.UpdateCompany(s);
        }

        /// <summary>
        /// Takes no id, so which company record is returned rests entirely on the data layer.
        /// DeleteCompany, by contrast, needs an explicit id.
        /// </summary>
        public Company GetCompany()
        {
            return _Company.GetCompany();
        }

        public bool DeleteCompany(int CompanyId)
        {
            return _Company.DeleteCompany(CompanyId);
        }

        public System.Data.DataTable FillCompanyDetails()
        {
            return _Company.FillCompanyDetails();
        }
    }
}
