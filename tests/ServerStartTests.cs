/*
 * Starts the built server as a separate dotnet process and checks it only from outside, through
 * its port, its files and its output. _startServer runs Server.dll from the test output folder in
 * a chosen working folder, with standard output redirected, and passes any extra arguments. The
 * first test prepares a temporary folder holding a config set to a free port, plus a script and a
 * licence under working/project. It then queries the server over JSON and checks the files the
 * server created under working. The second test starts a named routine and expects the process to
 * exit with a known line.
 */
using System.Diagnostics;
using Genius.TCP;
using Server.Script;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The program itself, started as a user starts it.
    /// </summary>
    public class ServerStartTests
    {
        private static Process _startServer(string WorkingFolder, params string[] Args)
        {
            ProcessStartInfo info = new ProcessStartInfo("dotnet") { WorkingDirectory = WorkingFolder, RedirectStandardOutput = true };
            // Server.dll is taken from the tests' own build folder, while the process runs in
            // WorkingFolder, so relative paths resolve against the prepared folder.
            info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Server.dll"));
            foreach (string arg in Args)
            {
                info.ArgumentList.Add(arg);
            }
            return Process.Start(info);
        }

        [Fact]
        public void StartCopiesConfigAnswersOnItsPortAndKeepsTheScriptBehindTheLicence()
        {
            string dir = Path.Combine(Path.GetTempPath(), "dalberen-start-" + Guid.NewGuid().ToString("N"));
            string work = Path.Combine(dir, "working");
            int port = Setup.FreePort();
            Directory.CreateDirectory(Path.Combine(dir, "Config"));
            // The template is read from the test's current folder and only the exact text
            // <Port>5050</Port> is replaced; any other spelling leaves the port unchanged.
            File.WriteAllText(Path.Combine(dir, "Config", "config.xml"), File.ReadAllText("Config/config.xml").Replace("<Port>5050</Port>", "<Port>" + port + "</Port>"));
            Directory.CreateDirectory(Path.Combine(work, "project", "scripts"));
            Directory.CreateDirectory(Path.Combine(work, "project", "licence"));
            // The script writes script_ran.txt relative to the server's current folder, which is
            // dir, so that file would only appear there if dalberen_init ran.
            File.WriteAllText(Path.Combine(work, "project", "scripts", "dalberen_main.osf"), "function dalberen_init() local f = io.open('script_ran.txt', 'w') f:write('ran') f:close() end");
            File.WriteAllText(Path.Combine(work, "project", "licence", "licence.xml"), "<ClassLicence><activ>true</activ><expiration_date>2999-01-01T00:00:00</expiration_date></ClassLicence>");

            Process server = _startServer(dir);
            // Output is drained in the background and discarded so the child never blocks on a
            // full redirected pipe.
            _ = server.StandardOutput.ReadToEndAsync();
            try
            {
                using (JsonClient client = new JsonClient(port))
                {
                    ClassTCPStructureJSON answer = client.Request(ClassTCPPacketTypeJSON.PacketTypeJSON.CommandServer, null, ClassTCPPacketTypeServerCommands.ServerCommands.GetServerPCInfos);
                    Assert.False(String.IsNullOrEmpty(((ClassTCPStructureJSON_TF_PC)answer.TranferJSONObj).IdStr));
                }
                Assert.True(File.Exists(Path.Combine(work, "Config", "config.xml")));
                Assert.True(Directory.Exists(Path.Combine(work, "Download")));
                Assert.Contains("Virtual Camera 0", File.ReadAllText(Path.Combine(work, "Info_Devices.txt")));
                string html = File.ReadAllText(Path.Combine(work, "ScriptFunctions.html"));
                // Splitting on class="card" yields one piece more than there are occurrences, so
                // subtracting one gives the card count, which must equal the function count.
                Assert.Equal(ClassScriptInterface.getLUAFunctions().Length, html.Split("class=\"card\"").Length - 1);
                Assert.Contains("<h2>IOAdd</h2>", html);
                // The same generator is also run inside the test process, writing into the test's
                // own folder, and its file is removed again.
                Assert.True(new ClassScriptDocGen("ScriptFunctions.html").generate(ClassScriptInterface.getLUAFunctions()));
                File.Delete("ScriptFunctions.html");

                // WaitFor treats an IOException from a log still being written as not yet there
                // and gives up after its default of 5000 ms.
                Assert.True(Setup.WaitFor(() => File.Exists(Path.Combine(work, "server.log")) && File.ReadAllText(Path.Combine(work, "server.log")).Contains("List complete!")));
                // A further 1.5 s after the log line gives the script time to run before its
                // absence is asserted.
                Thread.Sleep(1500);
                Assert.False(File.Exists(Path.Combine(dir, "script_ran.txt")));
            }
            finally
            {
                // The whole process tree is killed and awaited before deletion, so the folder is
                // no longer in use when it is removed.
                server.Kill(true);
                server.WaitForExit();
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void TestRoutineRunsInsteadOfTheServerAndEnds()
        {
            Process routine = _startServer(AppContext.BaseDirectory, "testSendAndWaitForResponse", "127.0.0.1");
            Task<string> output = routine.StandardOutput.ReadToEndAsync();
            try
            {
                // ReadToEndAsync completes once the routine exits and closes its output, so
                // output.Result does not block after a successful wait.
                Assert.True(routine.WaitForExit(30000));
                Assert.Contains("Yeah! WurstBrotsalat!", output.Result);
            }
            finally
            {
                // Kill is only reached if the 30 s wait timed out or an assertion threw while the
                // process was still running.
                if (!routine.HasExited)
                {
                    routine.Kill(true);
                }
            }
        }
    }
}
