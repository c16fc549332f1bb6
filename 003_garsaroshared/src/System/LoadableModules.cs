/*
 * Simple data holders for a list of modules, each with a file name, assembly name, version and
 * enabled flag.
 */
using System;
using System.Collections.Generic;

namespace garsaro.shared.System
{
    public class LoadableModule
    {
        public string FileName;
        public string AssemblyName;
        public string Version;
        public bool Enabled;
    }

    public class LoadableModules
    {
        public LoadableModules()
        {
            // Starts with an empty list, so a new instance never has a null Modules.
            Modules = new List<LoadableModule>();
        }
        public List<LoadableModule> Modules;
    }
}
