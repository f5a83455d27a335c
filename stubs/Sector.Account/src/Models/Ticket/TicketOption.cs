// Stand-in for the option (packet) model of the maker's Sector.Account licence SDK (written from its callers).
using System;

namespace Sector.Account.Models.Ticket
{
    /// <summary>
    /// One packet (option) of a licence ticket.
    /// </summary>
    public class TicketOption
    {
        public int PacketId { get; set; }

        public string PacketName { get; set; }

        public DateTime BeginDate { get; set; }

        public DateTime EndDate { get; set; }

        public DateTime AdvanceDate { get; set; }
    }
}
