/*
 * Tests the static licence state held by LicContext. Reload swaps Thread.CurrentPrincipal for a
 * GenericPrincipal with the given roles, then calls ReloadLicenseData with a TestKey that returns
 * a fixed profile instead of contacting a server. It restores the previous principal even if the
 * reload throws. LicContext is shared by every test, so the cleanup reloads a rejected profile
 * after each one. The assertions read LicenseData to check how licence type, expiry, workplace
 * number, roles and promo options combine into the type, stop date and allow flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Threading;
using AwesomeAssertions;
using DALRETRO.Info;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Sector.Account;
using Sector.Account.Domain.Models;
using Sector.Account.Models.Ticket;

namespace DALRETRO.Tests.Licence
{
    /// <summary>
    /// The licence state of LicContext: what the start gives with no key and the refusing licence
    /// server, and the rules that turn a profile and the principal's roles into allowed features.
    /// </summary>
    [TestClass]
    public class LicContextTests
    {
        private class TestProfile : IProfile
        {
            /// <summary>
            /// Accepted is the default, so a test only sets the licence type and expiry it needs; a
            /// profile with a default ExpireDate has no valid period.
            /// </summary>
            public TicketState ProfileState { get; set; } = TicketState.Accepted;
            /// <summary>
            /// The spaces around the number are deliberate: the Paid test expects
            /// LicenseData.Workplace to be 42, so the number must be trimmed and parsed.
            /// </summary>
            public Workplace Workplace { get; set; } = new Workplace { Number = " 42 " };
            public LicenseType LicenseType { get; set; }
            public DateTime BeginDate { get; set; } = DateTime.Today.AddYears(-1);
            public DateTime ExpireDate { get; set; }
            public string BIN { get; set; }
            public IEnumerable<TicketOption> Options { get; set; }
        }

        /// <summary>
        /// A virtual key whose server answers with the given profile.
        /// </summary>
        private class TestKey : Key
        {
            private readonly IProfile profile;

            public TestKey(IProfile profile)
            {
                // The Paid test expects this virtual workplace type to show up in LicenseData.
                WorkplaceType = WorkplaceType.Virtual;
                this.profile = profile;
            }

            /// <summary>
            /// An empty Refresh keeps the key from looking for real hardware or files.
            /// </summary>
            public override void Refresh()
            {
            }

            /// <summary>
            /// Returns the same profile on every call, standing in for the licence server's answer.
            /// </summary>
            public override IProfile Connect() => profile;
        }

        private static void Reload(IProfile profile, params string[] roles)
        {
            var previous = Thread.CurrentPrincipal;
            // The roles on this principal decide the allow flags, so the principal is set before
            // the reload and kept only for that call.
            Thread.CurrentPrincipal = new GenericPrincipal(new GenericIdentity("test"), roles);
            try
            {
                LicContext.ReloadLicenseData(new TestKey(profile));
            }
            finally
            {
                // Restored in finally, so a throwing reload cannot leak the test roles into later
                // tests.
                Thread.CurrentPrincipal = previous;
            }
        }

        /// <summary>
        /// A failed connect leaves the allow flags as they were, so each test ends with a rejected
        /// profile that clears them.
        /// </summary>
        [TestCleanup]
        public void ClearLicence()
        {
            // An ExpireDate of MinValue makes sure no flag stays allowed by date.
            Reload(new TestProfile { ProfileState = TicketState.Rejected, ExpireDate = DateTime.MinValue });
        }

        [TestMethod]
        public void Start_NoKeyAndRefusingServer_NoLicence()
        {
            var changed = 0;
            // Counts LicenseDataChanged raises; the handler is removed in finally so the static
            // event keeps no reference to this test.
            EventHandler handler = (s, e) => changed++;
            LicContext.LicenseDataChanged += handler;
            try
            {
                LicContext.Init();
                // With no key present and the server refusing, at least one change event must
                // still fire, and every field falls back to its no-licence value.
                LicContext.UpdateLicense();
            }
            finally
            {
                LicContext.LicenseDataChanged -= handler;
            }

            var data = LicContext.LicenseData;
            changed.Should().BeGreaterThan(0);
            data.LicenseType.Should().Be(LicenseType.None);
            data.WorkplaceType.Should().Be(WorkplaceType.None);
            data.StopDate.Should().Be(DateTime.MinValue);
            data.LicenseTypeStr.Should().Be("Нет лицензии");
            new[] { data.IsAllowDALRETRO, data.IsAllowSS, data.IsAllowCC, data.IsAllowSTS, data.IsAllowCloud }
                .Should().AllBeEquivalentTo(false);
        }

        [TestMethod]
        public void Paid_AllowsOnlyTheGrantedRoles()
        {
            // Only the DALRETRO and SS roles are granted, so the features of the other roles must
            // stay off for a paid licence.
            Reload(new TestProfile { LicenseType = LicenseType.Paid, ExpireDate = DateTime.Today.AddDays(30) }, "DALRETRO", "SS");

            var data = LicContext.LicenseData;
            data.LicenseType.Should().Be(LicenseType.Paid);
            data.Workplace.Should().Be(42);
            data.WorkplaceType.Should().Be(WorkplaceType.Virtual);
            data.IsAllowDALRETRO.Should().BeTrue();
            data.IsAllowSS.Should().BeTrue();
            data.IsAllowCC.Should().BeFalse();
            // TWEB stays off here even though the Demo test shows a demo licence turns it on.
            data.IsAllowTWEB.Should().BeFalse();
        }

        [TestMethod]
        public void WithoutDalretroRole_CountsAsNoLicence()
        {
            // Roles for other features without DALRETRO make the whole licence count as none,
            // including its type, workplace type and stop date.
            Reload(new TestProfile { LicenseType = LicenseType.Paid, ExpireDate = DateTime.Today.AddDays(30) }, "SS", "CC");

            var data = LicContext.LicenseData;
            data.IsAllowDALRETRO.Should().BeFalse();
            data.LicenseType.Should().Be(LicenseType.None);
            data.WorkplaceType.Should().Be(WorkplaceType.None);
            data.StopDate.Should().Be(DateTime.MinValue);
        }

        [TestMethod]
        public void Demo_AlsoAllowsTheDemoFeatures()
        {
            // A demo licence with just the DALRETRO role still turns on CC, TWEB, SS and STS, but
            // not Cloud or CatSync.
            Reload(new TestProfile { LicenseType = LicenseType.Demo, ExpireDate = DateTime.Today.AddDays(14) }, "DALRETRO");

            var data = LicContext.LicenseData;
            new[] { data.IsAllowDALRETRO, data.IsAllowCC, data.IsAllowTWEB, data.IsAllowSS, data.IsAllowSTS }
                .Should().AllBeEquivalentTo(true);
            data.IsAllowCloud.Should().BeFalse();
            data.IsAllowCatSync.Should().BeFalse();
        }

        [TestMethod]
        public void ExpiringToday_AllowsNothingButStz()
        {
            // Every role is granted, yet an ExpireDate of today already counts as expired.
            Reload(new TestProfile { LicenseType = LicenseType.Paid, ExpireDate = DateTime.Today },
                "DALRETRO", "STS", "TWEB", "SS", "CC", "CSNC", "CLD", "CLDNT", "STZ", "ESTZ");

            var data = LicContext.LicenseData;
            new[] { data.IsAllowDALRETRO, data.IsAllowSS, data.IsAllowCC, data.IsAllowCloud, data.IsAllowCatSync }
                .Should().AllBeEquivalentTo(false);
            data.LicenseType.Should().Be(LicenseType.None);
            // The STZ flags are not tied to the expiry.
            data.IsAllowSTZ.Should().BeTrue();
            data.IsAllowEditSTZ.Should().BeTrue();
        }

        [TestMethod]
        public void ActivePromoOption_MakesDemoUntilItsEnd()
        {
            // The paid period ended yesterday, but option 23 runs from three days ago to ten days
            // ahead, so the licence becomes Demo with that end as its stop date.
            var promoEnd = DateTime.Today.AddDays(10);
            Reload(new TestProfile
            {
                LicenseType = LicenseType.Paid,
                ExpireDate = DateTime.Today.AddDays(-1),
                Options = new[]
                {
                    new TicketOption { PacketId = 19, PacketName = "Облачная база данных", EndDate = DateTime.Today.AddDays(5) },
                    new TicketOption { PacketId = 23, BeginDate = DateTime.Today.AddDays(-3), EndDate = promoEnd }
                }
            }, "DALRETRO");

            var data = LicContext.LicenseData;
            data.LicenseType.Should().Be(LicenseType.Demo);
            data.StopDate.Should().Be(promoEnd);
            data.IsAllowDALRETRO.Should().BeTrue();
            data.IsAllowCC.Should().BeTrue();
            // Only option 19 stays in Options, so the option that produced the demo period is not
            // listed.
            data.Options.Select(o => o.PacketId).Should().Equal(19);
        }

        /// <summary>
        /// The periodic re-check finds the virtual key, whose server refuses; the refusal is
        /// swallowed and the licence loaded before stays.
        /// </summary>
        [TestMethod]
        public void ReCheck_RefusingServer_KeepsTheLoadedLicence()
        {
            var stopDate = DateTime.Today.AddDays(14);
            Reload(new TestProfile { LicenseType = LicenseType.Demo, ExpireDate = stopDate }, "DALRETRO");
            // Reached by reflection because the method is private; if the name changes, GetMethod
            // returns null and Invoke throws a NullReferenceException.
            var checkLicense = typeof(LicContext).GetMethod("CheckLicense", BindingFlags.NonPublic | BindingFlags.Static);

            // Passes one null argument, matching a one-parameter signature.
            checkLicense.Invoke(null, new object[] { null });

            var data = LicContext.LicenseData;
            data.LicenseType.Should().Be(LicenseType.Demo);
            data.StopDate.Should().Be(stopDate);
            data.IsAllowDALRETRO.Should().BeTrue();
        }
    }
}
