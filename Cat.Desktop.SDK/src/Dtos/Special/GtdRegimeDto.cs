/*
 * Regime record holding Name, a byte Direction and a string Dir side by side, a byte Code,
 * ViewOrder, and per-payment flags and codes.
 */
using System;

namespace Cat.Desktop.SDK.Dtos.Special
{
    public class GtdRegimeDto
    {
        public Guid ID { get; set; }

        public string Name { get; set; }

        public byte Direction { get; set; }

        public byte Code { get; set; }

        public string Dir { get; set; }

        public int ViewOrder { get; set; }

        /// <summary>
        /// Sbor, Duty, Excise and NDS each have three members: this flag, a ...PrefCode string and
        /// a ...SecondLine flag; SafeDuty, AntiDump and Spec have only a flag.
        /// </summary>
        public bool Sbor { get; set; }

        public bool Duty { get; set; }

        public bool Excise { get; set; }

        public bool NDS { get; set; }

        public bool SafeDuty { get; set; }

        public string SborPrefCode { get; set; }

        public string DutyPrefCode { get; set; }

        public string ExcisePrefCode { get; set; }

        public string NDSPrefCode { get; set; }

        public bool AntiDump { get; set; }

        public bool Spec { get; set; }

        public bool SborSecondLine { get; set; }

        public bool DutySecondLine { get; set; }
        public bool ExciseSecondLine { get; set; }

        public bool NDSSecondLine { get; set; }
    }
}
