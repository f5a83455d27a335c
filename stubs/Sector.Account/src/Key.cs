// Stand-in for Sector.Account.Key of the maker's Sector.Account licence SDK (written from its callers).
// No hardware key is ever found; the only key listed is this computer's virtual workplace, and the
// licence server refuses every request made for it, so no profile and no licence is ever given.
using System;
using System.Collections.Generic;

namespace Sector.Account
{
    /// <summary>
    /// A workplace key: a hardware key or this computer's virtual key.
    /// </summary>
    public class Key
    {
        protected Key()
        {
        }

        public WorkplaceType WorkplaceType { get; protected set; }

        public uint KeyId { get; protected set; }

        /// <summary>
        /// Lists the keys of this computer: no hardware key, and the virtual key, which is not
        /// activated.
        /// </summary>
        public static List<Key> GetAll()
        {
            return new List<Key> { new Key { WorkplaceType = WorkplaceType.Virtual } };
        }

        /// <summary>
        /// Checks the evidence of the calling assembly. The stand-in computes nothing here and
        /// grants nothing.
        /// </summary>
        public static void CheckEvidence(Type type)
        {
        }

        /// <summary>
        /// Asks the licence server for a fresh ticket; the server refuses.
        /// </summary>
        public virtual void Refresh()
        {
            throw Refused();
        }

        /// <summary>
        /// Asks the licence server for the key's profile; the server refuses.
        /// </summary>
        public virtual IProfile Connect()
        {
            throw Refused();
        }

        /// <summary>
        /// Activates the key with a payment code; the server refuses.
        /// </summary>
        public virtual void Activate(string number)
        {
            throw Refused();
        }

        private static Exception Refused()
        {
            return new InvalidOperationException("Сервер лицензий отказал в запросе.");
        }
    }
}
