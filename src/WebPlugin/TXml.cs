/*
 * XPath helpers: the node overloads throw an Exception that includes the node's XML when nothing
 * matches, while getNodes(string) queries one shared static document. Set xmlFn and call loadDoc
 * before using it.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
namespace WebPlugIn
{
	public class TXml
	{
		public static XmlNode getSingleNode( XmlNode nd, string xPath )
		{
			if(nd==null)
				throw new Exception("XML节点是空值NULL");
			XmlNode n2 = nd.SelectSingleNode( xPath );
			if( n2==null )
				throw new Exception("无法从"+nd.Name+"节点的"+xPath+"路径中获取子节点，该节点内容为：\n"+nd.OuterXml);
			return n2;
		}

		public static XmlNodeList getNodes( XmlNode nd, string xPath )
		{
			XmlNodeList n2 = nd.SelectNodes( xPath );
			if( n2==null || n2.Count<=0 )
				throw new Exception("无法从"+nd.Name+"节点的"+xPath+"路径中获取子节点，该节点内容为：\n"+nd.OuterXml);
			return n2;
		}
		public static XmlNodeList getNodes( string xPath )
		{
			return doc.DocumentElement.SelectNodes( xPath );
		}
		public static XmlDocument doc= new XmlDocument();
		public static string xmlFn;
		public static void loadDoc()
		{
			// Reads the file with the system default encoding into the document shared by all
			// callers.
			using(StreamReader sr=new StreamReader( xmlFn,Encoding.Default))
				doc.Load(sr);
		}
	}
}
