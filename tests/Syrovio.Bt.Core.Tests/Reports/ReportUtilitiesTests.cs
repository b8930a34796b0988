/*
 * Checks the HTML password report and the naming of error bits. The report must HTML-escape
 * controller names, descriptions and its own name. It must include only the kinds of password that
 * are switched on. When built from a project, it must list that project's controllers and
 * description instead of ListOfControllers. Error names come from the set bits of a byte, each bit
 * placed by an ErrorIndex value.
 */
using System.Collections.Generic;
using System.Linq;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Errors;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.Models.App;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ViewModels;
using Xunit;

namespace Syrovio.Bt.Core.Tests.Reports
{
    public class ReportUtilitiesTests
    {
        public ReportUtilitiesTests() => TestServices.Register();

        /// <summary>
        /// Every controller gets a description containing &amp;, &lt; and &gt;, so each report also
        /// checks escaping.
        /// </summary>
        private static ControllerInfo Controller(string name, string userPassword, string adminPassword) =>
            new ControllerInfo { Name = name, Description = "Floor & <2>", UserPassword = userPassword, AdminPassword = adminPassword };

        [Fact]
        public void PasswordReportHoldsTheChosenPasswordsWithEscapedNames()
        {
            // User passwords on and admin off; the second half flips both flags on the same
            // object, so GetHtmlPage reads the flags on each call.
            var report = new PasswordReport
            {
                Name = "Report <A>",
                ListOfControllers = new List<ControllerInfo> { Controller("Hall <1>", "user-1", "admin-1") },
                IsUserPasswordIncluded = true,
                IsAdminPasswordIncluded = false
            };

            var html = report.GetHtmlPage();

            // & becomes &amp;, and < and > become &lt; and &gt;.
            Assert.Contains("Hall &lt;1&gt;", html);
            Assert.Contains("Floor &amp; &lt;2&gt;", html);
            Assert.Contains("Report &lt;A&gt;", html);
            Assert.Contains("user-1", html);
            Assert.Contains(AppResources.UserPassword, html);
            Assert.DoesNotContain("admin-1", html);

            report.IsUserPasswordIncluded = false;
            report.IsAdminPasswordIncluded = true;
            html = report.GetHtmlPage();

            Assert.Contains("admin-1", html);
            Assert.DoesNotContain("user-1", html);
        }

        [Fact]
        public void PasswordReportFromProjectListsTheProjectsControllers()
        {
            // With FromProject the project's controllers are used and ListOfControllers is
            // ignored, so "Picked" must not appear.
            var report = new PasswordReport
            {
                ReportSourceType = ReportSourceType.FromProject,
                Project = new Project { Name = "Site", Description = "Main building", Controllers = new List<ControllerInfo> { Controller("In project", "p-1", "") } },
                ListOfControllers = new List<ControllerInfo> { Controller("Picked", "x-1", "") }
            };

            var html = report.GetHtmlPage();

            Assert.Contains("In project", html);
            Assert.Contains("Main building", html);
            Assert.DoesNotContain("Picked", html);
        }

        [Fact]
        public void ErrorBitsBecomeErrorNames()
        {
            // Each ErrorIndex value is a bit position; shifting 1 by two of them and OR-ing sets
            // both bits in one byte, and their names come back in this order.
            var names = ReportUtilities.GetErrorNameAsStrings((byte)((1 << (int)ErrorIndex.DaliShortCut) | (1 << (int)ErrorIndex.DaliUartLampFailure))).ToList();

            Assert.Equal(new[] { AppResources.DaliShortCut, AppResources.DaliUartLampFailure }, names);
            // Zero has no bits set, giving an empty sequence.
            Assert.Empty(ReportUtilities.GetErrorNameAsStrings(0));
        }
    }
}
