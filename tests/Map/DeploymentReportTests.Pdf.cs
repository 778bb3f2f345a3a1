using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using iTextSharp.text.pdf;
using Valmebex.MicroPhocus.Application;
using Valmebex.MicroPhocus.Application.ViewModels;
using Valmebex.MicroPhocus.MicroPhocusDatabase;
using Valmebex.MVVM;
using Valmebex.MVVM.Messaging;
using Xunit;

namespace MicroPhocus.Tests.Map
{
    /// <summary>
    /// The deployment report as PDF, through the map page's view model.
    /// </summary>
    public partial class DeploymentReportTests
    {
        /// <summary>
        /// The map page's view model without its constructor, which needs the WPF dispatcher; the
        /// report uses only the group (chosen as the page's group list does), the day and its list
        /// of records.
        /// </summary>
        private static MapViewModel ReportPage(string group)
        {
            var page = (MapViewModel)FormatterServices.GetUninitializedObject(typeof(MapViewModel));
            typeof(MapViewModel).GetField("deployments", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .SetValue(page, new List<DeploymentRecord>());
            page.LoggerCollection = new ContextCollection<LoggerViewModel>(null);
            page.Group = group;
            page.DeploymentReportDateTime = Day;
            return page;
        }

        /// <summary>
        /// The text shown on the PDF's first page, from its content stream's string operands.
        /// </summary>
        private static string PdfText(byte[] pdf)
        {
            var reader = new PdfReader(pdf);
            string content = Encoding.GetEncoding(1252).GetString(reader.GetPageContent(1));
            return string.Join("|", Regex.Matches(content, @"\(((?:\\.|[^\\)])*)\)").Cast<Match>().Select(m => m.Groups[1].Value));
        }

        [Fact]
        public void PdfListsTheGroupsLoggersDeployedThatDayInTimeOrder()
        {
            string text = PdfText(ReportPage("North").CreateDeploymentReportPDF());

            Assert.Contains("North", text);
            Assert.Contains("B2|" + Day.AddHours(9).ToShortTimeString(), text);
            Assert.True(text.IndexOf("B2|") < text.IndexOf("A1|"), text);
            Assert.Contains(string.Format("{0} / {1}", 50.5f, -1.25f), text);
            Assert.Contains("90%", text);
            Assert.DoesNotContain("C3", text);
            Assert.DoesNotContain("95%", text);
        }

        [Fact]
        public void PdfOfTheGroupTheMapOpensWithReportsAllLoggers()
        {
            var page = ReportPage(null);
            page.AddGroups();
            string text = PdfText(page.CreateDeploymentReportPDF());

            Assert.Contains(Valmebex.MicroPhocus.Properties.Resources.sAllLoggers, text);
            Assert.True(text.IndexOf("C3|") < text.IndexOf("B2|") && text.IndexOf("B2|") < text.IndexOf("A1|"), text);
        }

        [Fact]
        public void ChoosingAGroupOnTheMapReachesTheShell()
        {
            var shell = new ShellViewModel(new Pages.ReadbackTests.NoWindow());
            try
            {
                // The page's group list sets Group when a group is chosen.
                ReportPage(null).Group = "North";

                var group = new BatchDetail();
                Mediator.PostMessage(MessageKeys.GetSelectedGroup, group);
                using (var db = DbAdapter.GetNewAdapter())
                    Assert.Equal(db.BatchDetails.Single(b => b.description == "North").batch_id, group.batch_id);
                GC.KeepAlive(shell);
            }
            finally
            {
                Mediator.PostMessage(MessageKeys.SelectedGroupChanged, -1);
            }
        }
    }
}
