using System;

namespace SmartClient.CumstomCABServices.CusModuleLoader
{
    /// <summary>
    /// A module the shell tried to load: its name, its assembly file and what its loading threw.
    /// </summary>
    public class ModuleMetadata
    {
        public string Name { get; set; }
        public string AssemblyFile { get; set; }
        public Exception LoadException { get; set; }
    }
}
