/*
 * Tests for the plug-in's XML logging. CWriteLog appends Message elements to a per-day file under
 * the program's PlugIns folder. XmlStreamTraceListener writes a Stack element with its frames when
 * Fail is called, and throws if it is closed a second time.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace WebPlugin.Tests
{
    public class LogTests
    {
        [Fact]
        public void WriteLogAppendsAnEntryPerCallToTheDailyFile()
        {
            // The daily file keeps entries from earlier runs, so a unique mark picks out just this
            // test's two entries.
            string mark = Guid.NewGuid().ToString();
            CWriteLog log = new CWriteLog("LogTest");
            log.WriteLog("E1", "Dial", mark, "Error");
            // When no category is passed, the entry's Category is "Run", as the last two checks
            // show.
            log.WriteLog("E2", "Hangup", mark);

            string file = Path.Combine(Application.StartupPath, "PlugIns", "LogTest", "log", "LogTest", DateTime.Now.ToString("yyyyMMdd") + ".log");
            string text;
            // FileShare.ReadWrite lets the file be read while the logger may still hold it open.
            using (StreamReader reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                text = reader.ReadToEnd();
            XmlDocument doc = new XmlDocument();
            // The file is a run of Message elements with no root element and may contain
            // byte-order marks, so the text has the marks removed and is wrapped in a <log> root
            // before it is parsed.
            doc.LoadXml("<log>" + text.Replace("\uFEFF", "") + "</log>");
            XmlNodeList entries = doc.SelectNodes("/log/Message[.='" + mark + "']");

            Assert.Equal(2, entries.Count);
            Assert.Equal("Error", entries[0].Attributes["Category"].Value);
            Assert.Equal("Dial", entries[0].Attributes["FuncName"].Value);
            Assert.Equal("E1", entries[0].Attributes["ErrCode"].Value);
            Assert.Equal("Run", entries[1].Attributes["Category"].Value);
            Assert.Equal("Hangup", entries[1].Attributes["FuncName"].Value);
        }

        [Fact]
        public void FailWritesAStackNodeAndASecondCloseThrows()
        {
            MemoryStream stream = new MemoryStream();
            XmlStreamTraceListener listener = new XmlStreamTraceListener(stream, "test");
            listener.Fail("bad state", "details");
            listener.Close();

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(System.Text.Encoding.UTF8.GetString(stream.ToArray()).TrimStart('\uFEFF'));
            XmlElement stack = doc.DocumentElement;
            Assert.Equal("Stack", stack.Name);
            Assert.Equal("bad state", stack.GetAttribute("Message"));
            Assert.Equal("details", stack.GetAttribute("DetailedMessage"));
            // The frames start at the caller, so the test method is listed and Fail itself is not.
            Assert.NotNull(stack.SelectSingleNode("StackFrames/StackFrame[@MethodName='FailWritesAStackNodeAndASecondCloseThrows']"));
            Assert.Null(stack.SelectSingleNode("StackFrames/StackFrame[@MethodName='Fail']"));

            Assert.Throws<InvalidOperationException>(() => listener.Close());
        }
    }
}
