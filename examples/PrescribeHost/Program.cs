// The prescribing system's part: when a prescription is saved, check it against the pharmacy.
// Arguments: the QueryDescription file name (in the program's folder) and a prescription XML
// file whose root element is the <PRESCRIBE> node.
using System;
using System.Xml;
using WebPlugIn;

namespace PrescribeHost
{
    static class Program
    {
        static void Main(string[] args)
        {
            XmlDocument prescription = new XmlDocument();
            prescription.Load(args[1]);
            string information = "";
            string drugStore = "";

            int status = new ClassPlugIn().PrescribeChecking(args[0], prescription.DocumentElement, ref information, ref drugStore);

            Console.WriteLine("status: " + status);
            Console.WriteLine("UserDrugStore: " + drugStore);
            Console.WriteLine("UserInformation:");
            Console.WriteLine(information);
        }
    }
}
