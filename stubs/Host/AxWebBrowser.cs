// Stand-in for Internet Explorer's ActiveX browser control (AxSHDocVw.AxWebBrowser), which needs
// COM and can't run here. It renders no page: Navigate keeps the address in LocationURL and shows
// it as the control's text.
using System.Windows.Forms;

namespace AxSHDocVw
{
    public class AxWebBrowser : Label
    {
        public string LocationURL
        {
            get { return Text; }
        }

        public void Navigate(string URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers)
        {
            Text = URL;
        }
    }
}
