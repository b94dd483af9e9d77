/*
 * In server mode Main prepares the file manager and workflow, then starts two background threads,
 * one checking the files and one checking the licence every second. After the TCP server starts,
 * the main thread polls the workflow's flags every Set_ServerLoopSleep milliseconds. The script is
 * created only once it is enabled, all files are checked, the licence is OK and ScriptWait is
 * false; a restart request is honoured only in that same state.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using Server.Script;

namespace Server
{
    /// <summary>
    /// Starts the server: config, device inventory, the script function reference, the file and
    /// licence checks, the TCP server, then runs the project's script while it may. With the name
    /// of a ClassTCPTests routine as first argument it runs that routine instead.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            try
            {
                // GetMethod finds only a public static method with exactly that name; any other
                // first argument falls through to server mode.
                MethodInfo test = args.Length > 0 ? typeof(ClassTCPTests).GetMethod(args[0], BindingFlags.Public | BindingFlags.Static) : null;
                // The arguments after the name are padded with nulls or cut to the routine's
                // parameter count: for two parameters and args {name, a}, the routine gets {a,
                // null}.
                if (test != null)
                {
                    // Missing addresses are null: testSimple then leaves out that side.
                    test.Invoke(null, args.Skip(1).Concat(new string[test.GetParameters().Length]).Take(test.GetParameters().Length).ToArray());
                    // Exits as soon as the routine returns, without starting the server.
                    Environment.Exit(0);
                }

                ClassFileManager fileManager = ClassFileManager.Instance;
                ClassServerWorkflowManager workflow = ClassServerWorkflowManager.Instance;
                fileManager.Init();
                // The config file is put in place before workflow.Init runs.
                if (!fileManager.FileSettingsExist())
                {
                    fileManager.CopyConfig();
                }
                workflow.Init();

                new ClassScriptDocGen(Settings.Default.working_dir + "/ScriptFunctions.html").generate(ClassScriptInterface.getLUAFunctions());

                // Both checks run on background threads, so neither keeps the process alive.
                new Thread(fileManager.CheckAllFiles) { IsBackground = true }.Start();
                new Thread(() =>
                {
                    while (true)
                    {
                        workflow.CheckLicence();
                        Thread.Sleep(1000);
                    }
                }) { IsBackground = true }.Start();

                TCP.ClassTCPDalberenServer server = new TCP.ClassTCPDalberenServer();
                // A null address from getIPAddress is passed on to init; a failed init or start
                // logs and returns from Main.
                if (!server.init(ClassTCPIPAddress.getIPAddress(workflow.Set_IP), workflow.Set_Port) || !server.start())
                {
                    ClassLogger.Instance.OutputConsoleAndFile("Program.Main: TCP server not started", 891, ConsoleColor.Red, true);
                    return;
                }
                ClassLogger.Instance.OutputConsoleAndFile("Program.Main: listening on " + workflow.Set_IP + ":" + workflow.Set_Port, 888, ConsoleColor.Green, true);

                while (true)
                {
                    if (workflow.GetStatusScriptEnabled() && workflow.AllFilesChecked && workflow.LicenceOK && !workflow.ScriptWait)
                    {
                        // While InitScript is false, each pass creates a script manager and tries
                        // ScriptManagerInit again, so a failed init is retried every loop.
                        if (!workflow.InitScript)
                        {
                            workflow.ScriptManagerCreate();
                            workflow.InitScript = workflow.ScriptManagerInit(new ClassProject(fileManager.PathProject, fileManager.PathScriptFile));
                        }
                        // A restart reinitialises with the current project paths and clears the
                        // request even if that init fails, which leaves InitScript false for the
                        // next pass.
                        if (workflow.GetStatusScriptRestart())
                        {
                            workflow.ScriptManagerDestroy();
                            workflow.InitScript = workflow.ScriptManagerInit(new ClassProject(fileManager.PathProject, fileManager.PathScriptFile));
                            workflow.SetStatusScriptRestart(false);
                        }
                    }
                    // Runs on every pass, whether or not the script conditions held.
                    Thread.Sleep(workflow.Set_ServerLoopSleep);
                }
            }
            catch (Exception ex)
            {
                ClassLogger.Instance.OutputConsoleAndFile("Program.Main", 891, ConsoleColor.Red, ex, true);
            }
        }
    }
}
