/*
 * Shows one bracketed link label that, when clicked, points a shared AxWebBrowser at the string
 * stored in PaperIDStr. The owner must assign WebBrows, PurposeLabel and PaperIDStr before the
 * link is clicked. The control also holds database helpers. They take the agent ID from
 * PlugInService.CommonData["AgentID"], resolve it to a location, and build a list of
 * "label;keyvalue" question entries. The entries are filtered by the stored PurposeID and by a
 * prefix of that location. Key presses passed to ctrl_AnswerKeypress are forwarded to subscribers
 * through the AnswerKeypress event.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Core.Service.Plugin;
using WebAccessDll;
using System.Collections;
using AxSHDocVw;

namespace WebPlugin
{
    public class CPurposeListCtrl : UserControl
    {
        private LinkLabel Purpose;
        private Panel pnlContainer;
        //放文本框数组
        private Hashtable TxtBox;
        private TabControl tabCtrl;
        private AxWebBrowser WebBrowser;
        private TextBox txtKeyWords;

        private WDAccess dataAccess = null;
        private Container components = null;
        private CWriteLog WriteLog = null;
        /// <summary>
        /// Backing value for PaperIDStr. Purpose_Click uses it as the URL to navigate to, and
        /// GetQuestionSQL uses it as the PurposeID filter.
        /// </summary>
        private string PurposeID = "";
        private ArrayList arrCtrl = new ArrayList();

        public CPurposeListCtrl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        public string PurposeLabel
        {
            get { return Purpose.Text; }
            // The setter wraps the value in brackets, but the getter returns the wrapped text, so
            // setting "A" reads back as "[ A ]".
            set { Purpose.Text = "[ " + value + " ]"; }
        }

        public string PaperIDStr
        {
            get { return PurposeID; }
            set { PurposeID = value; }
        }
        /// <summary>
        /// 文本框用于记录到底纪录了多少个
        /// </summary>
        public Hashtable txtboxList
        {
            get { return TxtBox; }
            set { TxtBox = value; }
        }
        /// <summary>
        /// 放置内容的容器
        /// </summary>
        public Panel ContainerPnl
        {
            get { return pnlContainer; }
            set { pnlContainer = value; }
        }
        /// <summary>
        /// 搜索的文本框
        /// </summary>
        public TextBox tbSearch
        {
            get { return txtKeyWords; }
            set { txtKeyWords = value; }
        }
        public TabControl PageControl
        {
            get { return tabCtrl; }
            set { tabCtrl = value; }
        }

        public CWriteLog Log
        {
            get { return WriteLog; }
            set { WriteLog = value; }
        }

        public AxWebBrowser WebBrows
        {
            get { return WebBrowser; }
            set { WebBrowser = value; }
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Purpose = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            // 
            // Purpose
            // 
            this.Purpose.ActiveLinkColor = System.Drawing.Color.FromArgb(((System.Byte)(197)), ((System.Byte)(197)), ((System.Byte)(197)));
            this.Purpose.Cursor = System.Windows.Forms.Cursors.Hand;
            this.Purpose.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
            this.Purpose.LinkColor = System.Drawing.Color.FromArgb(((System.Byte)(197)), ((System.Byte)(197)), ((System.Byte)(197)));
            this.Purpose.Location = new System.Drawing.Point(8, 13);
            this.Purpose.Name = "Purpose";
            this.Purpose.Size = new System.Drawing.Size(111, 14);
            this.Purpose.TabIndex = 0;
            this.Purpose.Text = "[ 热线订花 ]";
            this.Purpose.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.Purpose.VisitedLinkColor = System.Drawing.Color.FromArgb(((System.Byte)(197)), ((System.Byte)(197)), ((System.Byte)(197)));
            this.Purpose.Click += new System.EventHandler(this.Purpose_Click);
            this.Controls.Add(this.Purpose);
            this.Name = "CPurposeListCtrl";
            this.Size = new System.Drawing.Size(128, 40);
            this.ResumeLayout(false);
        }

        #endregion
        #region DB Method

        //打开SQL连接
        private DataSet OpenSQL(String SQLStr)
        {
            DataSet ds = null;
            string strError = "";

            // One WDAccess is created on first use and reused for every later query of this
            // control. A failed query throws with the error text it reports.
            if (dataAccess==null) dataAccess = new WDAccess();
            ds = dataAccess.ExecuteDataSet(SQLStr, ref strError);
            if (ds == null) throw new Exception(strError);
            return ds;
        }

        //转义SQL字符串中的单引号
        private static string SqlText(string value)
        {
            // Doubles every single quote so the value can sit inside a quoted SQL literal: O'Neil
            // becomes O''Neil. Null is returned unchanged, and C# concatenation then turns it into
            // an empty literal ''.
            return value == null ? null : value.Replace("'", "''");
        }

        //获取登陆席位的区域ID
        public string GetLocationID(string AgentID)
        {
            // Agent to area code goes through the agent's group, then area code to location id.
            // Only the first row of each result is used, and a missing agent or area yields an
            // empty string.
            string SQLStr = " select a.AgentID,b.areacode from TBL_AGENTGROUPINFO a, TBL_AreaGroupSkill b where " +
                            "a.groupid=b.groupid and a.agentid='" + SqlText(AgentID) + "'";

            // OpenSQL throws on a failed query, so database errors reach the caller instead of an
            // empty result.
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
        //获取话术页对于的问询项的ID
        public string GetQuestionSQL(string LocationID)
        {
            // Only builds the SQL text without running it. It selects active questions joined to
            // their key config whose papers belong to PurposeID and are active for exactly this
            // LOCATIONID, so callers pass a location prefix rather than the full ID.
            string SQLStr;


            SQLStr = " select a.oid,a.qcontent,b.qkeyvalue from CCOMS_Question a ,CCOMS_QuestionKey_Cfg b where a.actflag = 1 and  a.qkeyid=b.oid " +
                     " and a.oid in ( select qid from CCOMS_Paper_Question where  PaperID in (select PaperID from CCOMS_Purpose_NavPaper where " +
                     " PurposeID='" + SqlText(PurposeID) + "' and PaperID in (select OID from CCOMS_NAVPAPER where actflag = 1 and  LOCATIONID= '" + SqlText(LocationID) + "' )) ) ";
            return SQLStr;
        }

        //获取问询项的标签
        public string GetQuestionLabel(string QuestID, string LocationID, string QuestContent)
        {
            string SQLStr;
            DataSet ds;

            // Returns the first active label for this question and location, or the question's own
            // content when there is none.
            SQLStr = "select qlabel from CCOMS_QUESTIONLABEL where actflag = 1 and  qoid='" + SqlText(QuestID) + "' and locationid ='" + SqlText(LocationID) + "'";
            ds = OpenSQL(SQLStr);
            if (ds.Tables[0].Rows.Count > 0)
                return ds.Tables[0].Rows[0]["qlabel"].ToString();
            else
                return QuestContent;
        }

        public ArrayList GetQstList()
        {
            ArrayList arr = new ArrayList();
            string AgentID;
            string LocationID;
            string questSQL;
            string questLabel;
            PlugInService svr = PlugInService.GetService();
            AgentID = (string)svr.CommonData["AgentID"];
            DataSet ds;

            LocationID = GetLocationID(AgentID);
            // An agent without a location gets no questions. Otherwise LocationID must be at least
            // 4 characters long, or Substring throws. For "12345678", questions are sought under
            // "1234" first and only under "12" if none come back.
            if (LocationID == "") return arr;
            questSQL = GetQuestionSQL(LocationID.Substring(0, 4));    //从地市级开始查找问询项的定义
            ds = OpenSQL(questSQL);
            if (ds.Tables[0].Rows.Count <= 0)
            {
                questSQL = GetQuestionSQL(LocationID.Substring(0, 2));    //从省会城市开始查找问询项的定义
                ds = OpenSQL(questSQL);
            }
            if (ds != null)
            {
                // After the two-character fallback, these rows belong to the shorter prefix, yet
                // each label is still looked up under the four-character prefix.
                foreach (DataRow MyRow in ds.Tables[0].Rows)
                {
                    questLabel = GetQuestionLabel(MyRow["oid"].ToString(), LocationID.Substring(0, 4), MyRow["qcontent"].ToString());
                    // Each entry has the form label;keyvalue, joined by a single semicolon.
                    arr.Add(questLabel + ";" + MyRow["qkeyvalue"].ToString());
                }
            }
            return arr;
        }
		#endregion

         private void OpenUrl(String StrURL)
         {
             object flags = null;
             object targetFrameName = null;
             object postData = null;
             object headers = null;
             
             // The four optional Navigate arguments are passed as null.
             WebBrowser.Navigate(StrURL, ref flags, ref targetFrameName, ref postData, ref headers);
         }


        private void Purpose_Click(object sender, EventArgs e)
        {
            // Whatever PaperIDStr holds is passed to Navigate as the address; CWebPluginList fills
            // it from the URL column.
            OpenUrl(PaperIDStr);
        }

        //连接主界面回车事件
		private void ctrl_AnswerKeypress(object sender, KeyPressEventArgs e)
		{
			// Re-raises the key press with this control as sender. Nothing happens when no handler
			// is attached.
			if (AnswerKeypress != null) AnswerKeypress(this, e);
		}

        public delegate void AnswerKeypressEventHandler(object sender, System.Windows.Forms.KeyPressEventArgs e);
        public event AnswerKeypressEventHandler AnswerKeypress=null;
    }
}
