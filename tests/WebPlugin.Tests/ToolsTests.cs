/*
 * Tests for the TToolsOther and TXml helpers. Each one either returns its value or throws a plain
 * Exception, and the message text is what the tests check.
 */
using System;
using System.Data;
using System.Xml;
using WebPlugIn;
using Xunit;

namespace WebPlugin.Tests
{
    public class ToolsTests
    {
        [Fact]
        public void TToolsOtherChecksThrowWithTheirMessages()
        {
            // Surrounding spaces are ignored when the number is parsed.
            Assert.Equal(2.5, TToolsOther.strToDouble(" 2.5 "));
            Exception e = Assert.Throws<Exception>(() => TToolsOther.strToDouble("abc"));
            Assert.StartsWith("无法将字符串转换为数字\n", e.Message);
            // The message goes on past the fixed prefix with further detail.
            Assert.True(e.Message.Length > "无法将字符串转换为数字\n".Length);

            Assert.Equal("姓名内容为空", Assert.Throws<Exception>(() => TToolsOther.checkStrNotNull("  ", "姓名")).Message);
            // Blank and null both throw the same message: the field name followed by 内容为空.
            Assert.Equal("姓名内容为空", Assert.Throws<Exception>(() => TToolsOther.checkStrNotNull(null, "姓名")).Message);

            DataTable table = new DataTable();
            table.Columns.Add("a");
            Assert.Equal("no rows", Assert.Throws<Exception>(() => TToolsOther.checkTableNotNull(table, "no rows")).Message);
            table.Rows.Add("x");
            // A table with one row passes without throwing.
            TToolsOther.checkTableNotNull(table, "no rows");
        }

        [Fact]
        public void TXmlLookupsThrowWhenNothingIsFound()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<root><a>1</a></root>");

            Assert.Equal("XML节点是空值NULL", Assert.Throws<Exception>(() => TXml.getSingleNode(null, "a")).Message);
            Assert.Equal("1", TXml.getSingleNode(doc.DocumentElement, "a").InnerText);
            Exception e = Assert.Throws<Exception>(() => TXml.getSingleNode(doc.DocumentElement, "b"));
            // The message names the node and the path, then shows the node's full XML.
            Assert.Equal("无法从root节点的b路径中获取子节点，该节点内容为：\n<root><a>1</a></root>", e.Message);

            Assert.Single(TXml.getNodes(doc.DocumentElement, "a"));
            // getNodes also throws when the path matches nothing, rather than returning an empty
            // list.
            Assert.Throws<Exception>(() => TXml.getNodes(doc.DocumentElement, "b"));
        }
    }
}
