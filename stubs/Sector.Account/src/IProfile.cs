// Stand-in for Sector.Account.IProfile of the maker's Sector.Account licence SDK (written from its callers).
using System;
using System.Collections.Generic;
using Sector.Account.Domain.Models;
using Sector.Account.Models.Ticket;

namespace Sector.Account
{
    /// <summary>
    /// The licence profile the server gives for a key.
    /// </summary>
    public interface IProfile
    {
        TicketState ProfileState { get; }

        Workplace Workplace { get; }

        LicenseType LicenseType { get; }

        DateTime BeginDate { get; }

        DateTime ExpireDate { get; }

        string BIN { get; }

        IEnumerable<TicketOption> Options { get; }
    }
}
