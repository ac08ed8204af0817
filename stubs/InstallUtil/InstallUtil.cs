// Stand-in for InstallUtil.exe, the Windows host that runs this custom action. Mono's installutil
// treats each /name=value as an unknown switch and sets no Context, so the setup's choices never
// reach Install. Usage: InstallUtil.exe [/name=value ...] <assembly>
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Reflection;

namespace InstallUtil
{
    /// <summary>
    /// Runs Install and Commit on each RunInstaller(true) type, with /name=value arguments as
    /// context parameters.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            InstallContext context = new InstallContext();
            string assemblyPath = null;
            foreach (string arg in args)
            {
                int equals = arg.IndexOf('=');
                if (equals < 0)
                {
                    assemblyPath = arg;
                    continue;
                }
                context.Parameters[arg.Substring(0, equals).TrimStart('/', '-')] = arg.Substring(equals + 1);
            }

            Assembly assembly = Assembly.LoadFrom(Path.GetFullPath(assemblyPath));
            foreach (Type type in assembly.GetTypes())
            {
                RunInstallerAttribute run = (RunInstallerAttribute)Attribute.GetCustomAttribute(type, typeof(RunInstallerAttribute));
                if (run == null || !run.RunInstaller)
                {
                    continue;
                }
                Installer installer = (Installer)Activator.CreateInstance(type);
                installer.Context = context;
                Hashtable state = new Hashtable();
                try
                {
                    // Unlike InstallUtil, which commits only once every Install succeeds, this
                    // commits each installer at once and rolls back only the failing one.
                    installer.Install(state);
                    installer.Commit(state);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e.GetType().FullName + ": " + e.Message);
                    installer.Rollback(state);
                    return 1;
                }
            }
            Console.WriteLine("The install completed.");
            return 0;
        }
    }
}
