/*
 * Supplies the web proxy that the currency connector is given.
 */
using System.Net;

namespace CurrencyExtension
{
    public interface IProxy
    {
        IWebProxy GetWebProxy();
    }
}
