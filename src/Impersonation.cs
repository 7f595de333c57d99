/*
 * Class whose only member is an empty parameterless constructor.
 */
using System.Security.Principal;
using System.Security;

namespace utils
{
    public class Impersonation
    {

        public Impersonation()
        {
            

        }

    }

}
