using System;
using System.IO;
using System.Text;
using NLua;

namespace Server.Script
{
    /// <summary>
    /// Runs a project's main script (plain Lua) with the global Dalberen set to a
    /// ClassScriptInterface, which then calls the script's dalberen_* functions.
    /// </summary>
    public class ClassScriptManager
    {
        private Lua _lua = null;
        private ClassScriptInterface _scriptInterface = null;

        /// <summary>
        /// A script that is already running is destroyed first. A Lua error while loading the
        /// script is logged and gives false.
        /// </summary>
        public bool init(ClassProject Project)
        {
            destroy();
            try
            {
                _lua = new Lua();
                _lua.State.Encoding = Encoding.UTF8;
                _scriptInterface = new ClassScriptInterface();
                _lua["Dalberen"] = _scriptInterface;
                _lua.DoFile(Project.ScriptFile);

                _scriptInterface.setLuaFuncInit(_lua["dalberen_init"] as LuaFunction);
                _scriptInterface.setLuaFuncTrigger(_lua["dalberen_trigger"] as LuaFunction);
                _scriptInterface.setLuaFuncDestroy(_lua["dalberen_destroy"] as LuaFunction);
                _scriptInterface.setLuaFuncEvent(_lua["dalberen_event"] as LuaFunction);

                return _scriptInterface.init(Path.TrimEndingDirectorySeparator(Project.ProjectPath) + "/");
            }
            catch (Exception ex)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassScriptManager.init " + Project?.ScriptFile, 891, ConsoleColor.Red, ex, true);
                _lua?.Dispose();
                _lua = null;
                _scriptInterface = null;
                return false;
            }
        }

        /// <summary>
        /// False when no script runs.
        /// </summary>
        public bool destroy()
        {
            try
            {
                if (_scriptInterface == null)
                {
                    return false;
                }
                _scriptInterface.destroy();
                return true;
            }
            catch (Exception ex)
            {
                ClassLogger.Instance.OutputConsoleAndFile("ClassScriptManager.destroy", 891, ConsoleColor.Red, ex, true);
                return false;
            }
            finally
            {
                _lua?.Dispose();
                _lua = null;
                _scriptInterface = null;
            }
        }
    }
}
