/*
 * Prepares the process for loading native libraries: appends a folder to PATH, sets
 * GST_PLUGIN_PATH, and installs a CPU or GPU darknet build as darknet.dll in a target folder.
 * initDarknetGPUSupport compares MD5 hashes from getMD5OfFile to skip or retry the copy. All
 * members are static and change process-wide environment variables or files.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading;

namespace Server
{
    class ClassDLLManager
    {

        /// <summary>
        /// P/Invoke declaration of the Win32 SetDllDirectory; SetLastError lets a failure code be
        /// read with Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        static extern bool SetDllDirectory(string lpPathName);

        /// <summary>
        /// Changes PATH for this process and for children it starts later; e.g. PATH "C:/a" and
        /// DLLDir "C:/b" give "C:/a;C:/b". Calling twice appends twice; the result is always true.
        /// </summary>
        public static bool addDLLDirectory(string DLLDir)
        {
            string old_path;
            old_path = System.Environment.GetEnvironmentVariable("PATH");
            System.Environment.SetEnvironmentVariable("PATH", old_path + ";" + DLLDir);

            return true;
        }


        public static bool setGStreamerPluginDirectory(string GStreamerPluginDir)
        {
            // Replaces any earlier value rather than appending.
            System.Environment.SetEnvironmentVariable("GST_PLUGIN_PATH", GStreamerPluginDir);
            return true;
        }




        /// <summary>
        /// Returns false if the source folder or the chosen DLL is missing or the target folder
        /// can't be made; otherwise true, whether or not the copy matched. An empty folder string
        /// makes Last() throw InvalidOperationException, which isn't caught here.
        /// </summary>
        public static bool initDarknetGPUSupport(string DarknetCPUDLL, string DarknetGPUDLL, string DLLSrcDir, string DLLTargetDir, bool UseGPU)
        {
            // Example: "C:\libs" becomes "C:/libs/", so file names can be appended directly.
            DLLSrcDir = DLLSrcDir.Replace("\\", "/");
            if (DLLSrcDir.Last() != '/')
                DLLSrcDir = DLLSrcDir + "/";

            DLLTargetDir = DLLTargetDir.Replace("\\", "/");
            if (DLLTargetDir.Last() != '/')
                DLLTargetDir = DLLTargetDir + "/";

            string DarknetFileLocal = "darknet.dll";
            string DarknetFileCPUSrc = DLLSrcDir + DarknetCPUDLL;
            string DarknetFileGPUSrc = DLLSrcDir + DarknetGPUDLL;
            string DarknetFileTrg = DLLTargetDir + DarknetFileLocal;

            if (!Directory.Exists(DLLSrcDir))
            {
                Console.WriteLine("ClassDLLManager::initDarknetGPUSupport: DLL Directory '" + DLLSrcDir + "' does not exist!");
                return false;
            }

            if (!Directory.Exists(DLLTargetDir))
                Directory.CreateDirectory(DLLTargetDir);

            if (!Directory.Exists(DLLTargetDir))
            {
                Console.WriteLine("ClassDLLManager::initDarknetGPUSupport: DLL Directory '" + DLLTargetDir + "' can not be created!");
                return false;
            }

            string SelectedFilePath = UseGPU ? DarknetFileGPUSrc : DarknetFileCPUSrc;


            if (!File.Exists(SelectedFilePath))
            {
                Console.WriteLine("ClassDLLManager::initDarknetGPUSupport: Source DLL '" + SelectedFilePath + "' does not exist!");
                return false;
            }

            for (int i = 0; i < 5; i++)
            {
                // A missing target hashes to null, which never equals a real hash, so the copy
                // runs. Up to five passes wait 500 ms and copy, logging exceptions such as a
                // locked file; a pass that finds equal hashes stops, and a copy made on the fifth
                // pass is not checked.
                if (getMD5OfFile(SelectedFilePath) != getMD5OfFile(DarknetFileTrg))
                {
                    Thread.Sleep(500);
                    Console.WriteLine("ClassDLLManager::initDarknetGPUSupport: Try copy....");
                    try
                    {
                        File.Copy(SelectedFilePath, DarknetFileTrg, true);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("ClassDLLManager::initDarknetGPUSupport: " + ex.Message);
                    }
                }
                else
                {
                    Console.WriteLine("ClassDLLManager::initDarknetGPUSupport: Copy ok!");
                    break;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the 32-character lowercase hex MD5 of the file, or null when it doesn't exist.
        /// </summary>
        private static string getMD5OfFile(string FilePath)
        {
            if (!File.Exists(FilePath))
                return null;

            string strRet = null;

            using (MD5 md5 = System.Security.Cryptography.MD5.Create())
            using (var stream = File.OpenRead(FilePath))
            {
                strRet = BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToLowerInvariant();
            }

            return strRet;
        }



    }
}
