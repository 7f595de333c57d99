/*
 * Loads the utils assembly by name. GetInstance must build an Error from the name "Error" with
 * ECode UNKNOWN. GetType takes the full type name and gives null for an unknown one. InvokeMember
 * must call the static getLogger and return the same logger.
 */
using System.Reflection;
using Xunit;

namespace utils.Tests
{
    public class ReflectionHelperTests
    {
        [Fact]
        public void LoadsTheAssemblyMakesInstancesFindsTypesAndInvokesStaticMembers()
        {
            ReflectionHelper helper = ReflectionHelper.Instance;
            Assembly assembly = helper.GetAssembly("utils");

            Error error = Assert.IsType<Error>(helper.GetInstance(assembly, "Error"));
            Assert.Equal(Error.ErrorCode.UNKNOWN, error.ECode);
            Assert.Equal(typeof(Logger), helper.GetType(assembly, "utils.Logger"));
            Assert.Null(helper.GetType(assembly, "utils.NoSuchType"));
            Assert.Same(Logger.getLogger(), helper.InvokeMember(typeof(Logger), "getLogger",
                BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Static));
        }
    }
}
