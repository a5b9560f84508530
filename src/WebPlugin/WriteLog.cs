using System;
using System.Diagnostics;
using System.IO;
using System.Xml;
using System.Text;
using System.Windows.Forms;
namespace WebPlugin
{
    /// <summary>
    /// Writes MessageStructure entries through System.Diagnostics.Trace into a daily XML log under
    /// the application folder.
    /// </summary>
    public class CWriteLog
    {
        private string ModelName;
        private XmlStreamTraceListener.MessageStructure msg;
        private DateTime prevDate;
        private XmlStreamTraceListener xstl;
        public CWriteLog(string vName)
        {
            ModelName = vName;
            initLog();
        }

        private void initLog()
        {
            prevDate = DateTime.Today;


            // Any failure here is swallowed and no listener is attached. WriteLog still works,
            // because msg is a struct and Trace just has one listener fewer.
            try
            {
                //打开文件日志

                string LogPath = System.Windows.Forms.Application.StartupPath + "\\PlugIns\\" + ModelName + "\\log\\" + ModelName + "\\";
                // For a name of Web, the file is StartupPath\PlugIns\Web\log\Web\yyyyMMdd.log,
                // named after the day it is opened.
                if (!Directory.Exists(LogPath))
                    Directory.CreateDirectory(LogPath);
                // Append mode lets restarts on the same day add to one file. WriteLog opens the
                // next day's file once the date has changed.
                FileStream stream = new FileStream(LogPath + System.DateTime.Now.ToString("yyyyMMdd") + ".log", FileMode.Append);
                xstl = new XmlStreamTraceListener(stream, "XML application tracing");
                // The listener joins the process-wide Trace.Listeners. Every Trace output in the
                // process lands in this file, and each new CWriteLog adds another listener.
                System.Diagnostics.Trace.Listeners.Add(xstl);
                msg = new XmlStreamTraceListener.MessageStructure();
               
                if (!Directory.Exists(@"c:\temp")) Directory.CreateDirectory(@"c:\temp");
            }
            catch(Exception)
            {}
        }

        // Once the date has changed, the old day's listener is removed and closed and the new
        // day's file is opened.
        private void reopenOnNewDay()
        {
            if (xstl != null && prevDate != DateTime.Today)
            {
                System.Diagnostics.Trace.Listeners.Remove(xstl);
                xstl.Dispose();
                initLog();
            }
        }

        /// <summary>
        /// 写日志
        /// </summary>
        /// <param name="ErrCode">错误代码</param>
        /// <param name="FunctionName">方法名</param>
        /// <param name="Message">日志内容</param>
        public void WriteLog(string ErrCode, string FunctionName, string Message, string category)
        {
            reopenOnNewDay();
            // The struct is boxed when passed to Trace.WriteLine, so later changes to msg do not
            // alter an entry already handed over.
            msg.ErrCode = ErrCode;
            msg.FunctionName = FunctionName;
            msg.Message = Message;
            System.Diagnostics.Trace.WriteLine(msg, category); 
        }

        /// <summary>
        /// 写日志
        /// </summary>
        /// <param name="ErrCode">错误代码</param>
        /// <param name="FunctionName">方法名</param>
        /// <param name="Message">日志内容</param>
        public void WriteLog(string ErrCode, string FunctionName, string Message)
        {
            reopenOnNewDay();
            msg.ErrCode = ErrCode;
            msg.FunctionName = FunctionName;
            msg.Message = Message;
            // This overload always files entries under the "Run" category.
            System.Diagnostics.Trace.WriteLine(msg, "Run");
        }         
    }

    /// <summary>
    /// Provides traditional stream-based tracing. Maintains backward-compatability while exposing application data instrumentation through XML.
    /// </summary>

    public class XmlStreamTraceListener : TraceListener
    {
        /// <summary>
        /// This is the only object type WriteTraceNode(object, ...) can write. Trace.WriteLine(msg,
        /// category) reaches it through WriteLine(object, String).
        /// </summary>
        public struct MessageStructure
        {
            public string FunctionName;
            public string ErrCode;
            public string Message;
        };

        protected bool _stackTrace = true;
        protected XmlTextWriter _writer = null;
        private const string traceNamespace = "urn:SoftPhone";
        private const string tracePrefix = "SoftPhone";
        /// <summary>
        /// Initializes a new instance of the XmlStreamTraceListener class.
        /// </summary>
        public XmlStreamTraceListener()
        {
        }

        /// <summary>
        /// Initializes a new instance of the XmlStreamTraceListener class with the specified name.
        /// </summary>
        /// <param name="name">The name of the new instance.</param>
        public XmlStreamTraceListener(String name) : base(name)
        {
        }

        /// <summary>
        /// Initializes a new instance of the XmlStreamTraceListener class with the specified stream.
        /// </summary>
        /// <param name="name">The stream the trace log should be written to.</param>
        public XmlStreamTraceListener(Stream stream, String name) : base(name)
        {
            Open(stream);
        }

        /// <summary>
        /// Closes the active log stream.
        /// </summary>
        public override void Close()
        {
            // A second Close, or Close on a listener that never opened a stream, throws
            // InvalidOperationException.
            if (_writer != null)
            {
                _writer.Close();
                _writer = null;
            }
            else
            {
                throw (new InvalidOperationException());
            }
        }

        /// <summary>
        /// Opens a new stream.
        /// </summary>
        /// <param name="stream">The stream the trace log should be written to.</param>
        public void Open(Stream stream)
        {
            // Elements are written without a start document or root element. The file is a series
            // of indented top-level nodes, and every session appends more.
            _writer = new XmlTextWriter(stream, Encoding.UTF8);
            _writer.Formatting = Formatting.Indented;
        }

        /// <summary>
        /// Disposes releasing resources held in the XmlStreamTraceListener
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_writer != null)
                    _writer.Close();
            }
        }

         /// <summary>
        /// Emits an Assert Failure to the trace log.
        /// </summary>
        /// <param name="message">A message to be displayed along with the Assert Failure.</param>
        public override void Fail(string message)
        {
            // Fail writes a Stack node that also holds the caller's frames while StackTrace is
            // true, which is the default.
            WriteFailNode(message, null);
            Flush();
        }

        /// <summary>
        /// Emits an Assert Failure to the trace log.
        /// </summary>
        /// <param name="message">A message to be displayed along with the Assert Failure.</param>
        /// <param name="detailMessage">A detailed message to be displayed along with the Assert Failure.</param>
        public override void Fail(string message, string detailMessage)
        {
            WriteFailNode(message, detailMessage);
            Flush();
        }

        /// <summary>
        /// Emits the contents of the output buffer to the trace log.
        /// </summary>
        public override void Flush()
        {
            _writer.Flush();
        }

        /// <summary>
        /// Emits an object to the trace log.
        /// </summary>
        /// <param name="o">The object to be emitted.</param>
        public override void Write(object o)
        {
            // Every Write and WriteLine flushes at once, so each entry reaches the file as soon as
            // it is logged.
            WriteTraceNode(o, null);
            Flush();
        }

        /// <summary>
        /// Emits a message to the trace log.
        /// </summary>
        /// <param name="message">A message to be displayed.</param>
        public override void Write(String message)
        {
            WriteTraceNode(message, null);
            Flush();
        }

        /// <summary>
        /// Emits a message to the trace log followed by a line terminator.
        /// </summary>
        /// <param name="o">The object to be emitted.</param>
        /// <param name="category">The category of the object.</param>
        public override void Write(object o, String category)
        {
            WriteTraceNode(o, category);
            Flush();
        }

        /// <summary>
        /// Emits a message to the trace log.
        /// </summary>
        /// <param name="message">A message to be displayed.</param>
        /// <param name="category">The category of the message.</param>
        public override void Write(String message, String category)
        {
            WriteTraceNode(message, category);
            Flush();
        }

        /// <summary>
        /// Emits an object to the trace log followed by a line terminator.
        /// </summary>
        /// <param name="o">The object to be emitted.</param>
         public override void WriteLine(object o)
        {
            WriteTraceNode(o, null);
            Flush();
        }

        /// <summary>
        /// Emits a message to the trace log followed by a line terminator.
        /// </summary>
        /// <param name="message">A message to be displayed.</param>
        public override void WriteLine(String message)
        {
            WriteTraceNode(message, null);
            Flush();
        }

        /// <summary>
        /// Emits an object to the trace log followed by a line terminator.
        /// </summary>
        /// <param name="o">The object to be emitted.</param>
        /// <param name="category">The category of the object.</param>
        public override void WriteLine(object o, String category)
        {
            WriteTraceNode(o, category);
            Flush();
        }

        /// <summary>
        /// Emits a message to the trace log followed by a line terminator.
        /// </summary>
        /// <param name="message">A message to be displayed.</param>
        /// <param name="category">The category of the message.</param>
        public override void WriteLine(String message, String category)
        {
            WriteTraceNode(message, category);
            Flush();
        }

        /// <summary>
        /// Emits an Assert Failure to the trace log.
        /// </summary>
        /// <param name="message">A message to be displayed along with the Assert Failure.</param>
        /// <param name="detailMessage">A detailed message to be displayed along with the Assert Failure.</param>
        protected void WriteFailNode(String message, String detail)
        {
            _writer.WriteStartElement("Stack");
            // Null and empty both become "", so both attributes are always present.
            if ((message == null) || (message.Length == 0))
                message = "";
            if ((detail == null) || (detail.Length == 0))
                detail = "";
            _writer.WriteAttributeString("Message", message);
            _writer.WriteAttributeString("DetailedMessage", detail);
            // Time uses the current culture's default format, so its layout depends on machine
            // settings.
            _writer.WriteAttributeString("Time", DateTime.Now.ToString());
            if (_stackTrace)
                WriteStackTrace();
            _writer.WriteEndElement();
        }

        protected void WriteTraceNode(String message, String category)
        {
            _writer.WriteStartElement("Message");
            // The else governs only the next statement, so exactly one Category attribute is
            // written, empty when none is given. FuncName and ErrCode are always empty for plain
            // strings.
            if (category != null)
                _writer.WriteAttributeString("Category", category);
            else
                
            _writer.WriteAttributeString("Category", "");
            _writer.WriteAttributeString("FuncName", "");
            _writer.WriteAttributeString("ErrCode", "");
                _writer.WriteAttributeString("Time", DateTime.Now.ToString());
                _writer.WriteString(message);
            _writer.WriteEndElement();
        }

        protected void WriteTraceNode(object message, String category)
        {
            try
            {
                // Any object other than MessageStructure fails this cast before anything is
                // written, and the catch below swallows the exception. Unlike the string overload,
                // Category is left out here when null.
                MessageStructure entry = (MessageStructure)message;
                _writer.WriteStartElement("Message");
                if (category != null)
                    _writer.WriteAttributeString("Category", category);
                _writer.WriteAttributeString("FuncName", entry.FunctionName);
                _writer.WriteAttributeString("ErrCode", entry.ErrCode);
                _writer.WriteAttributeString("Time", DateTime.Now.ToString());
                _writer.WriteString(entry.Message);
                _writer.WriteEndElement();
            }
            catch
            {
            }
        }

        protected void WriteStackTrace()
        {

            _writer.WriteStartElement("StackFrames");

            // Passing true asks for file and line data. Without symbol files, GetFileName returns
            // null and the line number is 0. The listener, Trace and TraceInternal frames are
            // skipped so the recorded stack starts at the logging code.
            StackTrace st = new StackTrace(true);
            int frames = st.FrameCount;
            for (int i = 0; i < frames; ++i)
            {
                StackFrame sf = st.GetFrame(i);
                System.Reflection.MethodBase mb = sf.GetMethod();

                // Filter out my methods and system methods
                if (mb.ReflectedType == this.GetType() ||
                    mb.ReflectedType == typeof(System.Diagnostics.Trace) ||
                    mb.ReflectedType.Name == "TraceInternal")
                    continue;

                string fileName = sf.GetFileName();
                if (fileName == null)
                    fileName = "Not available";

                string lineNumber = sf.GetFileLineNumber().ToString();

                string methodName = mb.Name;
                if (methodName == null)
                    methodName = "Not available";

                _writer.WriteStartElement("StackFrame");
                _writer.WriteAttributeString("FileName", fileName);
                _writer.WriteAttributeString("LineNumber", lineNumber);
                _writer.WriteAttributeString("MethodName", methodName);
                _writer.WriteEndElement();
            }

            _writer.WriteEndElement();
        }

        /// <summary>
        /// Gets or sets whether to trace the stack
        /// </summary>
        public bool StackTrace
        {
            get { return _stackTrace; }
            set { _stackTrace = value; }
        }
    }
}
