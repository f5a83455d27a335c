/*
 * Carries the dates of one licensed option packet. IsCloudDB and IsPromoExpertVed match either a
 * fixed packet id or an exact name, and LicContext keeps promo packets out of Options.
 */
using System;

namespace DALRETRO.Info;
    public class OptionInfo
    {
        public int PacketId { get; set; }

        public string PacketName { get; set; }
        public DateTime BeginDate { get; set; }
        public DateTime EndDate { get; set; }
        public DateTime AdvanceDate { get; set; }

        public bool IsCloudDB => PacketId == 19 || PacketName == "Облачная база данных";
        public bool IsPromoExpertVed => PacketId == 23 || PacketName == "Промо Эксперт ВЭД+";

        public string DisplayPacket => PacketName + ":";

    }
