/*
 * Singleton for server file chores under Settings.Default.working_dir: creating folders, copying
 * and reading the config, watching required files, deleting files and folders, saving received
 * file bytes and extracting the project archive. Init must run before CheckAllFiles, since it
 * fills the watched list with the licence and main script paths. CheckAllFiles loops forever and
 * publishes its result to ClassServerWorkflowManager.AllFilesChecked. The saveFileBytes overloads
 * decode a length-prefixed block, check through _ensureInsideFolder that the name stays inside the
 * target folder, write it and record the path for GetSaveByteFile. Most methods catch exceptions,
 * log through ClassLogger and return false or null.
 */
using Genius;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

namespace Server
{
    /// <summary>
    /// A watched path and whether CheckAllFiles last saw it on disk.
    /// </summary>
    public class ClassFileStruct
    {
        public string Name { get; set; }
        public bool Exist { get; set; }
    }

    public sealed class ClassFileManager
    {
        #region ################################################# Locker Members

        /// <summary>
        /// Guards only the first creation of _instance.
        /// </summary>
        private static readonly object _padlock = new object();
        #endregion

        #region ################################################# Base Members

        private static ClassFileManager _instance = null;

        /// <summary>
        /// Last path recorded by saveFileBytes and returned by GetSaveByteFile; null until a call
        /// gets that far.
        /// </summary>
        private string _saveByteFile;

        /// <summary>
        /// Filled by Init with the licence and script paths and scanned by CheckAllFiles.
        /// </summary>
        private List<ClassFileStruct> _listFiels = new List<ClassFileStruct>();

        /// <summary>
        /// These initializers read Settings.Default.working_dir once, when the singleton is built;
        /// e.g. "/opt/g" gives "/opt/g/Download". Later changes to the setting aren't seen.
        /// </summary>
        public string PathDownload { get; private set; } = Settings.Default.working_dir + @"/Download";
        public string PathProject { get; private set; } = Settings.Default.working_dir + @"/project";
        public string PathLicenceFile { get; private set; } = Settings.Default.working_dir + @"/project/licence/licence.xml";
        public string PathScriptFile { get; private set; } = Settings.Default.working_dir + @"/project/scripts/dalberen_main.osf";
        private string _fileConfig = Settings.Default.working_dir + @"/Config/config.xml";

        public string strRoot { get; private set; } = "./";
        public string strProject { get; private set; } = "project";

        private ClassFileManager()
        {

        }

        ~ClassFileManager()
        {
        }
        #endregion

        #region ################################################# Get Instance

        /// <summary>
        /// Double-checked locking: the inner null check stops a thread that waited on the lock from
        /// building a second instance.
        /// </summary>
        public static ClassFileManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_padlock)
                    {
                        if (_instance == null)
                        {
                            _instance = new ClassFileManager();
                        }
                    }
                }
                return _instance;
            }
        }
        #endregion

        #region ################################################# Base

        /// <summary>
        /// Must run before CheckAllFiles, which scans the list built here; Clear keeps repeated
        /// calls from adding duplicates.
        /// </summary>
        public void Init()
        {
            try
            {
                _listFiels.Clear();
                ClassFileStruct entrylicence = new ClassFileStruct() { Name = PathLicenceFile, Exist = false };
                ClassFileStruct entryScript = new ClassFileStruct() { Name = PathScriptFile, Exist = false };
                _listFiels.Add(entrylicence);
                _listFiels.Add(entryScript);
                // create project and Download folder 
                _folder(PathProject);
                _folder(PathDownload);
            }
            catch (Exception ex)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassFileManag.Init", 891, ConsoleColor.Red, ex);
            }
        }

        /// <summary>
        /// Returns the path recorded by the most recent saveFileBytes.
        /// </summary>
        public string GetSaveByteFile()
        {
            return _saveByteFile;
        }

        /// <summary>
        /// CreateDirectory also creates missing parent folders; failures are logged, not thrown.
        /// </summary>
        private void _folder(string Path)
        {
            try
            {
                if (!Directory.Exists(Path))
                    Directory.CreateDirectory(Path);
            }
            catch (Exception ex)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassFileManag._folder", 891, ConsoleColor.Red, ex);
            }
        }


        #endregion

        #region ################################################# File(s) handle

        /// <summary>
        /// True only if config.xml exists under working_dir/Config.
        /// </summary>
        public bool FileSettingsExist()
        {
            try
            {
                if (File.Exists(_fileConfig))
                    return true;
                else
                    return false;
            }
            catch (Exception ex)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassFileManag.FileSettingsExist", 891, ConsoleColor.Red, ex);
                return false;
            }
        }

        /// <summary>
        /// Copies Config/config.xml from the current directory into working_dir/Config. Creating
        /// the folder isn't inside a try, so its failure reaches the caller.
        /// </summary>
        public void CopyConfig()
        {
            System.IO.Directory.CreateDirectory(Settings.Default.working_dir + @"/Config");
            for (int i = 0; i < 5; i++) // try 5 times
            {
                // The copy runs only while the target is missing, so an existing config is never
                // overwritten; there are up to five attempts 500 ms apart, and the fifth attempt
                // is not confirmed.
                if (!File.Exists(Settings.Default.working_dir + @"/Config/config.xml"))
                {
                    Thread.Sleep(500);
                    Console.WriteLine("ClassFileManager::CopyConfigt: Try copy....");
                    try
                    {
                        File.Copy(@"Config/config.xml", Settings.Default.working_dir + @"/Config/config.xml", true);
                    }
                    catch (Exception ex)
                    {
                        ClassLogger.Instance.OutputConsoleAndFile("ClassFileManag.CopyConfigt", 891, ConsoleColor.Red, ex);
                    }
                }
                else
                {
                    Console.WriteLine("ClassFileManager::CopyConfigt: Copy ok!");
                    break;
                }
            }
        }

        /// <summary>
        /// Passes "SERVER" and keyName to ClassServerXML.ReadXmlNode; null when the config file is
        /// missing or reading throws.
        /// </summary>
        public string FileSettingsReadNode(string keyName)
        {
            try
            {
                if (File.Exists(_fileConfig))
                {
                    string resultStr = ClassServerXML.Instance.ReadXmlNode(_fileConfig, "SERVER", keyName);
                    return resultStr;
                }
                else
                    return null;
            }
            catch (Exception ex)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassFileManag.FileSettingsReadNode", 891, ConsoleColor.Red, ex);
                return null;
            }
        }

        /// <summary>
        /// Returns ClassServerXML's load result, or false without a config file or on an exception.
        /// </summary>
        public bool LoadAllFileSettingsReadNode()
        {
            try
            {
                bool result = false;
                if (File.Exists(_fileConfig))
                {
                    result = ClassServerXML.Instance.LoadAllFileSettingsReadNode(_fileConfig);
                    return result;
                }
                else
                    return result;
            }
            catch (Exception ex)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassFileManag.GetALLFileSettingsReadNode", 891, ConsoleColor.Red, ex);
                return false;
            }
        }

        /// <summary>
        /// Never returns unless an exception ends it: each second it checks every watched file,
        /// logs its state and updates ClassServerWorkflowManager.Instance.AllFilesChecked. Logger
        /// ids are 100 - n for a present file and 100 + n for a missing one, e.g. 99 or 101 for the
        /// first entry.
        /// </summary>
        public void CheckAllFiles()
        {
            try
            {
                while (true)
                {
                    int id = 0;
                    foreach (ClassFileStruct entry in _listFiels)
                    {
                        id++;
                        if (File.Exists(entry.Name))
                        {
                            entry.Exist = true;
                            string output = "FILES-> File " + entry.Name + " exists !";
                            ClassLogger.Instance.OutputConsoleAndFile(output, 100 + id * -1, ConsoleColor.Green);
                        }
                        else
                        {
                            entry.Exist = false;
                            // A missing file clears the flag at once, before the rest of the list
                            // is checked.
                            ClassServerWorkflowManager.Instance.AllFilesChecked = false;

                            string output = "FILES-> File " + entry.Name + " NOT exists !";
                            ClassLogger.Instance.OutputConsoleAndFile(output, 100 + id, ConsoleColor.Yellow);
                        }
                    }
                    int completeAmount = 0;
                    foreach (ClassFileStruct entry in _listFiels)
                        if (entry.Exist == true)
                            completeAmount++;

                    // The flag is set true only when every entry exists; with an empty list, 0 ==
                    // 0 sets it true as well.
                    if (completeAmount == _listFiels.Count)
                        ClassServerWorkflowManager.Instance.AllFilesChecked = true;

                    if (ClassServerWorkflowManager.Instance.AllFilesChecked)
                    {
                        string output2 = "FILES-> List complete!";
                        ClassLogger.Instance.OutputConsoleAndFile(output2, -101, ConsoleColor.Green);
                    }
                    else
                    {
                        string output2 = "FILES-> List NOT complete!";
                        ClassLogger.Instance.OutputConsoleAndFile(output2, 101, ConsoleColor.Red);
                    }

                    // Sets the one-second polling cadence.
                    Thread.Sleep(1000);
                }
            }
            catch (Exception ex)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassFileManag.CheckAllFiles", 891, ConsoleColor.Red, ex);
            }
        }


        /// <summary>
        /// True only when an existing file was deleted; a missing path returns false.
        /// </summary>
        public bool DeletFile(string Path)
        {
            try
            {
                if (File.Exists(Path))
                {
                    File.Delete(Path);
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassFileManag.DeletFile", 891, ConsoleColor.Red, ex);
                return false;
            }
        }

        /// <summary>
        /// With withFolderElseContent true the folder itself is removed; with false it is deleted
        /// recursively and recreated empty. Returns false if the folder doesn't exist or an
        /// operation throws.
        /// </summary>
        public bool DeletFolder(string Path, bool withFolderElseContent)
        {
            try
            {
                bool retFile = false;

                if (Directory.Exists(Path))
                {
                    if (withFolderElseContent == true)
                    {
                        Directory.Delete(Path, true);
                        retFile = true;
                    }
                    else
                    {
                        Directory.Delete(Path, true);
                        Directory.CreateDirectory(Path);
                        retFile = true;
                    }
                }

                return retFile;
            }
            catch (Exception ex)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassFileManag.DeletFolder", 891, ConsoleColor.Red, ex);
                return false;
            }
        }

        /// <summary>
        /// Decodes a block of [4-byte name length][name][4-byte data length][data] and writes the
        /// data to the name relative to the current directory. Example: name "a.txt" and 3 data
        /// bytes make a 16-byte block; modifier moves 0 → 4 → 9 → 13.
        /// </summary>
        public bool saveFileBytes(byte[] FileBytes)
        {
            try
            {
                // 4bytes for filepath and value (= Path HEADER_BUFFERSIZE 
                int modifier = 0;
                // Filepath + int Header (4 Byte)
                byte[] pathArray = new byte[4];
                Array.Copy(FileBytes, modifier, pathArray, 0, 4);
                modifier += 4;
                // Read in machine byte order; a negative length makes the array allocation throw
                // and a length past the block's end makes Array.Copy throw, both ending in false.
                int PathArrayCount = (int)BitConverter.ToInt32(pathArray);

                // read Filename
                byte[] filePathBuffer = new byte[(int)PathArrayCount];

                Array.Copy(FileBytes, modifier, filePathBuffer, 0, (int)PathArrayCount);
                modifier += PathArrayCount;

                // Decoded with Encoding.Default, unlike the ASCII text used in ClassTCP_Helper.
                string myString = System.Text.Encoding.Default.GetString(filePathBuffer);

                // File raw data + int Header (4 Byte)
                byte[] fileRawArray = new byte[4];

                Array.Copy(FileBytes, modifier, fileRawArray, 0, 4);

                modifier += 4;
                int fileRawArrayCount = (int)BitConverter.ToInt32(fileRawArray);

                //read File data
                byte[] fileBuffer = new byte[(int)fileRawArrayCount];
                Array.Copy(FileBytes, modifier, fileBuffer, 0, (int)fileRawArrayCount);

                // Throws before anything is written if the name resolves outside the current
                // directory; the catch logs it and returns false.
                _ensureInsideFolder(null, myString);

                _saveByteFile = myString;

                File.WriteAllBytes(myString, fileBuffer);
                return true;
            }
            catch (Exception ex)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassFileManag.saveFileBytes", 891, ConsoleColor.Red, ex);
                return false;

            }

        }

        /// <summary>
        /// Same decoding as the other overload, but the file goes under path when path isn't blank.
        /// </summary>
        public bool saveFileBytes(string path, byte[] FileBytes)
        {
            try
            {
                // 4bytes for filepath and value (= Path HEADER_BUFFERSIZE 
                int modifier = 0;
                // Filepath + int Header (4 Byte)
                byte[] pathArray = new byte[4];
                Array.Copy(FileBytes, modifier, pathArray, 0, 4);
                modifier += 4;
                int PathArrayCount = (int)BitConverter.ToInt32(pathArray);

                // read Filename
                byte[] filePathBuffer = new byte[(int)PathArrayCount];

                Array.Copy(FileBytes, modifier, filePathBuffer, 0, (int)PathArrayCount);
                modifier += PathArrayCount;

                string myString = System.Text.Encoding.Default.GetString(filePathBuffer);

                // File raw data + int Header (4 Byte)
                byte[] fileRawArray = new byte[4];

                Array.Copy(FileBytes, modifier, fileRawArray, 0, 4);

                modifier += 4;
                int fileRawArrayCount = (int)BitConverter.ToInt32(fileRawArray);

                //read File data
                byte[] fileBuffer = new byte[(int)fileRawArrayCount];
                Array.Copy(FileBytes, modifier, fileBuffer, 0, (int)fileRawArrayCount);

                // The check uses path as the base, or the current directory when path is blank,
                // matching where the file is written below.
                _ensureInsideFolder(path, myString);

                if (!String.IsNullOrWhiteSpace(path))
                {
                    // Joined with '/', e.g. "dl" and "a.txt" give "dl/a.txt".
                    _saveByteFile = $"{path}/{myString}";
                    File.WriteAllBytes(_saveByteFile, fileBuffer);
                }
                else
                {
                    File.WriteAllBytes(myString, fileBuffer);
                    _saveByteFile = myString;
                }

                return true;
            }
            catch (Exception ex)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassFileManag.saveFileBytes", 891, ConsoleColor.Red, ex);
                return false;

            }

        }

        /// <summary>
        /// Throws UnauthorizedAccessException unless fileName resolves under basePath, or under the
        /// current directory when basePath is blank. Path.Combine returns a rooted fileName
        /// unchanged, so absolute names are checked too.
        /// </summary>
        private static void _ensureInsideFolder(string basePath, string fileName)
        {
            string baseFull = Path.GetFullPath(String.IsNullOrWhiteSpace(basePath) ? Directory.GetCurrentDirectory() : basePath);
            string targetFull = Path.GetFullPath(Path.Combine(baseFull, fileName));
            // The trailing separator keeps a sibling from matching: with base "/srv/dl",
            // "../dl2/x" resolves to "/srv/dl2/x", which starts with "/srv/dl" but not "/srv/dl/".
            // A name resolving to the base itself, such as ".", fails too.
            string prefix = Path.EndsInDirectorySeparator(baseFull) ? baseFull : baseFull + Path.DirectorySeparatorChar;

            // Ordinal, case-insensitive comparison.
            if (!targetFull.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                throw new UnauthorizedAccessException("File name '" + fileName + "' is outside of the target folder.");
        }

        /// <summary>
        /// Extracts the archive FileName into PathProject through ClassZIP, logging and returning
        /// its result.
        /// </summary>
        public bool ExtractProcessServer(string FileName)
        {
            try
            {
                if (ClassZIP.Instance.ExtractToAndOverwrite(FileName, Instance.PathProject, true))
                {
                    ClassLogger.Instance.OutputConsoleAndFile(">> Extract Done");
                    return true;
                }
                else
                {
                    ClassLogger.Instance.OutputConsoleAndFile(">> Extract Faild", ConsoleColor.Red);
                    return false;
                }
            }
            catch (Exception ex)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassFileManag.ExtractProcessServer", 891, ConsoleColor.Red, ex);
                return false;
            }
        }



        public bool DeletScriptMainOSF()
        {
            try
            {
                // False when the script file is missing.
                if (File.Exists(PathScriptFile))
                {
                    File.Delete(PathScriptFile);

                    // Re-checked after Delete so a file still present afterwards is reported as
                    // false.
                    if (!File.Exists(PathScriptFile))
                    {
                        ClassLogger.Instance.OutputConsoleAndFile(">> Delet mainOsf done");
                        return true;
                    }
                    else
                    {
                        ClassLogger.Instance.OutputConsoleAndFile(">> Delet mainOsf not possible", ConsoleColor.Blue);
                        return false;
                    }
                }
                else
                {
                    ClassLogger.Instance.OutputConsoleAndFile(">> Delet mainOsf not exists", ConsoleColor.Blue);
                    return false;
                }

            }
            catch (Exception ex)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassFileManag.DeletScriptMainOSF", 891, ConsoleColor.Red, ex);
                return false;
            }
        }



        #endregion
    }
}
