/*
 * Declares a disposable contract for branch-scoped destination records, covering writes returning
 * bool, text search, a uniqueness check, DataTable export and deletion.
 */
namespace DALRETRO.Core.Repository
{
    using DALRETRO.Core.Entity;
    using System;
    using System.Data;
    using System.Collections.Generic;
    public interface IDestination : IDisposable
    {
        bool AddDestination(Destination _Destination);
        bool UpdateDestination(Destination _Destination);
        Destination GetDestination(int DestinationId);
        DestinationList GetDestinationList(string SearchText,int BranchId);
        /// <summary>
        /// Both trailing arguments are int, so passing branch before destination id still compiles.
        /// </summary>
        bool IsUniqueDestination(string DestinationName,int DestinationId,int BranchId);
        DataTable DestinationList_Download(string SearchText, int BranchId);
        /// <summary>
        /// Overloads GetDestinationList by argument list. With one int it yields plain Destination
        /// items; with text and branch it yields a DestinationList.
        /// </summary>
        IEnumerable<Destination> GetDestinationList(int BranchId);
        bool DeleteDestination(int DestinationId);
    }
}
