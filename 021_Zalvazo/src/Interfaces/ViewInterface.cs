using System;
using System.IO;
using System.Reflection;
using Zalvazo.Helpers;

namespace Zalvazo.Interfaces
{
    /// <summary>
    /// A controller's resources under one namespace (its skin), as a device view reads them.
    /// </summary>
    public class ViewInterface : IGetStreamData
    {
        private Assembly m_assembly;
        private string m_namespace;

        public ViewInterface(Assembly assembly, string resourceNamespace)
        {
            m_assembly = assembly;
            m_namespace = resourceNamespace;
        }

        /// <summary>True when the assembly holds any resource under the namespace.</summary>
        public bool IsValidResource
        {
            get
            {
                foreach (string name in m_assembly.GetManifestResourceNames())
                {
                    if (name.StartsWith(m_namespace + ".", StringComparison.Ordinal)) return true;
                }
                return false;
            }
        }

        public Stream OpenStream(string fileName)
        {
            return GeneralHelpers.OpenAssemblyStream(m_namespace + "." + fileName, m_assembly);
        }
    }
}
