using System;
using System.Windows;

namespace WpfExpander
{
	public class FileAssociation
	{
		//call this to show the default app selection for the given extension / app 
		public static void ShowAssDialog(string appName)
		{
            try
            {
                OperatingSystem os = Environment.OSVersion;
                Version v = os.Version;
                // Windows before major version 10 gets the legacy advanced association dialog for
                // appName. Version 10 and later opens the Settings default-apps page instead,
                // where appName is not used. Any failure shows a message box rather than throwing.
                if (v.Major < 10)
                { //if less than windows 10, do this
                    ApplicationAssociationRegistrationUI dlgAppAssocReg = new ApplicationAssociationRegistrationUI();
                    IApplicationAssociationRegistrationUI pdlgAppAssocReg = (IApplicationAssociationRegistrationUI)dlgAppAssocReg;
                    pdlgAppAssocReg.LaunchAdvancedAssociationUI(appName);
                }
                else
                { //if windows 10, do this
                    ApplicationActivationManager appActiveManager = new ApplicationActivationManager(); var windowsid = "windows.immersivecontrolpanel_cw5n1h2txyewy!microsoft.windows.immersivecontrolpanel"; var parameters = "page=SettingsPageAppsDefaults"; uint pid;
                    appActiveManager.ActivateApplication(windowsid, parameters, ActivateOptions.None, out pid);
                }
            }
            catch (Exception ) //TLP:IGNORE
            { 
                MessageBox.Show("The file association dialog could not be opened.  Try re-installing and chosing the repair option");
            }
		}

		//returns true when the given file extension is associated with the given app
		public static bool IsAssociated(string app, string ext)
		{
			// Asks whether app is the effective default for ext, such as ".zip". Any failure
			// returns true, so callers treat an unanswerable check as already associated.
			try
			{
                ApplicationAssociationRegistration ass = new ApplicationAssociationRegistration(); //TLP:IGNORE
				IApplicationAssociationRegistration IAss = (IApplicationAssociationRegistration)ass;
				return IAss.QueryAppIsDefault(ext, AssociationType.AT_FILEEXTENSION,
					AssociationLevel.AL_EFFECTIVE, app);
			}
			catch 
			{
				return true;
			}
			
		}


	}
}
