/*
 * Tests for the web link panel and the question list. Both work out an agent's location from the
 * shared database. Agent 1001 belongs to skill S1 and group G1, both of which map to area 0571,
 * and that area maps to domain 33010000. Each test sets the agent id in the host's CommonData and
 * then runs CWebPluginList.CreatePurpose or CPurposeListCtrl.GetQstList against rows inserted in
 * the constructor.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using AxSHDocVw;
using Core.Service.Plugin;
using Xunit;

namespace WebPlugin.Tests
{
    public class LinkTests
    {
        public LinkTests()
        {
            Db.Clear("TBL_AGENTSKILLINFO", "TBL_AGENTGROUPINFO", "TBL_AreaGroupSkill", "v_export_domain", "ccoms_webplugin",
                "CCOMS_Question", "CCOMS_QuestionKey_Cfg", "CCOMS_Paper_Question", "CCOMS_Purpose_NavPaper", "CCOMS_NAVPAPER", "CCOMS_QUESTIONLABEL");
            Db.Insert("TBL_AGENTSKILLINFO", "1001", "S1");
            Db.Insert("TBL_AGENTGROUPINFO", "1001", "G1");
            Db.Insert("TBL_AreaGroupSkill", "S1", "0571");
            Db.Insert("TBL_AreaGroupSkill", "G1", "0571");
            Db.Insert("v_export_domain", "0571", "33010000");
            // The third column marks a link as active; only rows with "1" should show up, so
            // Retired tests the filter.
            Db.Insert("ccoms_webplugin", "Weather", "http://localhost/weather", "1");
            Db.Insert("ccoms_webplugin", "Maps", "http://localhost/maps", "1");
            Db.Insert("ccoms_webplugin", "Retired", "http://localhost/retired", "0");
        }

        private static Panel ShowLinks(string agentID, AxWebBrowser browser)
        {
            PlugInService.GetService().CommonData["AgentID"] = agentID;
            Panel panel = new Panel();
            // A placeholder label goes in first. The count checks below show that CreatePurpose
            // replaces the panel's contents rather than adding to them.
            panel.Controls.Add(new Label());
            CWebPluginList list = new CWebPluginList();
            list.WebPanel = panel;
            list.WebBrows = browser;
            list.CreatePurpose();
            return panel;
        }

        [Fact]
        public void CreatePurposeStacksOneLabelPerActiveLink()
        {
            Panel panel = ShowLinks("1001", new AxWebBrowser());

            Assert.Equal(2, panel.Controls.Count);
            CPurposeListCtrl weather = (CPurposeListCtrl)panel.Controls[0];
            CPurposeListCtrl maps = (CPurposeListCtrl)panel.Controls[1];
            Assert.Equal("[ Weather ]", weather.PurposeLabel);
            Assert.Equal("http://localhost/weather", weather.PaperIDStr);
            Assert.Equal("[ Maps ]", maps.PurposeLabel);
            Assert.Equal(new Point(0, 0), weather.Location);
            // The links are stacked top to bottom: each one sits directly below the one before, at
            // y equal to the height of the controls above it.
            Assert.Equal(new Point(0, weather.Height), maps.Location);
        }

        [Fact]
        public void AnAgentWithoutALocationGetsAnEmptyPanel()
        {
            // Agent 2002 has no skill or group rows, so no location is found. The second check
            // removes only the domain mapping for area 0571, and that alone is enough to leave the
            // panel empty.
            Assert.Empty(ShowLinks("2002", new AxWebBrowser()).Controls);

            Db.Clear("v_export_domain");
            Assert.Empty(ShowLinks("1001", new AxWebBrowser()).Controls);
        }

        [Fact]
        public void AClickOnALabelSendsTheBrowserToItsAddress()
        {
            AxWebBrowser browser = new AxWebBrowser();
            Panel panel = ShowLinks("1001", browser);
            // This is the first child control of the second link, which is Maps.
            Control label = panel.Controls[1].Controls[0];

            // WndProc is protected, so reflection is used to send the mouse messages straight to
            // the label without a real click.
            MethodInfo wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);
            // lParam holds y in the high 16 bits and x in the low 16 bits, so this is the point
            // (5, 5) inside the label.
            IntPtr point = (IntPtr)(5 << 16 | 5);
            // 0x0201 is WM_LBUTTONDOWN, with wParam 1 meaning the left button is down. 0x0202 is
            // WM_LBUTTONUP, which completes the click.
            wndProc.Invoke(label, new object[] { Message.Create(label.Handle, 0x0201, (IntPtr)1, point) });
            wndProc.Invoke(label, new object[] { Message.Create(label.Handle, 0x0202, IntPtr.Zero, point) });

            // The stub browser reports the last address passed to Navigate.
            Assert.Equal("http://localhost/maps", browser.LocationURL);
        }

        private static void AddQuestion(string id, string content, string keyValue, string paperID)
        {
            // The question's key row id is "K" plus the question id, and the last value, 1, makes
            // the question active.
            Db.Insert("CCOMS_Question", id, content, "K" + id, 1);
            Db.Insert("CCOMS_QuestionKey_Cfg", "K" + id, keyValue);
            Db.Insert("CCOMS_Paper_Question", paperID, id);
        }

        private static ArrayList Questions()
        {
            PlugInService.GetService().CommonData["AgentID"] = "1001";
            CPurposeListCtrl ctrl = new CPurposeListCtrl();
            // PaperIDStr carries the purpose id here, which is linked to papers through
            // CCOMS_Purpose_NavPaper, while in CreatePurpose it carries a link address.
            ctrl.PaperIDStr = "PUR1";
            ArrayList list = ctrl.GetQstList();
            // The list is sorted so that the comparison does not depend on the order the database
            // returns rows in.
            list.Sort();
            return list;
        }

        [Fact]
        public void GetQstListGivesTheLabelAndKeyOfEachActiveQuestion()
        {
            // Paper P1 is for region 3301, the first four digits of domain 33010000.
            Db.Insert("CCOMS_NAVPAPER", "P1", "3301", 1);
            Db.Insert("CCOMS_Purpose_NavPaper", "PUR1", "P1");
            AddQuestion("Q1", "Caller name?", "name", "P1");
            AddQuestion("Q2", "Phone number?", "phone", "P1");
            // Q3 is on the paper but marked inactive (0), so it must be left out.
            Db.Insert("CCOMS_Question", "Q3", "Retired?", "KQ3", 0);
            Db.Insert("CCOMS_Paper_Question", "P1", "Q3");
            // Q1 has a label for region 3301, so "Name" replaces its content. Q2 has no label and
            // keeps its content. Each entry is the label or content, then ';', then the key value.
            Db.Insert("CCOMS_QUESTIONLABEL", "Q1", "3301", "Name", 1);

            Assert.Equal(new ArrayList { "Name;name", "Phone number?;phone" }, Questions());
        }

        [Fact]
        public void GetQstListFallsBackToTheProvincePrefix()
        {
            // A paper tagged only with the two-digit prefix "33" is still found for domain
            // 33010000.
            Db.Insert("CCOMS_NAVPAPER", "P2", "33", 1);
            Db.Insert("CCOMS_Purpose_NavPaper", "PUR1", "P2");
            AddQuestion("Q1", "Caller name?", "name", "P2");

            Assert.Equal(new ArrayList { "Caller name?;name" }, Questions());
        }

        [Fact]
        public void GetQstListIsEmptyForAnAgentWithoutALocation()
        {
            Db.Clear("v_export_domain");
            Assert.Empty(Questions());

            // The domain mapping is still cleared at this point, so this check runs with both the
            // domain and the group rows gone.
            Db.Clear("TBL_AGENTGROUPINFO");
            Assert.Empty(Questions());
        }
    }
}
