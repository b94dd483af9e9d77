/*
 * Holds one process-wide manager that loads the server settings, checks the licence, owns the
 * script manager and the single VCStreamCLI stream, and answers device and script queries for the
 * rest of the server. Init reads the settings through ClassFileManager into the Set_ properties,
 * collects host facts into ClassJSONStructureTCP_PC and can write a device report file. The stream
 * moves through a fixed order: StreamInit builds _vcstreamCLI, StreamStart runs it and starts a
 * watchdog thread, and StreamStop then StreamDestroy tear it down and drop the reference. The
 * watchdog and the stop methods share the _Work_ flag and stopwatch fields, which decide when the
 * watchdog exits. Most public methods catch every exception, log it with code 891 and return
 * false, null or -1 instead of throwing.
 */
using Server.IO;
using Server.Script;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Xml.Serialization;
using Genius;
using Genius.TCP;
using Dalberen;

namespace Server
{
    /// <summary>
    /// The private constructor leaves Instance as the only way to get the object, so every field
    /// below is state shared by all callers and by the watchdog thread that StreamStart creates.
    /// </summary>
    public sealed class ClassServerWorkflowManager // Singelton
    {
        /// <summary>
        /// The Set_ values are copied from ClassServerSettings only when Init loads the settings
        /// file. Otherwise they keep their type defaults: null, 0 or false.
        /// </summary>
        public string Set_IP { get; private set; }
        public int Set_ConfVersion { get; private set; }
        public int Set_Port { get; private set; }
        public bool Set_ExtractStraight { get; private set; }
        public bool Set_ScriptEnable { get; private set; }
        public int Set_ServerLoopSleep { get; private set; }
        public int Set_InstanceServerSocektJoin { get; private set; }
        public int Set_InstanceFileCheckJoin { get; private set; }
        public int Set_InstanceLicenceJoin { get; private set; }

        /// <summary>
        /// Milliseconds a started stream may run before the watchdog stops and destroys it.
        /// GetCurrentStreamTimeOut refreshes it from the settings file on each successful
        /// StreamStart.
        /// </summary>
        public int Set__StreamTimeoutException_millisec { get; private set; }
        /// <summary>
        /// Changed only through SetStatusScriptRestart, which logs every change.
        /// </summary>
        public bool ScriptRestart { get; private set; }
        /// <summary>
        /// True only when the settings file exists and LoadAllFileSettingsReadNode succeeds. Init
        /// also clears it if anything in Init throws.
        /// </summary>
        public bool ServerConfigOK { get; private set; }
       
        /// <summary>
        /// While true, CheckLicence also rejects a licence whose expiration_date lies before
        /// DateTime.Now. When false, only the activ flag counts.
        /// </summary>
        public bool Is_expiration = true;
        /// <summary>
        /// Key handed to ClassCrypto when CheckLicence decrypts the licence file.
        /// </summary>
        public String Crypt_key = "<crypt-key>";

        // vars
        public String  Location;
        /// <summary>
        /// Only ever cleared in this class: by Init when the settings file is missing or when Init
        /// throws.
        /// </summary>
        public bool     InitScript;
        public bool     ScriptWait;
        public bool AllFilesChecked;
        /// <summary>
        /// Holds the last result of CheckLicence. CheckLicence also compares against it so it logs
        /// only when the licence state changes.
        /// </summary>
        public bool LicenceOK;
        /// <summary>
        /// Null until ScriptManagerCreate runs. ScriptManagerInit prepares it, and
        /// ScriptManagerDestroy calls destroy on it but leaves the reference in place.
        /// </summary>
        private ClassScriptManager _WorkF_scriptManager;
        /// <summary>
        /// Filled by GetPCInfos during Init. It stays null if Init has not run, and may be only
        /// partly filled if GetPCInfos throws part way.
        /// </summary>
        public ClassTCPStructureJSON_TF_PC        ClassJSONStructureTCP_PC;
        public bool FileTransfareActiv;
        ConsoleColor[] _colors;
        /// <summary>
        /// Taken from the settings in Init and decides whether Init writes the device report file.
        /// It stays false when the settings did not load.
        /// </summary>
        private bool Set__WCDeviceInfos;

        /// <summary>
        /// Read and written through GetStatusScriptInit and SetStatusScriptInit. ScriptManagerInit
        /// clears it before trying and sets it on success, and a successful ScriptManagerDestroy
        /// clears it.
        /// </summary>
        private bool _scriptInit;

        //
        //
        // Stream para
        private VCStreamCLI _vcstreamCLI;
        /// <summary>
        /// Shared between the caller threads and the watchdog thread started by StreamStart.
        /// StreamStop and StreamDestroy set it false, and the watchdog writes the result of
        /// StreamStopAndDestroy into it.
        /// </summary>
        bool _Work_StreamTimeoutException_millisec_Thread;
        /// <summary>
        /// Stopwatch of the most recent successful StreamStart. Each watchdog compares its own
        /// stopwatch with this one to learn whether a newer start has replaced it.
        /// </summary>
        Stopwatch _Work_StreamTimeoutStopWatch;

        //
        //
        // Singleton
        private static readonly object _padlock = new object();
        /// <summary>
        /// Stays null until the first read of Instance.
        /// </summary>
        private static ClassServerWorkflowManager _instance = null;
        private ClassServerWorkflowManager()
        {
        }
        /// <summary>
        /// Finalization tears down the stream first and then the script manager. Both calls return
        /// false instead of throwing when there is nothing to tear down.
        /// </summary>
        ~ClassServerWorkflowManager()
        {
            StreamStopAndDestroy();
            ScriptManagerDestroy();
          
        }

        public static ClassServerWorkflowManager Instance
        {
            get
            {
                // The outer check skips the lock once the instance exists. The second check inside
                // the lock stops two threads that both saw null from each creating an instance.
                if (_instance == null)
                {
                    lock (_padlock)
                    {
                        if (_instance == null)
                        {
                            _instance = new ClassServerWorkflowManager();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Meant to run at startup before the Set_ values are read. It never throws: any exception
        /// is logged and leaves ServerConfigOK and InitScript false.
        /// </summary>
        public void Init()
        {
            try
            {
                // At this point ServerConfigOK only records that the settings file exists. The
                // block below turns it false if loading fails.
                ServerConfigOK = ClassFileManager.Instance.FileSettingsExist();
                

                _colors = (ConsoleColor[])Enum.GetValues(typeof(ConsoleColor));
                // Host facts are collected before the settings are looked at, so they are present
                // even when the settings file is missing.
                GetPCInfos();

                String Err = "[WFM][INFO]->Init Falid Config";
                // The settings file can exist but fail to load. In that case ServerConfigOK turns
                // false, the Set_ values remain at their defaults and a warning with code 505 is
                // logged.
                if (ServerConfigOK)
                {
                    if (ClassFileManager.Instance.LoadAllFileSettingsReadNode())
                    {
                        //
                        // config datas
                        Set_IP = ClassServerSettings.Instance.IP;
                        Set_ConfVersion = ClassServerSettings.Instance.ConfVersion;
                        Set_Port = ClassServerSettings.Instance.Port;
                        Set_ExtractStraight = ClassServerSettings.Instance.ExtractStraight;
                        Set_ScriptEnable = ClassServerSettings.Instance.ScriptEnable;
                        Set_ServerLoopSleep = ClassServerSettings.Instance.ServerLoopSleep;
                        Set_InstanceServerSocektJoin = ClassServerSettings.Instance.InstanceServerSocektJoin;
                        Set_InstanceFileCheckJoin = ClassServerSettings.Instance.InstanceFileCheckJoin;
                        Set_InstanceLicenceJoin = ClassServerSettings.Instance.InstanceLicenceJoin;
                        Set__StreamTimeoutException_millisec = ClassServerSettings.Instance.StreamTimeoutException_millisec;
                        Set__WCDeviceInfos = ClassServerSettings.Instance.WCDeviceInfos;

                    }
                    else
                    {
                        // error
                        ServerConfigOK = false;
                        ClassLogger.Instance.OutputConsoleAndFile(Err, 505, ConsoleColor.Yellow);
                    }
                }
                else
                {
                    // Without a settings file InitScript is cleared and Set__WCDeviceInfos keeps
                    // its default of false. The report step below then logs the disabled message
                    // with -501.
                    InitScript = false;

                }

                String InitSucc = "[WFM][INFO] Textfile withe Device infos write succesfull";
                String InitFaild = "[WFM][INFO] Textfile withe Device infos write Faild"; ;

                String ok = "[WFM][INFO] WCDeviceInfos write enabled";
                String na = "[WFM][INFO] WCDeviceInfos write disabled";

                // The log codes pair up by sign: 501 enabled and -501 disabled, 500 written and
                // -500 failed.
                if(Set__WCDeviceInfos)
                {
                    ClassLogger.Instance.OutputConsoleAndFile(ok, 501, ConsoleColor.Green);
                    // Writing the report queries every device type and device, so Init takes
                    // longer when this setting is on. A failure is logged but does not change
                    // ServerConfigOK.
                    if (_WCDeviceInfosWrite())
                    {
                        ClassLogger.Instance.OutputConsoleAndFile(InitSucc, 500, ConsoleColor.Green);
                    }
                    else
                    {
                        ClassLogger.Instance.OutputConsoleAndFile(InitFaild, -500, ConsoleColor.Yellow);
                    }
                }
                else
                {
                    ClassLogger.Instance.OutputConsoleAndFile(na, -501, ConsoleColor.Yellow);
                }
            }
            catch (Exception e)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassServerWorkflowManager.Init", 891, ConsoleColor.Red, e, true);
                InitScript = false;
                ServerConfigOK = false;
            }
        }
  
        /// <summary>
        /// Fills a new ClassTCPStructureJSON_TF_PC from Environment and the running assembly. An
        /// exception is logged and leaves whatever fields were already set.
        /// </summary>
        private void GetPCInfos()
        {
            try
            {
                ClassJSONStructureTCP_PC = new ClassTCPStructureJSON_TF_PC();
                ClassJSONStructureTCP_PC.MachineName            = Environment.MachineName;
                ClassJSONStructureTCP_PC.Is64BitOperatingSystem = Environment.Is64BitOperatingSystem;
                ClassJSONStructureTCP_PC.Is64BitProcess = Environment.Is64BitProcess;
                ClassJSONStructureTCP_PC.VersionString          = Environment.OSVersion.VersionString;
                ClassJSONStructureTCP_PC.Platform               = Environment.OSVersion.Platform.ToString();
                ClassJSONStructureTCP_PC.ProcessorCount         = Environment.ProcessorCount;
                // ServerPath is the process's current directory at the time Init runs, not the
                // location of the executable.
                ClassJSONStructureTCP_PC.ServerPath             = Environment.CurrentDirectory;
                //

                ClassJSONStructureTCP_PC.ProductInfo = "Dalberen Server! Version: " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
                // IdStr is the md5Crypt of three values joined with no separator: machine name, OS
                // version string and processor count. For a host with 8 processors, the text "8"
                // ends the hashed string. The id therefore changes if any of these three changes.
                ClassJSONStructureTCP_PC.IdStr = ClassCrypto.Instance.md5Crypt(ClassJSONStructureTCP_PC.MachineName
                    + ClassJSONStructureTCP_PC.VersionString + ClassJSONStructureTCP_PC.ProcessorCount.ToString());
            }
            catch (Exception e)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassServerWorkflowManager.GetPCInfos", 891, ConsoleColor.Red, e, true);
            }
        }

        /// <summary>
        /// Sets LicenceOK from the licence file, decrypted with Crypt_key: the licence must be
        /// activ and, while Is_expiration, its expiration_date not past. A missing file or one that
        /// does not decrypt or read leaves it false.
        /// </summary>
        public bool CheckLicence()
        {
            // ok starts false, so every path that does not reach the evaluation line gives false.
            // That includes a missing file, a null decryption result and any exception.
            bool ok = false;
            try
            {
                if (File.Exists(ClassFileManager.Instance.PathLicenceFile))
                {
                    // The whole licence file is decrypted into one XML string using Crypt_key.
                    string xml = ClassCrypto.Instance.DecryptAsSting(ClassFileManager.Instance.PathLicenceFile, Crypt_key);
                    if (xml != null)
                    {
                        // Malformed XML, or XML that does not match ClassLicence, throws. The
                        // exception is caught below and ok stays false.
                        ClassLicence licence = (ClassLicence)new XmlSerializer(typeof(ClassLicence)).Deserialize(new StringReader(xml));
                        ok = licence.activ && (!Is_expiration || licence.expiration_date >= DateTime.Now);
                    }
                }
            }
            catch (Exception e)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassServerWorkflowManager.CheckLicence", 891, ConsoleColor.Red, e, true);
            }
            // Only a change is logged. Because LicenceOK starts false, the first call logs only
            // when the licence turns out valid.
            if (ok != LicenceOK)
            {
                ClassLogger.Instance.OutputConsoleAndFile("[WFM][INFO] Licence OK -> " + ok, 888, ok ? ConsoleColor.Green : ConsoleColor.Red, true);
            }
            LicenceOK = ok;
            return ok;
        }

        /// <summary>
        /// Returns the manager typed as object, so callers must cast it. The result is null until
        /// ScriptManagerCreate has run.
        /// </summary>
        public object GetClassScriptManager()
        {
            return _WorkF_scriptManager;
        }

        /// <summary>
        /// Re-reads ScriptEnable from the settings file on each call instead of trusting the value
        /// loaded in Init.
        /// </summary>
        public bool GetStatusScriptEnabled()
        {
            try
            {
                // Convert.ToBoolean accepts "True" or "False" in any letter case. A value it
                // cannot parse throws, is logged and gives false, while Set_ScriptEnable keeps its
                // old value.
                Set_ScriptEnable = Convert.ToBoolean(ClassFileManager.Instance.FileSettingsReadNode("ScriptEnable"));
                // The fresh value is written back into ClassServerSettings so both copies agree.
                ClassServerSettings.Instance.ScriptEnable = Set_ScriptEnable;
                return Set_ScriptEnable;
            }
            catch (Exception e)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassServerWorkflowManager.GetStatusScriptEnabled", 891, ConsoleColor.Red, e, true);
                return false;
            }
        }

        /// <summary>
        /// Re-reads StreamTimeoutException_millisec from the settings file and keeps the property
        /// and ClassServerSettings in step.
        /// </summary>
        public int GetCurrentStreamTimeOut()
        {
            try
            {
                Set__StreamTimeoutException_millisec = Convert.ToInt32(ClassFileManager.Instance.FileSettingsReadNode("StreamTimeoutException_millisec"));
                ClassServerSettings.Instance.StreamTimeoutException_millisec = Set__StreamTimeoutException_millisec;
                return Set__StreamTimeoutException_millisec;
            }
            catch (Exception e)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassServerWorkflowManager.GetCurrentStreamTimeOut", 891, ConsoleColor.Red, e, true);
                // -1 marks a failed read. The StreamStart watchdog treats it like any value of 0
                // or less and does not watch.
                return -1;
            }
        }

        
        public bool GetStatusScriptRestart()
        {
            try
            {
                // Returns the flag most recently set by SetStatusScriptRestart, or false if it has
                // never been set.
                return ScriptRestart;
            }
            catch (Exception e)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassServerWorkflowManager.GetStatusScriptEnabled", 891, ConsoleColor.Red, e, true);
                return false;
            }
        }

        public void SetStatusScriptInit(bool status)
        {
            try
            {
               
                // Only stores the flag. ScriptManagerInit and ScriptManagerDestroy are the usual
                // callers.
                _scriptInit = status;
            }
            catch (Exception e)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassServerWorkflowManager.SetStatusScriptInit", 891, ConsoleColor.Red, e, true);
            
            }
        }
        public bool GetStatusScriptInit()
        {
            try
            {
                return _scriptInit;
            }
            catch (Exception e)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassServerWorkflowManager.GetStatusScriptInit", 891, ConsoleColor.Red, e, true);
                return false;
            }
        }

        public bool SetStatusScriptRestart(bool status)
        {
            try
            {
                // Every call is logged, even when the value does not change.
                ClassLogger.Instance.OutputConsoleAndFile("ClassServerWorkflowManager.SetStatusScriptRestart | Script Restart set->" + status, 888, ConsoleColor.Blue, true);
                ScriptRestart = status;
                return ScriptRestart;
            }
            catch (Exception e)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassServerWorkflowManager.SetStatusScriptRestart", 891, ConsoleColor.Red, e, true);
                return false;
            }
        }

        /// <summary>
        /// Passes the list from ClassIOBase through unchanged. It returns null on an exception,
        /// which _WCDeviceInfosWrite logs as a null list.
        /// </summary>
        public List<String> GetAvailableIOs()
        {
            try
            {
                return ClassIOBase.getAvailableIOs();
            }
            catch (Exception e)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassServerWorkflowManager.GetIOs", 891, ConsoleColor.Red, e, true);
                return null;
            }
        }

        /// <summary>
        /// A static query, so it works with no stream created.
        /// </summary>
        public string[] GetDeviceAvailableTypes()
        {
            try
            {
                return VCStreamCLI.deviceGetAvailableTypes();
            }
            catch(Exception e)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassServerWorkflowManager.GetDeviceAvailableTypes", 891, ConsoleColor.Red, e, true);
                return null;
            }
        }

       
      
        /// <summary>
        /// Needs ScriptManagerCreate to have run first. It returns true only when the manager
        /// exists, classProject is not null and the manager's init succeeds.
        /// </summary>
        public bool ScriptManagerInit(ClassProject classProject)
        {
            try
            {
                // The flag is cleared before the attempt, so any failure below leaves
                // GetStatusScriptInit false.
                SetStatusScriptInit(false);
                if (_WorkF_scriptManager != null)
                {
                    if (classProject != null)
                    {
                        if (_WorkF_scriptManager.init(classProject))
                        {
                            ClassLogger.Instance.OutputConsoleAndFile("ClassServerWorkflowManager.ScriptManagerInit OK ", 891, ConsoleColor.Green, true);
                            SetStatusScriptInit(true);
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        ClassLogger.Instance.OutputConsoleAndFile("ClassServerWorkflowManager.ScriptManagerInit  classProject NULL", 891, ConsoleColor.Red, true);
                        return false;
                    }
                }
                else
                {
                    // When no manager exists it returns false without logging. Callers must create
                    // the manager first.
                    return false;
                }
            }
            catch(Exception e)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassServerWorkflowManager.ScriptManagerInit", 891, ConsoleColor.Red, e, true);
                return false;
            }
        }

        /// <summary>
        /// Repeated calls keep the existing manager and its state, because a new one is made only
        /// when none exists.
        /// </summary>
        public void ScriptManagerCreate()
        {
            try
            {
                if (_WorkF_scriptManager == null)
                {
                    _WorkF_scriptManager = new ClassScriptManager();
                }
            }
            catch (Exception e)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassServerWorkflowManager.ScriptManagerCreate", 891, ConsoleColor.Red, e, true);

            }
        }
        public bool ScriptManagerExists()
        {
            try
            {
                if (_WorkF_scriptManager != null)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch(Exception e)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassServerWorkflowManager.ScriptManagerExists", 891, ConsoleColor.Red, e, true);
                return false;
            }
        }

        /// <summary>
        /// Returns true only when a manager exists and its destroy succeeds. A failed destroy
        /// leaves _scriptInit as it was.
        /// </summary>
        public bool ScriptManagerDestroy()
        {
           try
            {
                if (_WorkF_scriptManager != null)
                {
                    string Out = "SERVER::ClassServerWorkflowManager-> Call ScriptManagerDestroy ";
                    ClassLogger.Instance.OutputConsoleAndFile(Out, 503, ConsoleColor.Blue);
                    if (_WorkF_scriptManager.destroy())
                    {
                        SetStatusScriptInit(false);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassServerWorkflowManager.ScriptManagerDestroy", 891, ConsoleColor.Red, e, true);
                return false;
            }
        }

    /// <summary>
    /// Deletion goes through ClassFileManager and is attempted only while a script manager exists.
    /// The manager itself is not changed, and false is returned when there is no manager or the
    /// delete fails.
    /// </summary>
    public bool ScriptDeletMainOSF()
        {
           try
            {
                if (_WorkF_scriptManager != null)
                {
                    string Out = "SERVER::ClassServerWorkflowManager-> Call ScriptDeletMainOSF ";
                    ClassLogger.Instance.OutputConsoleAndFile(Out, 503, ConsoleColor.Blue);
                    if (ClassFileManager.Instance.DeletScriptMainOSF())
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassServerWorkflowManager.ScriptDeletMainOSF", 891, ConsoleColor.Red, e, true);
                return false;
            }
        }

        /// <summary>
        /// A static query. The argument is passed straight through to the stream library as the
        /// type whose connected devices are listed.
        /// </summary>
        public string[] GetDeviceConnected(string ConnectedDev)
        {
            try
            {

                return VCStreamCLI.deviceGetConnected(ConnectedDev);
            }
            catch(Exception e)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassServerWorkflowManager.GetDeviceConnected", 891, ConsoleColor.Red, e, true);
                return null;
            }
        }

        /// <summary>
        /// Converts the parameter map from ClassIOBase into text for transfer. Each value becomes
        /// the short name of its Type, so typeof(Int32) becomes "Int32".
        /// </summary>
        public Dictionary<String, String> GetDeviceParametersForType(string ConnectedDev)
        {
            try
            {
                Dictionary<String, Type> _dic = ClassIOBase.getParametersForType(ConnectedDev);
                Dictionary<String, String> _dic_str = new Dictionary<string, string>();

                // A null map gives an empty dictionary, not null. Null is returned only after an
                // exception.
                if (_dic != null)
                {
                    foreach (var item in _dic)
                    {
                        _dic_str.Add(item.Key, item.Value.Name);
                    }
                }
               
                return _dic_str;
            }
            catch (Exception e)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassServerWorkflowManager.GetDeviceParametersForType", 891, ConsoleColor.Red, e, true);
                return null;
            }
        }



        /// <summary>
        /// Builds a fresh stream for the given device type and device, passing the start
        /// parameters. It does not start streaming; StreamStart does that.
        /// </summary>
        public bool StreamInit(string DevType
                             , string DevConnected
                             , List<ClassTCPStructureJSON_TF_DevicesParameter> StartParaList)
        {
            try
            {
                bool _streamInit = false;
                // Any existing stream is stopped and destroyed first, so at most one VCStreamCLI
                // is held. StreamDestroy also clears the watchdog flag, which ends the watchdog of
                // a running stream.
                if (_vcstreamCLI != null)
                {
                    StreamStop();
                    StreamDestroy();
                }

                _vcstreamCLI = new VCStreamCLI();
                if (_vcstreamCLI != null)
                {
                    VCDeviceParameterCLI[] _deviceParameters = null;

                    // Each request parameter becomes one VCDeviceParameterCLI in list order,
                    // copying name, type and value. A null or empty list leaves the array null,
                    // and that null is what init receives.
                    if (StartParaList != null)
                    {
                        if (StartParaList.Count > 0)
                        {
                            _deviceParameters = new VCDeviceParameterCLI[StartParaList.Count];

                            int pos = 0;
                            foreach (ClassTCPStructureJSON_TF_DevicesParameter para in StartParaList)
                            {
                                VCDeviceParameterCLI dpara = new VCDeviceParameterCLI();

                                dpara.name = para.ParaName;
                                dpara.type = para.ParaType;
                                dpara.value = para.ParaValue;

                                _deviceParameters[pos] = dpara;

                                pos++;
                            }
                        }
                    }

                    // When init fails the new object stays in _vcstreamCLI until the next
                    // StreamInit or StreamDestroy.
                    _streamInit = _vcstreamCLI.init(DevType, DevConnected, _deviceParameters);
                    if (!_streamInit)
                    {
                        ClassLogger.Instance.OutputConsoleAndFile("[WFM][INFO]{StreamInit} ClassServerWorkflowManager.StreamInit->  Dalberen.VCStreamCLI _stream init faild", 888, ConsoleColor.Blue, true);
                    }
                }
                else
                {
                    ClassLogger.Instance.OutputConsoleAndFile("[WFM][INFO]{StreamInit} ClassServerWorkflowManager.StreamInit-> Dalberen.VCStreamCLI _stream -> is null", 888, ConsoleColor.Blue, true);
                }

                ClassLogger.Instance.OutputConsoleAndFile("ClassServerWorkflowManager.StreamInit->  RESULT: " + _streamInit, 888, ConsoleColor.Blue, true);
                return _streamInit;
            }
            catch (Exception e)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassServerWorkflowManager.StreamInit", 891, ConsoleColor.Red, e, true);
                return false;
            }
        }

        /// <summary>
        /// Only starts an already initialised stream. If none exists, it returns false and logs the
        /// result. A running stream is stopped and started again.
        /// </summary>
        public bool StreamStart(string MulticastAddress, int Port)
        {
            // Kept as a local so the watchdog lambda captures the stopwatch of this start only.
            Stopwatch stopWatch;
            try
            {
                bool _ret = false;
                // isStarted is asked with null type and device. The null check comes first, so
                // StreamIsStarted is called only when a stream exists.
                if (_vcstreamCLI != null && StreamIsStarted(null, null))
                {
                    StreamStop();
                }

                // With no stream, _ret stays false and only the result is logged.
                if (_vcstreamCLI != null)
                {
                    _ret = _vcstreamCLI.start(MulticastAddress, Port);
                    if (_ret)
                    {
                        stopWatch = new Stopwatch();
                        stopWatch.Start();
                        // The shared stopwatch is set before the flag, so a watchdog left over
                        // from an earlier start sees a different stopwatch and leaves its loop.
                        _Work_StreamTimeoutStopWatch = stopWatch;
                        _Work_StreamTimeoutException_millisec_Thread = true;
                        //
                        //
                        new Thread(() =>
                        {
                            // GetCurrentStreamTimeOut re-reads the timeout from the settings file.
                            // A value of 0 or less, including -1 from a failed read, lets the
                            // thread end at once without watching.
                            if (GetCurrentStreamTimeOut() > 0)
                            {
                                // StreamStop and StreamDestroy clear this flag, which ends the
                                // loop when a stream is stopped from elsewhere; a later start
                                // ends it too, as that start has its own stopwatch and watchdog.
                                while (_Work_StreamTimeoutException_millisec_Thread == true && _Work_StreamTimeoutStopWatch == stopWatch)
                                {
                                    // With a timeout of 5000, the stream is torn down once this
                                    // start's stopwatch passes 5000 ms. The stopwatch is never
                                    // reset here, so the limit counts from the start rather than
                                    // from the last activity.
                                    if (stopWatch.ElapsedMilliseconds > Set__StreamTimeoutException_millisec)
                                    {
                                        // StreamStop first clears the flag, and then this
                                        // assignment stores the overall result. After a successful
                                        // stop and destroy the flag is true again, so the loop
                                        // calls once more. With the stream now null that call
                                        // returns false, which ends the loop.
                                        _Work_StreamTimeoutException_millisec_Thread = StreamStopAndDestroy();
                                    }
                                }
                            }
                        }).Start();
                    }
                }

                ClassLogger.Instance.OutputConsoleAndFile("ClassServerWorkflowManager.StreamStart->  RESULT: " + _ret, 888, ConsoleColor.Blue, true);
                return _ret;
            }
            catch (TimeoutException e)
            {
                // A TimeoutException from start also tears the stream down, unlike other
                // exceptions, which only log and return false.
                ClassLogger.Instance.OutputConsoleAndFile("ClassServerWorkflowManager.StreamStart | TimeoutException ", 891, ConsoleColor.Red, e, true);
                StreamStopAndDestroy();
                return false;
            }
            catch (Exception e)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassServerWorkflowManager.StreamStart", 891, ConsoleColor.Red, e, true);
                return false;
            }
        }

        /// <summary>
        /// Runs StreamInit and then StreamStart with the same arguments, and returns true only when
        /// both succeed.
        /// </summary>
        public bool StreamInitAndStart(string DevType
                             , string DevConnected
                             , List<ClassTCPStructureJSON_TF_DevicesParameter> StartParaList
                             , string MulticastAddress
                             , int Port)
        {
            try
            {
                bool _ret = false;
                // This teardown happens before StreamInit, so StreamInit's own check then finds no
                // stream.
                if (_vcstreamCLI != null)
                {
                    StreamStop();
                    StreamDestroy();
                }

                // StreamStart is attempted only after a successful init. A failed init returns
                // false and leaves the new stream created but not started.
                if (StreamInit( DevType
                              , DevConnected
                              , StartParaList))
                {
                    _ret = StreamStart(MulticastAddress, Port);
                }

                ClassLogger.Instance.OutputConsoleAndFile("ClassServerWorkflowManager.StreamInitAndStart->  RESULT: " + _ret, 888, ConsoleColor.Blue, true);
                return _ret;
            }
            catch (Exception e)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassServerWorkflowManager.StreamInitAndStart", 891, ConsoleColor.Red, e, true);
                return false;
            }
        }

        /// <summary>
        /// Returns false when no stream exists. Destroy runs only after a successful stop, so a
        /// failed stop leaves _vcstreamCLI in place.
        /// </summary>
        public bool StreamStopAndDestroy()
        {
            try
            {
                bool _ret = false;
                if (_vcstreamCLI != null)
                {
                    _ret = StreamStop();
                    if (_ret)
                    {
                        _ret = StreamDestroy();
                    }
                }

                ClassLogger.Instance.OutputConsoleAndFile("ClassServerWorkflowManager.StreamStopAndDestroy->  RESULT: " + _ret, 888, ConsoleColor.Blue, true);
                return _ret;
            }
            catch (Exception e)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassServerWorkflowManager.StreamStopAndDestroy", 891, ConsoleColor.Red, e, true);
                return false;
            }
        }

        /// <summary>
        /// Stops streaming but keeps the object, so it can be started again without a new
        /// StreamInit.
        /// </summary>
        public bool StreamStop()
        {
            try
            {
                bool _ret = false;
                // The watchdog flag is cleared before the stop call and even when no stream
                // exists, so any watchdog ends its loop on its next check.
                _Work_StreamTimeoutException_millisec_Thread = false;
                if (_vcstreamCLI != null)
                {
                    _ret = _vcstreamCLI.stop();
                }

                ClassLogger.Instance.OutputConsoleAndFile("ClassServerWorkflowManager.StreamStop->  RESULT: " + _ret, 888, ConsoleColor.Blue, true);
                return _ret;
            }
            catch (Exception e)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassServerWorkflowManager.StreamStop", 891, ConsoleColor.Red, e, true);
                return false;
            }
        }

        /// <summary>
        /// Releases the stream object and clears the watchdog flag. After this call a new
        /// StreamInit is needed before anything can be started.
        /// </summary>
        public bool StreamDestroy()
        {
            try
            {
                bool _ret = false;
                _Work_StreamTimeoutException_millisec_Thread = false;
                if (_vcstreamCLI != null)
                {
                    _ret = _vcstreamCLI.destroy();
                    // The reference is dropped whatever destroy returned, so a failed destroy
                    // still leaves no stream held here.
                    _vcstreamCLI = null;
                }
                else
                {
                    ClassLogger.Instance.OutputConsoleAndFile("[WFM][INFO]{StreamDestroy} Dalberen.VCStreamCLI _stream -> is NULL", 888, ConsoleColor.Blue, true);
                }

                ClassLogger.Instance.OutputConsoleAndFile("ClassServerWorkflowManager.StreamDestroy->  RESULT: " + _ret, 888, ConsoleColor.Blue, true);
                return _ret;
            }
            catch (Exception e)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassServerWorkflowManager.StreamDestroy", 891, ConsoleColor.Red, e, true);
                return false;
            }
        }

        private void _StreamDespose()
        {
            try
            {
                if (_vcstreamCLI != null)
                {
                    
                    _vcstreamCLI.Dispose();
                }
                else
                {
                    ClassLogger.Instance.OutputConsoleAndFile("[WFM][INFO]{_StreamDespose} Dalberen.VCStreamCLI _stream -> is NULL", 888, ConsoleColor.Blue, true);
                }

                ClassLogger.Instance.OutputConsoleAndFile("ClassServerWorkflowManager._StreamDespose", 888, ConsoleColor.Blue, true);
            }

            catch (Exception e)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassServerWorkflowManager._StreamDespose", 891, ConsoleColor.Red, e, true);
            }
        }

        /// <summary>
        /// Returns false with no log when no stream exists. Otherwise every call logs on or off
        /// with codes 502 and -502.
        /// </summary>
        public bool StreamIsStarted(string DevType, string DevConnected)
        {
            try
            {
                bool _ret = false;
                string ok = "[WFM][INFO]{StreamIsStarted} Dalberen.VCStreamCLI _stream -> is on";
                string na = "[WFM][INFO]{StreamIsStarted} Dalberen.VCStreamCLI _stream -> is off";


                if (_vcstreamCLI != null)
                {
                    // The arguments are passed straight through. StreamStart calls this with both
                    // set to null.
                    _ret = _vcstreamCLI.isStarted(DevType, DevConnected); 

                    if (_ret)
                    {
                        ClassLogger.Instance.OutputConsoleAndFile(ok, 502, ConsoleColor.Green);
                    }
                    else
                    {
                        ClassLogger.Instance.OutputConsoleAndFile(na, -502, ConsoleColor.Red);
                    }
                }

              

                return _ret;
                
            }
            catch (Exception e)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassServerWorkflowManager.StreamIsStarted", 891, ConsoleColor.Red, e, true);
                return false;
            }
        }

        /// <summary>
        /// A null or empty list passes null to setParameters.
        /// </summary>
        public bool StreamParametersSet(List<ClassTCPStructureJSON_TF_DevicesParameter> StreamParaList)
        {
            try
            {
               
                bool _ret = false;
               

                // With no stream it logs and returns false. Otherwise the result of setParameters
                // is returned.
                if (_vcstreamCLI != null)
                {
                    VCDeviceParameterCLI[] _deviceParameters = null;

                    if (StreamParaList != null)
                    {
                        if (StreamParaList.Count > 0)
                        {
                            // The array is filled in list order, the same way StreamInit builds
                            // its start parameters.
                            _deviceParameters = new VCDeviceParameterCLI[StreamParaList.Count];

                            int pos = 0;
                            foreach (ClassTCPStructureJSON_TF_DevicesParameter para in StreamParaList)
                            {
                                VCDeviceParameterCLI dpara = new VCDeviceParameterCLI();

                                dpara.name = para.ParaName;
                                dpara.type = para.ParaType;
                                dpara.value = para.ParaValue;

                                _deviceParameters[pos] = dpara;

                                pos++;
                            }
                        }
                    }

                    _ret = _vcstreamCLI.setParameters(_deviceParameters);
                }

                else
                {
                    ClassLogger.Instance.OutputConsoleAndFile("[WFM][INFO]{StreamParametersSet} Dalberen.VCStreamCLI _stream -> is off", 888, ConsoleColor.Blue, true);
                }
                   
                return _ret;

            }
            catch (Exception e)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassServerWorkflowManager.StreamParametersSet", 891, ConsoleColor.Red, e, true);
                return false;
            }
        }

        /// <summary>
        /// The only restart step here is deleting the project folder, and the result of
        /// DeletProject is returned unchanged.
        /// </summary>
        public bool ServerRestartProcess()
        {
            try
            {
                return DeletProject();
            }
            catch (Exception e)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassServerWorkflowManager.ServerRestartProcess", 891, ConsoleColor.Red, e, true);
                return false;
            }
        }

        /// <summary>
        /// Removes the folder at ClassFileManager.PathProject and returns whether DeletFolder
        /// reported success.
        /// </summary>
        public bool DeletProject(bool all = true)
        {
            try
            {
                bool _r = false;
                // With all set to false nothing is deleted: the branch only logs and returns
                // false.
                if(all)
                {
                    if(ClassFileManager.Instance.DeletFolder(ClassFileManager.Instance.PathProject, false))
                    {
                        ClassLogger.Instance.OutputConsoleAndFile("[WFM][INFO] ClassServerWorkflowManager.DeletProject ok", 888, ConsoleColor.Green, true);
                        _r = true;
                    }
                    else
                    {
                        ClassLogger.Instance.OutputConsoleAndFile("[WFM][INFO] ClassServerWorkflowManager.DeletProject faild", 888, ConsoleColor.Blue, true);
                    }
                }
                else
                {
                    ClassLogger.Instance.OutputConsoleAndFile("[WFM][INFO] ClassServerWorkflowManager.DeletProject TODO: Special all", 888, ConsoleColor.Red, true);
                }

                return _r;
            }
            catch (Exception e)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassServerWorkflowManager.DeletProject", 891, ConsoleColor.Red, e, true);
                return false;
            }
        }

        /// <summary>
        /// Turns the available parameters reported for a device into transfer objects, copying
        /// name, type and value.
        /// </summary>
        public List<ClassTCPStructureJSON_TF_DevicesParameter> GetDeviceParameter(string DevType, string DevConnected)
        {
           try
            {
                List<ClassTCPStructureJSON_TF_DevicesParameter> _paraList = new List<ClassTCPStructureJSON_TF_DevicesParameter>();
                // A static query that works without a created stream. A null array makes the
                // foreach throw, and that exception is logged and gives null.
                VCDeviceParameterCLI[] _deviceParameters = VCStreamCLI.deviceGetAvailableParameters(DevType, DevConnected);

                foreach (VCDeviceParameterCLI para in _deviceParameters)
                {
                    ClassTCPStructureJSON_TF_DevicesParameter _para = new ClassTCPStructureJSON_TF_DevicesParameter();

                    _para.ParaName      = para.name;
                    _para.ParaType      = para.type;
                    _para.ParaValue     = para.value;

                    _paraList.Add(_para);
                }

                return _paraList;
            }
            catch (Exception e)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassServerWorkflowManager.GetDeviceParameter", 891, ConsoleColor.Red, e, true);
                return null;
            }
        }

        /// <summary>
        /// Same conversion as GetDeviceParameter, but over the parameters the library lists for
        /// starting the device.
        /// </summary>
        public List<ClassTCPStructureJSON_TF_DevicesParameter> GetDeviceParameterStart(string DevType, string DevConnected)
        {
            try
            {
                List<ClassTCPStructureJSON_TF_DevicesParameter> _paraList = new List<ClassTCPStructureJSON_TF_DevicesParameter>();
                VCDeviceParameterCLI[] _deviceParameters = VCStreamCLI.deviceGetAvailableStartParameters(DevType, DevConnected);

                foreach (VCDeviceParameterCLI para in _deviceParameters)
                {
                    ClassTCPStructureJSON_TF_DevicesParameter _para = new ClassTCPStructureJSON_TF_DevicesParameter();

                    _para.ParaName = para.name;
                    _para.ParaType = para.type;
                    _para.ParaValue = para.value;

                    _paraList.Add(_para);
                }

                return _paraList;
            }
            catch (Exception e)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassServerWorkflowManager.GetDeviceParameterStart", 891, ConsoleColor.Red, e, true);
                return null;
            }
        }

        /// <summary>
        /// Builds the parameter array and hands it to the current stream. DevType and DevConnected
        /// are not used in the body.
        /// </summary>
        public bool SetDeviceParameter(string DevType, string DevConnected, List<ClassTCPStructureJSON_TF_DevicesParameter> DevParaList)
        {
            try
            {
                if(DevParaList != null && DevParaList.Count > 0)
                {
                    // A null or empty list returns false before any stream is looked at.
                    VCDeviceParameterCLI[] _deviceParameters = new VCDeviceParameterCLI[DevParaList.Count];

                    int pos = 0;
                    foreach (ClassTCPStructureJSON_TF_DevicesParameter para in DevParaList)
                    {
                        VCDeviceParameterCLI dpara = new VCDeviceParameterCLI();

                        dpara.name = para.ParaName;
                        dpara.type = para.ParaType;
                        dpara.value = para.ParaValue;

                        _deviceParameters[pos] = dpara;
                        // Each parameter's name, type and value is logged as it is converted.
                        ClassLogger.Instance.OutputConsoleAndFile("[Dalberen.VCDeviceParameterCLI]  name -> " + dpara.name + " type -> " + dpara.type + " value -> " + dpara.value, 888, ConsoleColor.DarkMagenta, true);
                        pos++;
                    }

                    if(_vcstreamCLI != null)
                    {
                        if(_deviceParameters != null)
                        {
                            // Returns true once the parameters have been handed over, without
                            // looking at what setParameters returned. StreamParametersSet is the
                            // variant that returns that result.
                            _vcstreamCLI.setParameters(_deviceParameters);
                            return true;
                        }
                        else
                        {
                            ClassLogger.Instance.OutputConsoleAndFile("[WFM][INFO] {SetDeviceParameter} DevParaListm -> is null", 888, ConsoleColor.Blue, true);
                        }
                    }
                    else
                    {
                        ClassLogger.Instance.OutputConsoleAndFile("[WFM][INFO] {SetDeviceParameter} Dalberen.VCStreamCLI -> is null", 888, ConsoleColor.Blue, true);
                    }
                }
                else
                {
                    // This message is logged whenever the list is null or empty.
                    ClassLogger.Instance.OutputConsoleAndFile("[WFM][INFO] {_WCDeviceInfosWrite}  available IOs list empty", 888, ConsoleColor.Blue, true);
                }
                return false;
            }
            catch(Exception e)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassServerWorkflowManager.SetDeviceParameter", 891, ConsoleColor.Red, e, true);
                return false;
            }
        }

        /// <summary>
        /// Copies every script method description from ClassScriptInterface into a ScriptMethod
        /// list, field by field and in the same order. It returns null on an exception, including a
        /// null array from getLUAFunctions.
        /// </summary>
        public List<ScriptMethod> GetLUAFunctions()
        {
           try
            {
                ClassScriptInterface.ScriptMethod[] _scriptMethods = ClassScriptInterface.getLUAFunctions();

                List<ScriptMethod> luaFunctions = new List<ScriptMethod>();

                foreach (ClassScriptInterface.ScriptMethod scriptMethod in _scriptMethods)
                {
                    ScriptMethod ls = new ScriptMethod();

                    ls.methodName = scriptMethod.methodName;
                    ls.parameters = scriptMethod.parameters;
                    ls.returnType = scriptMethod.returnType;
                    ls.description = scriptMethod.description;
                    ls.example = scriptMethod.example;

                    luaFunctions.Add(ls);
                }

                return luaFunctions;
            }
            catch (Exception e)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassServerWorkflowManager.GetLUAFunctions", 891, ConsoleColor.Red, e, true);
                return null;
            }
        }

        /// <summary>
        /// Writes a plain-text report of IOs, device types, the connected devices of each type and
        /// each device's parameters. It returns true once the file is written and false if anything
        /// throws.
        /// </summary>
        public bool _WCDeviceInfosWrite()
        {
            try
            {
                List<String> _ioList            = null;
                string[] DeviceAvailableTypes   = null;

                // Both queries return null on their own errors, and the report then logs the null
                // instead of writing that section.
                _ioList = GetAvailableIOs();
                DeviceAvailableTypes = GetDeviceAvailableTypes();


                // The file lives in the working directory.
                string fp = Settings.Default.working_dir + "/Info_Devices.txt";

                // An old report is removed first, so the file holds only the output of this run.
                if (File.Exists(fp))
                {
                    File.Delete(fp);
                }

                StreamWriter sw = null;
                sw = File.CreateText(fp);
                using (sw)
                {
                    // The layout is: a "#### IOs ####" header, one IO per line, a "#### Types
                    // ####" header and one type per line, then a block per type listing its
                    // devices and their parameters.
                    sw.WriteLine("#### IOs ####");
                    if (_ioList != null)
                    {
                        if (_ioList.Count > 0)
                        {
                            foreach (String items in _ioList)
                            {
                                // With a single string, string.Join returns that string unchanged,
                                // so each line is just the item.
                                sw.WriteLine(string.Join(",", items));
                            }
                        }
                        else
                        {
                            ClassLogger.Instance.OutputConsoleAndFile("[WFM][INFO] {_WCDeviceInfosWrite}  available IOs list empty", 888, ConsoleColor.Blue, true);
                        }
                    }
                    else
                    {
                        ClassLogger.Instance.OutputConsoleAndFile("[WFM][INFO] {_WCDeviceInfosWrite}  available IOs is null", 888, ConsoleColor.Red, true);
                    }

                    sw.WriteLine("#### Types ####");

                    if (DeviceAvailableTypes != null)
                    {
                        if (DeviceAvailableTypes.Length > 0)
                        {
                            foreach (String items in DeviceAvailableTypes)
                            {
                                sw.WriteLine(string.Join(",", items));
                            }

                            // types

                            foreach (string type in DeviceAvailableTypes)
                            {
                                // Each type gets its own header followed by its connected devices.
                                sw.WriteLine("#### Types: " + type + " ####");

                                string[] Connecteddev = GetDeviceConnected(type);
                                // A null device array for a type throws here. The catch then
                                // returns false and leaves the file only partly written.
                                foreach(string IDdev in Connecteddev)
                                {
                                    sw.WriteLine(string.Join(",", IDdev));
                                    // Parameter types are fetched for each device. Only the
                                    // parameters from GetDeviceParameter are written to the file.
                                    Dictionary<String, String> _devPartemetertype = GetDeviceParametersForType(IDdev);

                                    List<ClassTCPStructureJSON_TF_DevicesParameter> StartParaList = GetDeviceParameter(type, IDdev);
                                    if(StartParaList != null)
                                    {
                                        // The parameter header names both the type and the device,
                                        // and each parameter line that follows holds name, type
                                        // and value separated by commas.
                                        sw.WriteLine("#### Types Parameter: " + type + " | " + IDdev + " ####");
                                        foreach (ClassTCPStructureJSON_TF_DevicesParameter itemsPara in StartParaList)
                                        {
                                            string str =  itemsPara.ParaName + "," + itemsPara.ParaType + "," + itemsPara.ParaValue;

                                            sw.WriteLine(string.Join(",", str));                                            
                                        }
                                    }
                                }
                            }

                        }
                        else
                        {
                            ClassLogger.Instance.OutputConsoleAndFile("[WFM][INFO] {_WCDeviceInfosWrite}  device available types list empty", 888, ConsoleColor.Blue, true);
                        }
                    }
                    else
                    {
                        ClassLogger.Instance.OutputConsoleAndFile("[WFM][INFO] {_WCDeviceInfosWrite}  device available types is null", 888, ConsoleColor.Blue, true);
                    }

                    // The writer is closed here inside the using block, and leaving the block
                    // disposes it as well.
                    if (sw != null)
                    {
                        sw.Close();
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassServerWorkflowManager.WCDeviceInfosWrite", 891, ConsoleColor.Red, e, true);
                return false;
            }
        }
    }
}
