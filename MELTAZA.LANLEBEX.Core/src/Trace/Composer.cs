using System.Linq;
using System.Reflection;

namespace MELTAZA.LANLEBEX.Core.Trace
{
    public static class Composer
    {
        /// <summary>
        /// "Type.Method(type name, ...) additionalInfo"; a null method gives the additional info alone.
        /// </summary>
        public static string ComposeFromMethodInfo(MethodBase method, string additionalInfo)
        {
            if (method == null)
            {
                return additionalInfo;
            }

            var parameters = string.Join(", ", method.GetParameters().Select(p => $"{p.ParameterType.Name} {p.Name}"));
            return $"{method.DeclaringType?.Name}.{method.Name}({parameters}) {additionalInfo}".TrimEnd();
        }
    }
}
