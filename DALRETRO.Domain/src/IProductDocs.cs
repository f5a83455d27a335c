/*
 * Pairs a product ID with a settable count of its related documents.
 */
using System;

namespace DALRETRO.Domain
{
    public interface IProductDocs
    {
       Guid ID { get; }
        int CountDocuments { get; set; }

    }
}
