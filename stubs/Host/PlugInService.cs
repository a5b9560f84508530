// Stand-in for the softphone host's plug-in service (Core.Service.Plugin), which the host program
// provides to its plug-ins. It only holds the table of shared values that the host fills, such as
// the logged-in agent's id under "AgentID".
using System.Collections;

namespace Core.Service.Plugin
{
    public class PlugInService
    {
        private static readonly PlugInService service = new PlugInService();
        private readonly Hashtable commonData = new Hashtable();

        public static PlugInService GetService()
        {
            return service;
        }

        public Hashtable CommonData
        {
            get { return commonData; }
        }
    }
}
