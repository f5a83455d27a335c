/*
 * Plain record pairing a key object with its key id, workplace number and workplace type.
 */
using Sector.Account;

namespace DALRETRO.Info;

    public class KeyInfo
    {

        public uint KeyId { get; set; }
        public int Workplace { get; set; }
        public WorkplaceType KeyType { get; set; }
        public Sector.Account.Key Key { get; set; }

    }
