/*
 * Plain data holder for a named address, two port numbers and an integer Type, all public mutable
 * fields.
 */
using System;

namespace WebPlugin
{
    public class IPAderrssInfo
    {
        public string ipName = string.Empty;
        public string ipAdreess = string.Empty;
        public int port = 0;
        public int commPort = 0;
        public int Type;
    }
}
