/*
 * Holds application-wide static state for the library: proxy and login settings, UI modes, a
 * selected date, shared colour brushes, a preloaded RateControl and digit character sets. Every
 * member is static and set during type initialization, so any code referencing Base sees the same
 * instances.
 */
using System.Windows;
using System.Windows.Media;
using System;
using System.Data.SqlClient;
using CurrencyLibrary.Model;
using CurrencyLibrary.ControlsUI;

namespace CurrencyLibrary.Core
{
    public static class Base
    {
        public static bool pIsUseProxy = false;

        public static void InitializeApplication(SqlConnection connection)
        {
        }

        public static void writeToFile(string line)
        {
        }

        /// <summary>
        /// These brushes are single shared instances, so every element using one gets the same
        /// object.
        /// </summary>
        public static SolidColorBrush white = new SolidColorBrush(Colors.White);
        public static SolidColorBrush black = new SolidColorBrush(Colors.Black);
        /// <summary>
        /// FromArgb takes alpha first; 255 makes each custom colour fully opaque.
        /// </summary>
        public static SolidColorBrush blue = new SolidColorBrush(Color.FromArgb(255, 82, 168, 222));
        public static SolidColorBrush grey = new SolidColorBrush(Color.FromArgb(255, 227, 227, 227));
        public static SolidColorBrush orange = new SolidColorBrush(Color.FromArgb(255, 247, 138, 9));
        public static SolidColorBrush darkGrey = new SolidColorBrush(Color.FromArgb(255, 54, 54, 54));

        public static bool isEditorRegime = false;

        /// <summary>
        /// Built when the Base type initializes, around an empty Currencies object.
        /// </summary>
        public static RateControl infoRate = new RateControl(new Currencies());
        public static bool isInfoRegime = false;

        /// <summary>
        /// _s holds the ten digit strings; _sd is the same list plus a period.
        /// </summary>
        public static string[] _s = { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9" };
        public static string[] _sd = { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "." };

        /// <summary>
        /// Captured once at type initialization and not refreshed afterwards.
        /// </summary>
        public static DateTime selectedDate = DateTime.Now;
        public static string pLogin = "";
        public static string pPassword = "";
        public static string pAddress = "";
        public static string pPort = "";
    }
}
