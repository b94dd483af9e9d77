/*
 * Tests the project and script side of the shared workflow manager, both through the JSON client
 * inherited from ServerConnection and by direct calls. _scriptStart writes a script to the
 * project's script path, creates the script manager and initialises it with the project. Dispose
 * destroys that manager before the base cleanup, so no script keeps running after a test. Because
 * the workflow and file managers are shared instances, flags such as ScriptWait stay set for the
 * next test unless a test resets them.
 */
using System.IO.Compression;
using Genius.TCP;
using Server;
using Xunit;
using PT = Genius.TCP.ClassTCPPacketTypeJSON.PacketTypeJSON;
using SC = Genius.TCP.ClassTCPPacketTypeServerCommands.ServerCommands;

namespace Tests
{
    /// <summary>
    /// Project upload, the script commands, and the project's script as the start runs it once the
    /// licence lets it.
    /// </summary>
    public class ProjectTests : ServerConnection
    {
        private readonly ClassServerWorkflowManager _workflow = ClassServerWorkflowManager.Instance;
        private readonly ClassFileManager _files = ClassFileManager.Instance;

        public override void Dispose()
        {
            _workflow.ScriptManagerDestroy();
            base.Dispose();
        }

        private bool _scriptStart(string Script)
        {
            // The script folder may not exist yet in a fresh working directory, so it is created
            // before the file is written.
            Directory.CreateDirectory(Path.GetDirectoryName(_files.PathScriptFile));
            File.WriteAllText(_files.PathScriptFile, Script);
            _workflow.ScriptManagerCreate();
            // Returns the manager's init result, which the tests use to tell a loadable script
            // from one that does not parse.
            return _workflow.ScriptManagerInit(new ClassProject(_files.PathProject, _files.PathScriptFile));
        }

        [Fact]
        public void UploadedProjectIsSavedAnsweredAndExtracted()
        {
            string zip = Path.Combine(Path.GetTempPath(), "project-" + Guid.NewGuid().ToString("N") + ".zip");
            // The archive holds a single script entry, whose text is later expected at
            // PathScriptFile.
            using (ZipArchive archive = ZipFile.Open(zip, ZipArchiveMode.Create))
            using (StreamWriter writer = new StreamWriter(archive.CreateEntry("scripts/dalberen_main.osf").Open()))
            {
                writer.Write("function dalberen_init() end");
            }
            Directory.CreateDirectory(_files.PathProject);
            // A leftover file in the project folder shows whether the upload replaces the folder
            // or merges into it.
            File.WriteAllText(Path.Combine(_files.PathProject, "old.txt"), "old project");
            try
            {
                _client.SendFile(zip);
                // The transfer answer is read first. Extraction is then polled with WaitFor rather
                // than assumed to be done.
                ClassTCPStructureJSON answer = _client.Answer();
                Assert.Equal(PT.FileTransferInfo, answer.Type);
                Assert.True(((ClassTCPStructureJSON_TF_FileTransferInfo)answer.TranferJSONObj).TransferSuccessful);
                // The received file is stored under PathDownload with the same name and identical
                // bytes.
                Assert.Equal(File.ReadAllBytes(zip), File.ReadAllBytes(Path.Combine(_files.PathDownload, Path.GetFileName(zip))));
                Assert.True(Setup.WaitFor(() => !File.Exists(Path.Combine(_files.PathProject, "old.txt")) && File.Exists(_files.PathScriptFile)
                    && File.ReadAllText(_files.PathScriptFile) == "function dalberen_init() end"));
            }
            finally
            {
                File.Delete(zip);
            }
        }

        [Fact]
        public void ScriptCommandsDoWhatTheirHandlersSay()
        {
            // Before any script has been started here, ScriptDestroy answers with SimpleStatus
            // false.
            Assert.False(_client.Request(PT.CommandServer, null, SC.ScriptDestroy).SimpleStatus);

            Assert.True(_scriptStart("function dalberen_init() end"));
            // InitScript is set by hand so the test can see that ScriptDestroy clears it.
            _workflow.InitScript = true;
            Assert.True(_client.Request(PT.CommandServer, null, SC.ScriptDestroy).SimpleStatus);
            Assert.False(_workflow.InitScript);
            // ScriptDestroy leaves ScriptWait set; the ScriptStart below is what clears it.
            Assert.True(_workflow.ScriptWait);

            // This is sent without reading an answer; its effect is observed through ScriptWait
            // instead.
            _client.Send(new ClassTCPStructureJSON { Type = PT.CommandServer, ServerCommand = SC.ScriptStart });
            Assert.True(Setup.WaitFor(() => !_workflow.ScriptWait));

            Assert.True(_scriptStart("function dalberen_init() end"));
            // ScriptDeletMainOSF removes the script file itself.
            Assert.True(_client.Request(PT.CommandServer, null, SC.ScriptDeletMainOSF).SimpleStatus);
            Assert.False(File.Exists(_files.PathScriptFile));

            File.WriteAllText(Path.Combine(_files.PathProject, "data.txt"), "project data");
            Assert.True(_client.Request(PT.CommandServer, null, SC.ProjectDelet).SimpleStatus);
            // ProjectDelet empties the project folder and, like ScriptDestroy, sets ScriptWait.
            Assert.Empty(Directory.GetFileSystemEntries(_files.PathProject));
            Assert.True(_workflow.ScriptWait);
            // ScriptWait is reset because the manager is shared, and a set flag would carry over
            // into later tests.
            _workflow.ScriptWait = false;
        }

        [Fact]
        public void ScriptRunsOnTimerWithVisionTextFileAndTemplate()
        {
            string output = Path.Combine(Setup.WorkingDir, "script-output.txt");
            string template = Path.Combine(Setup.WorkingDir, "template.xml");
            string report = Path.Combine(Setup.WorkingDir, "report.xml");
            File.WriteAllText(template, "<report><tick>###tick###</tick></report>");
            Directory.CreateDirectory(_files.PathProject);
            File.WriteAllBytes(Path.Combine(_files.PathProject, "screen.png"), new byte[] { 1, 2, 3 });
            // The placeholders OUTPUT, TEMPLATE and REPORT are replaced with real paths before the
            // script runs. The init adds a file IO and a 50 ms timer, opens the virtual device,
            // sets up a screen, a viewport and an ROI with id 7, and loads the XML template. Each
            // timer trigger appends one line of results. The trigger whose message is '1' also
            // fills the template and saves the report.
            string script = @"
function dalberen_init()
    Dalberen:IOAdd('File', 'Out', 'Path=OUTPUT')
    Dalberen:IOInit('Out')
    local types = Dalberen:deviceGetAvailableTypes()
    Dalberen:deviceInit(types[0], Dalberen:deviceGetConnected(types[0])[0], 'Width=800')
    Dalberen:deviceOpen()
    Dalberen:deviceStart()
    Dalberen:screenAdd('Main', 'screen.png')
    Dalberen:screenSetActive('Main')
    Dalberen:viewportAdd(1, 'Display', {0, 0, 1, 0, 1, 1, 0, 1}, {4, 3})
    Dalberen:roiAdd(7, 'Value', {0.2, 0.2, 0.5, 0.2, 0.5, 0.5}, 1)
    report = Dalberen:XMLInit('report')
    Dalberen:XMLLoadTemplate('report', 'TEMPLATE')
    Dalberen:IOAdd('Timer', 'Tick', 'Interval=50')
    Dalberen:IOInit('Tick')
end
function dalberen_trigger(input, message)
    Dalberen:deviceCapture()
    Dalberen:IOSend('Out', 'write', input, message, tostring(Dalberen:roiNameToId('Value')), tostring(Dalberen:viewportVisible(1, 0.001)), tostring(Dalberen:textIs('World', 'Word', 2)), Dalberen:textCompare('Wrld', {'Hello', 'World'}, 2))
    if message == '1' then
        Dalberen:XMLReplaceKeyWithValue('report', '###tick###', message)
        report:save('REPORT')
    end
end
function dalberen_destroy()
    Dalberen:IOSend('Out', 'write', 'destroyed')
end
".Replace("OUTPUT", output).Replace("TEMPLATE", template).Replace("REPORT", report);
            try
            {
                Assert.True(_scriptStart(script));
                // Three lines mean the timer has triggered at least three times.
                Assert.True(Setup.WaitFor(() => File.Exists(output) && File.ReadAllLines(output).Length >= 3));
                Assert.True(_workflow.ScriptManagerDestroy());
                string[] lines = File.ReadAllLines(output);
                // Each line holds the input name, the tick count as the message, the ROI id 7 from
                // roiNameToId, the two true results of viewportVisible and textIs, and the text
                // textCompare returned for "Wrld".
                Assert.Equal("Tick 1 7 true true World", lines[0]);
                Assert.Equal("Tick 2 7 true true World", lines[1]);
                // dalberen_destroy runs during ScriptManagerDestroy, so its line comes last.
                Assert.Equal("destroyed", lines[lines.Length - 1]);
                // Four timer intervals pass. An unchanged line count shows that destroying the
                // script also stopped the timer.
                Thread.Sleep(200);
                Assert.Equal(lines.Length, File.ReadAllLines(output).Length);
                // Only the tick with message '1' replaced the key, so the saved report holds 1.
                Assert.Equal("<report><tick>1</tick></report>", File.ReadAllText(report));

                // A script that does not parse fails ScriptManagerInit. With no script running,
                // ScriptManagerDestroy then reports false.
                Assert.False(_scriptStart("function dalberen_init( end"));
                Assert.False(_workflow.ScriptManagerDestroy());
            }
            finally
            {
                File.Delete(output);
            }
        }
    }
}
