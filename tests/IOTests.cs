/*
 * Drives each IO class of the server through its common lifecycle: IOSetup with a trigger receiver
 * and a name, IOParameters with "Key=Value" strings, then IOInit, IOSend and IODestroy. IOSend
 * takes a command word followed by its arguments. In these tests it returns an empty array for
 * commands with no result, strings for reads, and null for what it rejects. Modbus and mail go to
 * local fakes on free ports. The console test swaps the process-wide Console streams.
 */
using Server.IO;
using Xunit;

namespace Tests
{
    public class IOTests
    {
        /// <summary>
        /// Records every trigger as "name:message". The lock is needed because triggers can arrive
        /// on the IO's own threads while the test reads the list.
        /// </summary>
        private class Recorder : InterfaceIO
        {
            public List<string> Triggers = new List<string>();

            public void trigger(string InputName, string Message)
            {
                lock (Triggers)
                {
                    Triggers.Add(InputName + ":" + Message);
                }
            }
        }

        /// <summary>
        /// Builds an IO that is already set up with a fresh Recorder under the name "io" and given
        /// its parameters, but not yet initialised, so each test decides whether IOInit should
        /// succeed.
        /// </summary>
        private static T _io<T>(params string[] Params) where T : ClassIOBase, new()
        {
            T io = new T();
            io.IOSetup(new Recorder(), "io");
            io.IOParameters(Params);
            return io;
        }

        [Fact]
        public void ModbusIOWritesAndReadsTheDevice()
        {
            using (ModbusResponder device = new ModbusResponder())
            {
                ClassIOModbus modbus = _io<ClassIOModbus>("IP=127.0.0.1", "Port=" + device.Port);
                Assert.True(modbus.IOInit());
                try
                {
                    // Writes return empty arrays. Reads return the value as text, with bools in
                    // .NET's "True" casing.
                    Assert.Empty(modbus.IOSend(new[] { "writeShort", "5", "-77" }));
                    Assert.Empty(modbus.IOSend(new[] { "writeFloat", "6", "2.5" }));
                    Assert.Empty(modbus.IOSend(new[] { "writeBool", "1", "true" }));
                    Assert.Equal(new[] { "-77" }, modbus.IOSend(new[] { "readShort", "5" }));
                    Assert.Equal(new[] { "2.5" }, modbus.IOSend(new[] { "readFloat", "6" }));
                    Assert.Equal(new[] { "True" }, modbus.IOSend(new[] { "readBool", "1" }));
                    // An unknown read type and a value that does not parse both give null rather
                    // than an exception.
                    Assert.Null(modbus.IOSend(new[] { "readDouble", "1" }));
                    Assert.Null(modbus.IOSend(new[] { "writeShort", "5", "many" }));
                }
                finally
                {
                    Assert.True(modbus.IODestroy());
                }
                // After IODestroy even a valid read gives null.
                Assert.Null(modbus.IOSend(new[] { "readShort", "5" }));
            }
        }

        [Fact]
        public void EMailIOSendsOneMail()
        {
            using (SmtpReceiver receiver = new SmtpReceiver())
            {
                ClassIOEMail mail = _io<ClassIOEMail>("Host=127.0.0.1", "Port=" + receiver.Port, "From=server@localhost", "To=operator@localhost");
                Assert.True(mail.IOInit());
                // The first argument becomes the subject and the rest appear in the body. Single
                // also proves that exactly one mail was delivered.
                Assert.Empty(mail.IOSend(new[] { "Alarm", "Line one", "Line two" }));
                mail.IODestroy();
                string text = receiver.Mails.Single();
                Assert.Contains("Subject: Alarm", text);
                Assert.Contains("To: operator@localhost", text);
                Assert.Contains("Line one", text);
                Assert.Contains("Line two", text);
            }
            // Without a To parameter IOInit fails.
            Assert.False(_io<ClassIOEMail>("Host=127.0.0.1", "Port=25", "From=server@localhost").IOInit());
        }

        [Fact]
        public void ConsoleIOTriggersWithInputLinesAndWritesOutput()
        {
            // Console.In and Console.Out are process-wide, so the originals are kept here and
            // restored in finally whatever happens.
            TextReader input = Console.In;
            TextWriter output = Console.Out;
            StringWriter written = new StringWriter();
            Recorder recorder = new Recorder();
            ClassIOConsole console = new ClassIOConsole();
            console.IOSetup(recorder, "Keys");
            try
            {
                Console.SetIn(new StringReader("start\nstop\n"));
                Console.SetOut(written);
                Assert.True(console.IOInit());
                // Each input line triggers once under the IO's name, so two triggers mean both
                // lines have been read.
                Assert.True(Setup.WaitFor(() => recorder.Triggers.Count == 2));
                Assert.Empty(console.IOSend(new[] { "Value", "42" }));
            }
            finally
            {
                console.IODestroy();
                Console.SetIn(input);
                Console.SetOut(output);
            }
            Assert.Equal(new[] { "Keys:start", "Keys:stop" }, recorder.Triggers);
            // IOSend wrote its arguments joined by a space and ended the line with a newline.
            Assert.Equal("Value 42" + Environment.NewLine, written.ToString());
        }

        [Fact]
        public void FileIOAppendsLinesAndReadsThem()
        {
            string path = Path.Combine(Setup.WorkingDir, "io-" + Guid.NewGuid() + ".txt");
            ClassIOFile file = _io<ClassIOFile>("Path=" + path);
            Assert.True(file.IOInit());
            // Reading before anything has been written gives null.
            Assert.Null(file.IOSend(new[] { "read" }));
            // The arguments after "write" are joined with spaces into one appended line.
            Assert.Empty(file.IOSend(new[] { "write", "first", "line" }));
            Assert.Empty(file.IOSend(new[] { "write", "second" }));
            Assert.Equal(new[] { "first line", "second" }, file.IOSend(new[] { "read" }));
            Assert.Null(file.IOSend(new[] { "delete" }));
            // The path is expected under the key Path; given the key File instead, IOInit fails.
            Assert.False(_io<ClassIOFile>("File=" + path).IOInit());
            File.Delete(path);
        }

        [Fact]
        public void TimerNeedsAValidInterval()
        {
            Assert.False(_io<ClassIOTimer>().IOInit());
            Assert.False(_io<ClassIOTimer>("Interval=soon").IOInit());
            // A type name the IO base does not know has no parameter list and gives null.
            Assert.Null(ClassIOBase.getParametersForType("Printer"));
        }
    }
}
