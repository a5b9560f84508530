/*
 * Tests for ClassPlugIn.PrescribeChecking, which looks up a prescription's drugs in one pharmacy's
 * stock. The constructor fills a stock table, with columns store, drug code, name and effect code,
 * and an effects table in which E2 has two rows. Prescriptions are built as <PRESCRIBE> XML, and
 * settings files are copies of PrescribeChecking.xml with one element changed.
 */
using System;
using System.IO;
using System.Xml;
using WebPlugIn;
using Xunit;

namespace WebPlugin.Tests
{
    public class PrescribeTests
    {
        private string information;
        private string drugStore;

        public PrescribeTests()
        {
            Db.Clear("药房库存", "药理作用");
            Db.Insert("药房库存", "012", "A01", "阿莫西林", "E1");
            Db.Insert("药房库存", "012", "B02", "布洛芬", "E2");
            Db.Insert("药房库存", "013", "C03", "头孢拉定", "E1");
            Db.Insert("药理作用", "E1", "抗菌");
            Db.Insert("药理作用", "E2", "解热");
            Db.Insert("药理作用", "E2", "镇痛");
        }

        private int Check(string queryDescription, string prescribe)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<PRESCRIBE>" + prescribe + "</PRESCRIBE>");
            // information and drugStore are ref fields, so each test reads the last call's output
            // from them.
            return new ClassPlugIn().PrescribeChecking(queryDescription, doc.DocumentElement, ref information, ref drugStore);
        }

        private static string Drug(string name, string code, string executor = "")
        {
            // Builds one NAMED element. Executor is empty unless given.
            return "<NAMED Executor='" + executor + "'><Name>" + name + "</Name><Code>" + code + "</Code></NAMED>";
        }

        private static string SettingsWith(string element, string text)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PrescribeChecking.xml"));
            doc.DocumentElement.SelectSingleNode(element).InnerText = text;
            string name = element + "Changed.xml";
            // The changed copy is saved in the base folder under the name "<element>Changed.xml",
            // because PrescribeChecking takes a file name from that folder.
            doc.Save(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name));
            return name;
        }

        [Fact]
        public void AMissingDrugIsReportedWithTheDetailsOfTheOthers()
        {
            string item = "<ITEM Executor=''>" + Drug("布洛芬", "B02") + Drug("头孢拉定", "C03") + "</ITEM>";

            // C03 is stocked only by store 013, not by 012. All three names appear on the first
            // line, but details follow only for A01 and B02. B02's two effect rows are joined with
            // "; ".
            Assert.Equal(0, Check("PrescribeChecking.xml", Drug("阿莫西林", "A01") + item));

            Assert.Equal("012", drugStore);
            Assert.Equal("指定药房没有此药品: 阿莫西林;布洛芬;头孢拉定\r\n" +
                "药品代码: A01\r\n药品名称: 阿莫西林\r\n药理作用: 抗菌\r\n----------------------------------------\r\n" +
                "药品代码: B02\r\n药品名称: 布洛芬\r\n药理作用: 解热; 镇痛\r\n----------------------------------------\r\n", information);
        }

        [Fact]
        public void WhenEveryDrugIsFoundNothingIsReported()
        {
            // Here C03 carries Executor 外院, and nothing is reported even though store 012 lacks
            // it.
            Assert.Equal(0, Check("PrescribeChecking.xml", Drug("阿莫西林", "A01") + Drug("头孢拉定", "C03", "外院") + Drug("布洛芬", "B02")));
            Assert.Equal("", information);
        }

        [Fact]
        public void DrugsWithoutACodeAreReportedAndLeftOutOfTheQuery()
        {
            // A code of a single space counts as missing. That drug is reported, and the query
            // still runs for A01.
            Assert.Equal(0, Check("PrescribeChecking.xml", Drug("维生素C", " ") + Drug("阿莫西林", "A01")));
            Assert.StartsWith("维生素C - 代码丢失。\r\n药品代码: A01\r\n", information);

            Assert.Equal(0, Check("PrescribeChecking.xml", Drug("维生素C", "")));
            // When no drug has a code, a second line says that no query could be made.
            Assert.Equal("维生素C - 代码丢失。\r\n外部编码丢失，无法进行查询。", information);
        }

        [Fact]
        public void FailuresReturnTheirStatus()
        {
            Assert.Equal(4, Check("Missing.xml", Drug("阿莫西林", "A01")));
            // Port 1 makes the connection fail, which gives status 2. The missing settings file
            // above gives 4, and a query against a table that does not exist gives 1.
            Assert.Equal(2, Check(SettingsWith("strConn", "Provider=MSDASQL;Data Source=localhost;Port=1;User ID=webplugin"), Drug("阿莫西林", "A01")));
            Assert.Equal(1, Check(SettingsWith("Sql", "SELECT 药品代码 FROM 没有此表 WHERE 药房代码 = '012' AND ?0"), Drug("阿莫西林", "A01")));
        }
    }
}
