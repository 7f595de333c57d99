/*
 * Declares the utils class, whose only member is a parameterless constructor with an empty body.
 */
using System.Security.Cryptography;
using log4net.Appender;
using DLC.DPAPI;
using System.Net.NetworkInformation;
using Microsoft.Web.Administration;
using System.Xml.Serialization;

namespace utils
{
    public class utils
    {
        public utils()
        {

        }
    }
}
