/*
 * Looks up a parameter value by key on a component or a package, returning an empty string when
 * the key is absent or the lookup fails.
 */
using Ac.Products;  

namespace FenleTra.T4RDock.Services.Utils
{
    public static class DtxPackageUtils
    {
        public static string GetParameterFromComponent(Component currentComponent, string parameterName)
        {
            try
            {
                // If Parameters is not a List<Parameter>, the cast throws and the catch below
                // returns an empty string. Find takes the first match, so a duplicated key yields
                // its first value.
                var componentParam = ((List<Parameter>)currentComponent.Parameters).Find(x => x.Key == parameterName);

                if (componentParam != null)
                {
                    return componentParam.Value;
                }
            }
            catch
            {
            }

            return "";
        }

        public static string GetParameterFromPackage(Package currentPackage, string parameterName)
        {
            try
            {
                var packageParam = ((List<Parameter>)currentPackage.Parameters).Find(x => x.Key == parameterName);

                if (packageParam != null)
                {
                    return packageParam.Value;
                }
            }
            catch
            {
            }

            return "";
        }
    }
}
