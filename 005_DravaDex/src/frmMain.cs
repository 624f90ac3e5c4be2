/*
 * Looks for older products by product code in the machine's uninstall registry key when the form
 * loads, and offers to remove each one it finds with a quiet msiexec run. The answer is recorded
 * in the shared proceed and foundOlderSetup fields, and the end of frmMain_Load reads them to pick
 * one of three outcomes: install at once, install after a ten-tick timer delay, or exit without
 * installing. The new package is launched by a separate msiexec run that is not awaited, and the
 * application exits right after.
 */
using Microsoft.Win32;
using System;
using System.Windows.Forms;

namespace DravaDex
{
    public partial class frmMain : Form
    {
        /// <summary>
        /// Both Process objects live as long as the form and are reused; Install_New_Version calls
        /// Close on unInstall again before starting the install.
        /// </summary>
        public System.Diagnostics.Process unInstall = new System.Diagnostics.Process();
        public System.Diagnostics.Process install = new System.Diagnostics.Process();

        public frmMain()
        {
            InitializeComponent();
        }
        public void Un_Install_Previous(String productName, String versionString, String productID)
        {
            try
            {
                // Set before the dialog, so any matched product counts as found whatever the user
                // answers.
                foundOlderSetup = true;
                if (MessageBox.Show("This will install Velledex Process Management FF Device DTM v1.2.20.1.\n\nFound "
                    + productName + " v" + versionString + ".\n\nWant to uninstall previous version and install newer version?", "Velledex Process Management FF Device DTM Library",
                            MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.Yes)
                {
                    // With several matches each one gets its own prompt, and proceed keeps only
                    // the last answer.
                    proceed = 1;

                    unInstall.StartInfo.FileName = "msiexec.exe";
                    
                    // /x with a product code removes that product and /q hides the installer UI.
                    unInstall.StartInfo.Arguments = "/q /x " + productID;
                    unInstall.Start();
                    // WaitForExit holds until msiexec has finished, and Close then releases the
                    // handle. The ten-second timer gives the pause before the install starts.
                    unInstall.WaitForExit();
                    unInstall.Close();
                }
                else
                {
                    proceed = 2;
                }
            }
            catch (Exception)
            {
            }
        }

        public void Install_New_Version()
        {
            try
            {
                unInstall.Close();
                install.StartInfo.FileName = "msiexec.exe";
                // The path is quoted so a startup folder containing spaces stays one argument,
                // giving /i"...\EltaVelSetup.msi".
                install.StartInfo.Arguments = "/i" + '"' + Application.StartupPath + "\\EltaVelSetup.msi" + '"';
                // Nothing waits for this process; Close only releases the handle, so the installer
                // keeps running after the application exits.
                install.Start();
                install.Close();
            }
            catch (Exception)
            {
            }
        }
        
        public void Found_Previous_Message(String productName, String versionString)
        {
            try
            {
                foundOlderSetup = true;
                MessageBox.Show("This will install Velledex Process Management FF Device DTM v1.2.20.\n\nFound "
                                    + productName + " v" + versionString + " on your machine.\n\nManually uninstall previous version and try again.", "Velledex Process Management FF Device DTM Library",
                                    MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
            catch (Exception)
            {
            }
        }
        private void frmMain_Load(object sender, EventArgs e)
        {

            // Opened read-only; each subkey name is compared exactly against the four product
            // codes below.
            RegistryKey key = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\Windows\\\\CurrentVersion\\\\Uninstall", false);

            string[] snames = key.GetSubKeyNames();

            foreach (string productCode in snames)
            {

                switch (productCode)
                {
                    case "{6149BB6B-C6D1-499E-A962-53A3420897A6}":
                        {
                            Un_Install_Previous("Velledex iDTM-FOUNDATION fieldbus", "2.00.73.03", productCode);
                            break;
                        }

                    case "{C5E4A490-47A4-4F6E-AEA3-623129C054E7}":
                        {
                            Un_Install_Previous("Velledex Process Management FF Device DTM", "1.1.32", productCode);
                            break;
                        }
                    case "{30ED3B59-ED3B-4C2C-B19D-6F466E870251}":
                        {
                            Un_Install_Previous("Velledex Process Management FF Device DTM", "1.1.32.2", productCode); 
                            break;
                        }
                    case "{F2E642CE-9984-403E-93DD-6B8AEC1A1029}":
                        {
                            Un_Install_Previous("Velledex Process Management FF Device DTM", "1.1.32.5", productCode); 
                            break;
                        }
                  
                }

            }

            
            
            // proceed is still 0 when nothing matched, so the new version is installed straight
            // away.
            if (proceed == 0)
            {
                Install_New_Version();
                Application.Exit();
            }
            else if (proceed == 1)
            {
                // Un_Install_Previous sets foundOlderSetup together with proceed 1, so the timer
                // branch is the one taken here.
                if (foundOlderSetup == true)
                {
                    tmr_Wait.Start();
                    timerCounter = 0;
                }
                else
                {
                    Install_New_Version();
                    Application.Exit();
                }
            }
            else if (proceed == 2)
            {
                // On a No answer foundOlderSetup is already true, so the application exits without
                // installing.
                if (foundOlderSetup == false)
                {
                    Install_New_Version();
                }
                Application.Exit();
                
            }
            
        }

        public bool foundOlderSetup;
        public int timerCounter;
        public int proceed;
        /// <summary>
        /// The designer sets a 1000 ms interval, so the tenth tick comes about ten seconds after
        /// the timer starts and triggers the install and exit.
        /// </summary>
        private void tmr_Wait_Tick(object sender, EventArgs e)
        {
            timerCounter++;
            if (timerCounter == 10)
            {
                Install_New_Version();
                timerCounter = 0;
                tmr_Wait.Stop();
                Application.Exit();
            }

        }
    }
}
