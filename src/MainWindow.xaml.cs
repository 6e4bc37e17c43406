/*
 * Runs a single prompt-and-verify flow while the main window is being initialized. The user is
 * asked to start a program and then pick its executable in a file dialog. Names found in a fixed
 * list are rejected. Otherwise the code finds a running process with the same base name, copies
 * the chosen full path to the clipboard, terminates that process and reports the path. The paths
 * traced below, including the catch-all handler, each end in a call to Close on the window.
 */
using System;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Forms;
using MessageBox = System.Windows.MessageBox;

namespace GShadePathDetector
{
    public partial class App : System.Windows.Application
    {
    }

    public partial class MainWindow : Window
    {

        /// <summary>
        /// File names that are refused as installation targets. They are matched against the bare
        /// file name only, with an exact, case-sensitive comparison, so an entry matches one
        /// spelling only; for example, both "AWESOMIUM_PROCESS.EXE" and "awesomium_process.exe" are
        /// listed.
        /// </summary>
        private readonly string[] exeBlacklist =
        {
            "0ggngTester.exe",
            "7za.exe",
            "ActivationUI.exe",
            "AddonPeds Editor.exe",
            "AdminX.exe",
            "AlchemyPlugin.exe",
            "Archive2.exe",
            "AWESOMIUM_PROCESS.EXE",
            "awesomium_process.exe",
            "BeamNG.drive.exe",
            "BeamNG.drive.x86.exe",
            "BeamNG.drive.x86.ui.exe",
            "bg3_dx11.exe",
            "Black Desert Online Launcher.exe",
            "BlackDesert32.exe",
            "BlackDesertEAC.exe",
            "BlackDesertLauncher.exe",
            "BlackDesertPatcher32.exe",
            "BRException.exe",
            "brwc.exe",
            "brwc_swtor.exe",
            "BsSndRpt64.exe",
            "CatznipViewer_AVX2.exe",
            "CatznipViewer_AVX2_NoManifest.exe",
            "CatznipViewer_NoManifest.exe",
            "CefSharp.BrowserSubprocess.exe",
            "ChromiumRenderer.exe",
            "CleanUninstall.exe",
            "Cleanup.exe",
            "Client_tos.exe",
            "CoherentUI_Host.exe",
            "ColladaSuperCharger.exe",
            "CrashReportClient.exe",
            "CrashReporter.exe",
            "CrashReporterX64.exe",
            "CrashSender.exe",
            "CrashSender1405.exe",
            "CrypticError.exe",
            "console.64.exe",
            "console.86.exe",
            "crashhandler.exe",
            "crashpad_handler.exe",
            "crtcheck.exe",
            "crypticError.exe",
            "crypticErrorX64.exe",
            "DCGAME.START.EXE",
            "DCUOOPTIONS.EXE",
            "DGCefBrowser.exe",
            "DnAutoUpdate.exe",
            "DragonNest.exe",
            "DXSETUP.exe",
            "d3dGear.exe",
            "d3dGear64.exe",
            "dbxMotionPanel.exe",
            "dedicatedServer.exe",
            "dnlauncher.exe",
            "dullahan_host.exe",
            "EasyAntiCheat_Setup.exe",
            "EDITBIN.exe",
            "ESORequirementChecker.exe",
            "FarmingSimulator2019.exe",
            "FiveM_Diag.exe",
            "Fo76ini.exe",
            "ffdshow.exe",
            "ffxiv.exe",
            "ffxivboot.exe",
            "ffxivboot64.exe",
            "ffxivconfig.exe",
            "ffxivconfig64.exe",
            "ffxivlauncher.exe",
            "ffxivlauncher64.exe",
            "ffxivsetup.exe",
            "ffxivsetup_ft.exe",
            "ffxivsysinfo.exe",
            "ffxivsysinfo64.exe",
            "ffxivupdater.exe",
            "ffxivupdater64.exe",
            "GameLauncherChildProcess.exe",
            "GTAVLanguageSelect.exe",
            "GTAVLauncher.exe",
            "Gw2.exe",
            "ImagineUpdate.exe",
            "install.exe",
            "iRacingLauncher64.exe",
            "iRacingLocalServer64.exe",
            "iRacingService64.exe",
            "iRacingUI.exe",
            "iRacingUpdater.exe",
            "jabswitch.exe",
            "jamp.exe",
            "java-rmi.exe",
            "javacpl.exe",
            "javaw.exe",
            "javaws.exe",
            "jjs.exe",
            "jp2launcher.exe",
            "keytool.exe",
            "kinit.exe",
            "klist.exe",
            "ktab.exe",
            "LariLauncher.exe",
            "Launcher-Utility.exe",
            "LAUNCHMEFIRST.EXE",
            "LaunchPad.exe",
            "launcher.exe",
            "Launcher.exe",
            "launchercli.exe",
            "launcherDiag.exe",
            "launcherRestartMsg.exe",
            "LINK.EXE",
            "LotroLauncher.exe",
            "lotrobrowserhelper.exe",
            "lotroclient.exe",
            "lotroclient_awesomium.exe",
            "MBIILauncher.exe",
            "ModMaker.exe",
            "mbiided.x86.exe",
            "mysleep.exe",
            "NeosLauncher.exe",
            "NeosmonServer.exe",
            "Neverwinter.exe",
            "NFS16_trial.exe",
            "OPTIONSLAUNCH.EXE",
            "openjk_sp.x86.exe",
            "openjkded.x86.exe",
            "orbd.exe",
            "PERS.exe",
            "PlayGTAV.exe",
            "PSO2 Tweaker.exe",
            "pack200.exe",
            "policytool.exe",
            "pso2cloud.exe",
            "pso2download.exe",
            "pso2launcher.exe",
            "pso2predownload.exe",
            "pso2startup.exe",
            "pso2updater.exe",
            "QtWebEngineProcess.exe",
            "REDEngineErrorReporter.exe",
            "REDprelauncher.exe",
            "Remnant.exe",
            "RemoteCrashSender.exe",
            "Rockstar-Games-Launcher.exe",
            "RoRLauncher.exe",
            "RoRUpdater.exe",
            "rmid.exe",
            "rmiregistry.exe",
            "SetupAssociations.exe",
            "Slices2VolumeTex.exe",
            "SLPlugin.exe",
            "SLVoice.exe",
            "SLVersionChecker.exe",
            "Social-Club-Setup.exe",
            "SWGEmu.exe",
            "SWGLegendsLauncher.exe",
            "servertool.exe",
            "setup.exe",
            "setup_redlauncher.exe",
            "slplugin.exe",
            "ssvagent.exe",
            "stopit.exe",
            "support.exe",
            "Tl.exe",
            "Touchup.exe",
            "TS4.exe",
            "tnameserv.exe",
            "tos.exe",
            "UE3ShaderCompileWorker.exe",
            "Uninstall The Elder Scrolls Online.exe",
            "UNINSTALLER.EXE",
            "UnityCrashHandler64.exe",
            "UnrealCEFSubProcess.exe",
            "UnrealLightmass.exe",
            "Update.exe",
            "unins000.exe",
            "uninst.exe",
            "uninst2.exe",
            "unpack200.exe",
            "upload_crash.exe",
            "VC_REDIST.X86.EXE",
            "VintagestoryServer.exe",
            "VSCrashReporter.exe",
            "vc2010_redist_x86.exe",
            "vc2012_redist_x64.exe",
            "vc2012_redist_x86.exe",
            "vc2013_redist_x64.exe",
            "vc2013_redist_x86.exe",
            "vc2015_redist_x64.exe",
            "vc2015_redist_x86.exe",
            "vc2017_redist_x64.exe",
            "vc2017_redist_x86.exe",
            "vcredist_x86.exe",
            "vcredist_x64.exe",
            "vcredist2013_x64.exe",
            "vcredist2015_x64.exe",
            "vhacd.exe",
            "vp6install.exe",
            "WAR-64.exe",
            "WindowsInstaller.exe",
            "WWS_CRASHREPORT_UPLOADER.EXE",
            "win_crash_logger.exe",
            "windowsdesktop-runtime-3.1.8-win-x64.exe",
            "wow_helper.exe",
            "wws_crashreport_uploader.exe",
            "xm.exe",
            "youtube-dlc.exe",
            "ZFGameBrowser.exe",
            "ZoCrashReporter.exe",
            "zosSteamRemover.exe",
            "zosSteamStarter.exe"
        };

        /// <summary>
        /// Does all the work during initialization, before the window has any chance to be used,
        /// and reaches Close on the paths below. The prompt order matters: the process lookup later
        /// only succeeds if the program is already running when the user confirms the first message
        /// box.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            // Any exception in the flow falls through to the catch below, which shows the "failed
            // to locate" message and closes. That includes a null process from the lookup or an
            // error reading process state.
            try
            {
                // Starts browsing at the system drive from the environment (for example "C:").
                // Both existence checks are on, so the dialog only returns OK for an existing file
                // path.
                OpenFileDialog fileDialog = new OpenFileDialog
                {
                    InitialDirectory = Environment.GetEnvironmentVariable("SystemDrive"),
                    Title = "Select a .exe file.",
                    DefaultExt = "exe",
                    Filter = "exe files (*.exe)|*.exe",
                    CheckFileExists = true,
                    CheckPathExists = true
                };

                // Blocks until the user confirms, which gives them time to launch the target
                // program before its path is chosen.
                MessageBox.Show("Please launch your executable and afterwards click OK to select its path for verification.", "GShade Path Detector", MessageBoxButton.OK, MessageBoxImage.Question);
                // Uses the Windows Forms dialog, so the result is compared against
                // System.Windows.Forms.DialogResult values rather than the WPF nullable bool.
                DialogResult result = fileDialog.ShowDialog();

                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    // Full path as selected; it is what ends up on the clipboard.
                    string executablePath = fileDialog.FileName;
                    // Only the name with extension is kept for matching. For example,
                    // "D:\Games\foo\game.exe" gives "game.exe".
                    string executableName = Path.GetFileName(executablePath);

                    // A linear scan over the whole list, stopping at the first exact match.
                    foreach (string exe in exeBlacklist)
                    {
                        // Ordinal string equality, so "Launcher.exe" and "launcher.exe" are
                        // matched only because both appear in the list.
                        if (exe == executableName)
                        {
                            MessageBox.Show(executableName + " is not a valid executable for GShade installation. Please select the proper executable and try again.", "GShade Path Detector", MessageBoxButton.OK, MessageBoxImage.Error);
                            // Returning here skips the dispose and the second Close at the end of
                            // the try block.
                            Close();
                            return;
                        }
                    }

                    // Process names carry no extension, so ".exe" is stripped (the replacement is
                    // case-sensitive and removes every occurrence); "game.exe" becomes "game".
                    // When several processes share the name, the first one returned is used. When
                    // none does, FirstOrDefault yields null, and the next line throws into the
                    // catch handler.
                    Process executableProcess = Process.GetProcessesByName(executableName.Replace(".exe", "")).FirstOrDefault();

                    // A matching process that has already finished is treated the same as one not
                    // found.
                    if (executableProcess.HasExited)
                    {
                        MessageBox.Show("Failed to locate the selected executable process. Please launch the executable and then try again.", "GShade Path Detector", MessageBoxButton.OK, MessageBoxImage.Error);
                        Close();
                    }

                    else
                    {
                        // Copied before the process is killed, so the path is on the clipboard
                        // even if killing fails and the catch message appears instead.
                        System.Windows.Forms.Clipboard.SetText(executablePath);
                        // Terminates the matched process without a graceful shutdown, so its files
                        // are no longer held open by it.
                        executableProcess.Kill();
                        // The message text tells the user the path was copied and the program was
                        // closed; both steps above have already run by the time it appears.
                        MessageBox.Show("Path to your selected executable: \r\n\r\n" + executablePath + "\r\n\r\nThis path has been copied to your clipboard, and you can paste it into the GShade Installer or GShade Control Panel.\r\n\r\nThe executable was closed so that you can install GShade to it.",
                                        "GShade Path Detector", MessageBoxButton.OK, MessageBoxImage.Information);
                        Close();
                    }
                }

                else if (result == System.Windows.Forms.DialogResult.Cancel)
                {
                    // Cancel means no file was picked, so the window just closes with no message.
                    Close();
                }

                else if (result == System.Windows.Forms.DialogResult.Abort)
                {
                    // An Abort result is also handled by closing silently.
                    Close();
                }

                // Releases the dialog once its result has been read; reached after every branch
                // except the blacklist return.
                fileDialog.Dispose();
                // Closes the window for any remaining dialog result that none of the branches
                // above handled, and again after the branches that already closed it.
                Close();

            }

            catch
            {
                // Shared message for every exception in the flow, whether the process was missing,
                // its state could not be read, or a clipboard or kill call failed.
                MessageBox.Show("Failed to locate the selected executable process. Please launch the executable and then try again.", "GShade Path Detector", MessageBoxButton.OK, MessageBoxImage.Error);
                Close();
            }
        }
    }
}
