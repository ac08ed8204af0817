/*
 * Associates selected file extensions with the installed reader executable during a setup run,
 * then opens a web page once installation finishes. Install reads flag parameters from the setup
 * context and calls SaveReg for each enabled extension, plus one extension that is always
 * registered. SaveReg points each extension at a shared "Exec" class key and rebuilds that key's
 * shell\open\command value, so every registered extension uses the same command.
 */
using System.Collections;
using System.Configuration.Install;
using Microsoft.Win32;
using System.ComponentModel;

namespace SetupAction
{
    [RunInstaller(true)]
    public class SetupInstaller : System.Configuration.Install.Installer
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Releases the designer container only when disposing explicitly.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
        #endregion

        public SetupInstaller()
        {
            // This call is required by the Designer.
            InitializeComponent();
        }
        /// <summary>
        /// Runs after the base install completes; Process.Start hands the URL to the system's
        /// default handler.
        /// </summary>
        protected override void OnAfterInstall(IDictionary savedState)
        {
            System.Diagnostics.Process.Start("http://client.reader-vendor.example/plugin/setup.aspx");
            base.OnAfterInstall(savedState);
        }
        public override void Install(IDictionary stateSaver)
        {
            // Each flag must equal the exact string "1"; any other value, such as "0" or "true",
            // skips that extension. A missing parameter makes ToString throw, which aborts
            // Install.
            string IsTXT = Context.Parameters["IsTXT"].ToString();
            string IsJAR = Context.Parameters["IsJAR"].ToString();
            string IsUMD = Context.Parameters["IsUMD"].ToString();
            string IsPDF = Context.Parameters["IsPDF"].ToString();

            string FilePath = Context.Parameters["TargetDir"].ToString() + "//RENVETRO Reader.exe";
            if (IsTXT == "1")
            {
                SaveReg(FilePath, ".txt");
            }
            if (IsJAR == "1")
            {
                SaveReg(FilePath, ".jar");
            }
            if (IsUMD == "1")
            {
                SaveReg(FilePath, ".umd");
            }
            if (IsPDF == "1")
            {
                SaveReg(FilePath, ".pdf");
            }

            // Registered regardless of the flags.
            SaveReg(FilePath, ".tbookmark");
            // Called after the registry writes, so the base installer runs last.
            base.Install(stateSaver);
        }

        public void SaveReg(string Filename, string FileTypeName)
        {
            RegistryKey myRegistryKey;
            RegistryKey parentKey;
            RegistryKey ex_key;
            // Opens the root of HKEY_CLASSES_ROOT for writing; every key below is relative to it.
            myRegistryKey = Registry.ClassesRoot.OpenSubKey("", true);
            ex_key = myRegistryKey.OpenSubKey(FileTypeName, true);
            if (ex_key != null)
            {
                // The default value names the class key that handles this extension, which
                // replaces any earlier association.
                ex_key.SetValue("", "Exec");
            }
            else
            {
                myRegistryKey.CreateSubKey(FileTypeName).Close();
                ex_key = myRegistryKey.OpenSubKey(FileTypeName, true);
                ex_key.SetValue("", "Exec");
            }
            ex_key.Close();
 
            // Deletes any existing Exec tree so each call rebuilds it; five calls still leave one
            // Exec tree.
            ex_key = myRegistryKey.OpenSubKey("Exec", true);
            if (ex_key != null)
            {
                ex_key.Close();
                myRegistryKey.DeleteSubKeyTree("Exec");
            }
            myRegistryKey.CreateSubKey("Exec").Close();
            ex_key = myRegistryKey.OpenSubKey("Exec", true);
            ex_key.CreateSubKey("shell").Close();
            // Each step opens the child key before closing the parent handle, walking down to
            // Exec\shell\open\command.
            parentKey = ex_key;
            ex_key = ex_key.OpenSubKey("shell", true);
            parentKey.Close();
            ex_key.CreateSubKey("open").Close();
            parentKey = ex_key;
            ex_key = ex_key.OpenSubKey("open", true);
            parentKey.Close();
            ex_key.CreateSubKey("command").Close();
            parentKey = ex_key;
            ex_key = ex_key.OpenSubKey("command", true);
            parentKey.Close();
            // For example, C:\App\x.exe gives "C:\App\x.exe" "%1"; the quotes keep paths with
            // spaces intact, and %1 receives the file being opened.
            string FileVal = "\"" + Filename + "\" " + "\"%1\"";
            ex_key.SetValue("", FileVal);
            ex_key.Close();
            myRegistryKey.Close();
        }
    }
}
