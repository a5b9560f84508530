/*
 * Fills an owner-supplied panel with a vertical stack of CPurposeListCtrl links, one per row of
 * ccoms_webplugin whose flag is '1'. Each link shows WEBDESC and opens URL in the shared
 * AxWebBrowser. WebPanel and WebBrows must be set before CreatePurpose is called. The current
 * agent's location is looked up first: if it is empty, no links are made, but the location does
 * not otherwise filter the list.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Core.Service.Plugin;
using WebAccessDll;
using System.Collections;
using AxSHDocVw;
namespace WebPlugin
{
    public class CWebPluginList
    {
        private ArrayList PurposeLst;
        private Panel PnlPurpose;
        private AxWebBrowser WebBrowser;

        private WDAccess dataAccess = null;


        public CWebPluginList()
        {
            PurposeLst = new ArrayList();

        }

        #region DB Method
        //打开SQL连接
        private DataSet OpenSQL(String SQLStr)
        {
            DataSet ds = null;
            string strError = "";

            if (dataAccess == null) dataAccess = new WDAccess();
            ds = dataAccess.ExecuteDataSet(SQLStr, ref strError);
            if (ds == null) throw new Exception(strError);
            return ds;
        }

        //转义SQL字符串中的单引号
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        //获取登陆席位的区域ID
        public string GetLocationID(string AgentID)
        {
            // Unlike CPurposeListCtrl.GetLocationID, the agent is matched through the skill table,
            // joining Skillid to the area group's groupid.
            string SQLStr = " select a.AgentID,b.areacode from TBL_AGENTSKILLINFO a, TBL_AreaGroupSkill b where " +
                            "a.Skillid=b.groupid and a.agentid='" + SqlText(AgentID) + "'";

            DataSet ds = OpenSQL(SQLStr);
            if (ds.Tables[0].Rows.Count <= 0)
                return string.Empty;
            string areacode = ds.Tables[0].Rows[0]["areacode"].ToString();

            SQLStr = "select location_oid from v_export_domain where area_code = '" + SqlText(areacode) + "'";
            ds = OpenSQL(SQLStr);
            if (ds.Tables[0].Rows.Count <= 0)
                return string.Empty;
            return ds.Tables[0].Rows[0]["location_oid"].ToString();

        }
      
        private ArrayList GetWebList()
        {
            ArrayList arr = new ArrayList();
            string AgentID;
            string LocationID;

            PlugInService svr = PlugInService.GetService();
            AgentID = (string)svr.CommonData["AgentID"];
            DataSet ds;

            LocationID = GetLocationID(AgentID);
            // The location only decides whether any links are shown; the query below does not
            // filter by it.
            if (LocationID == "") return arr;
            string SQLStr = "select * from ccoms_webplugin where flag='1'";

           
            ds = OpenSQL(SQLStr);
            if (ds != null)
            {
                if (ds.Tables[0].Rows.Count <= 0) return arr;
                foreach (DataRow MyRow in ds.Tables[0].Rows)
                {
                    // Packs description and address into one string, which CreatePurpose later
                    // splits on ';'.
                    arr.Add(MyRow["WEBDESC"].ToString() + ";" + MyRow["URL"].ToString());
                }
            }
           return arr;
        }
        #endregion


        public void CreatePurpose()
        {
            PurposeLst = GetWebList();
           // Removes the links from any earlier call, so repeated calls replace the list rather
           // than adding to it.
           PnlPurpose.Controls.Clear();

            Point Pnt = new Point(0, 0);
            CPurposeListCtrl ctrl = null;
            int i = 0;

            foreach (string str in PurposeLst)
            {

                ctrl = new CPurposeListCtrl();
                ctrl.WebBrows = this.WebBrowser;
                // The first field becomes the label and the second the address. Text after any
                // further ';' is dropped, and a row with no ';' leaves no second element.
                string[] PaperInfo = str.Split(';');


                ctrl.PurposeLabel = PaperInfo[0];
                ctrl.PaperIDStr = PaperInfo[1];

                // Stacks the controls at their designer height of 40, so rows sit at Y = 0, 40, 80
                // and so on.
                Pnt.Y = i * ctrl.Height;
                ctrl.Location = Pnt;

                PnlPurpose.Controls.Add(ctrl);


                i++;
            }

        }

        //获取伙拍的Panel
        public Panel WebPanel
        {
            get { return PnlPurpose; }
            set { PnlPurpose = value; }
        }

        //获取IE窗口
        public AxWebBrowser WebBrows
        {
            get { return WebBrowser; }
            set { WebBrowser = value; }
        }
    }
}
