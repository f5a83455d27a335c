/*
 * Read-only catalog contract for EntityBase-derived types: lookup by Guid, a full list and an
 * ordered list.
 */
using System.Collections.Generic;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Repository;
using System;

namespace DALRETRO.Domain.Catalog
{
    internal interface IGenericCatalog<T> where T : EntityBase
    {
        T GetById(Guid id);
        List<T> GetAll();
        List<T> GetAllOrdered();
    }
}
