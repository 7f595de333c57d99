/*
 * Shared helper, created once under double-checked locking, that loads assemblies by name, creates
 * instances, looks up types and invokes static members through reflection. GetInstance builds the
 * full type name from the assembly's simple name plus the given name, so the type's namespace has
 * to start with that assembly name. Each method passes exceptions on to the caller.
 */
using System;
using System.Reflection;

namespace utils
{
    public class ReflectionHelper
    {
        private static volatile ReflectionHelper _instance = null;
        private static object _syncRoot = new object();

        public static ReflectionHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_syncRoot)
                    {
                        if (_instance == null)
                            _instance = new ReflectionHelper();
                    }
                }
                return _instance;
            }
        }
        /// <summary>
        /// Loads the assembly
        /// </summary>
        /// <param name="assemblyName">Fully qualified assembly name</param>
        /// <returns></returns>
        public Assembly GetAssembly(string assemblyName)
        {
            try
            {
                return Assembly.Load(assemblyName);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Creates and instance of the Type
        /// </summary>
        /// <param name="assemblyName">Fully qualified assembly path</param>
        /// <param name="targetType">Name of the Type to be instantiated (along with the calling assembly's namespace)</param>
        /// <returns></returns>
        public object GetInstance(Assembly assemblyName, string targetType)
        {
            object returnValue = null;
            try
            {
                string[] tokens = assemblyName.FullName.Split(new char[] { ',' });
                string typeName = tokens[0] + "." + targetType;

                // Uses the parameterless constructor; returns null when no such type exists in the
                // assembly.
                returnValue = assemblyName.CreateInstance(typeName);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return returnValue;
        }

        public Type GetType(Assembly assemblyName, string inputType)
        {
            try
            {
                // Returns null when the type is not found.
                return assemblyName.GetType(inputType);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public object InvokeMember(Type type, string methodName, BindingFlags flag)
        {
            try
            {
                // No target object and no arguments are passed, so the member must be static and
                // take no parameters, e.g. with BindingFlags.InvokeMethod | Public | Static.
                return type.InvokeMember(methodName, flag, null, null, null);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
