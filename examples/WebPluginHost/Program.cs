// The softphone host's part: a window with the plug-in's link panel beside the browser, for the
// agent whose id is the first argument.
using System;
using System.Windows.Forms;
using AxSHDocVw;
using Core.Service.Plugin;
using WebPlugin;

namespace WebPluginHost
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Form form = new Form();
            Panel panel = new Panel();
            panel.Dock = DockStyle.Left;
            AxWebBrowser browser = new AxWebBrowser();
            browser.Dock = DockStyle.Fill;
            form.Controls.Add(browser);
            form.Controls.Add(panel);

            PlugInService.GetService().CommonData["AgentID"] = args[0];
            CWebPluginList list = new CWebPluginList();
            list.WebPanel = panel;
            list.WebBrows = browser;
            list.CreatePurpose();

            Application.Run(form);
        }
    }
}
