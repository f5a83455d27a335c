/*
 * Delegate that picks one RateInfo from a list, returns it through out, and reports success.
 */
using System.Collections.Generic;
using DALRETRO.AppServices.RatesServices;

namespace DALRETRO.Tests.PaymentsTest
{
    public delegate bool SelectOneRate(List<RateInfo> rates, out RateInfo rate);
}
