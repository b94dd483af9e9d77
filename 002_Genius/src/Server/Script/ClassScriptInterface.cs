/*
 * Bridges Lua scripts to a screen-analysis engine, a set of named IO channels and simple XML
 * template objects. Lua callbacks for init, destroy and trigger are registered through setters,
 * and init, destroy and trigger run them while holding one mutex. init creates the screen
 * analyser, and destroy tears it down, so the vision methods need a call to init first and none
 * after destroy. The public methods whose names start with device, IO, roi, screen, text, viewport
 * or debug are the script API. getLUAFunctions lists them by reflection, taking their help text
 * from the Description attributes. Private converters turn Lua tables into points, sizes, colors
 * and string arrays before calls reach the analyser.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using NLua;
using NLua.Exceptions;

using Server.IO;
using System.Reflection;
using Newtonsoft.Json;

namespace Server.Script
{
    /// <summary>
    /// Implements InterfaceIO so that IOAdd can pass this instance to each IO object it sets up.
    /// </summary>
    public class ClassScriptInterface : InterfaceIO
    {
        /// <summary>
        /// Screen analyser created in init and set to null in destroy; the vision methods
        /// dereference it directly, so they throw if called before init or after destroy.
        /// </summary>
        Dalberen.VCScreenAnalyseCLI _vcScreenAnalyse = null;

        /// <summary>
        /// Lua callbacks set from scripts; each stays null until its setter is called, and a null
        /// callback is simply skipped.
        /// </summary>
        LuaFunction _luaFuncInit = null;
        LuaFunction _luaFuncDestroy = null;
        LuaFunction _luaFuncTrigger = null;
        LuaFunction _luaFuncEvent = null;

        /// <summary>
        /// IO objects keyed by the script-chosen IO name; IOAdd refuses a name already present.
        /// </summary>
        Dictionary<string, ClassIOBase> _IOs = new Dictionary<String, ClassIOBase>();
        
        /// <summary>
        /// Serialises init, destroy, trigger and the callback setters, so a callback is not
        /// replaced or cleared while another thread is running it.
        /// </summary>
        Mutex _mtxFunction = new Mutex();

        /// <summary>
        /// Prefix put directly in front of the relative image paths in screenAdd, with no separator
        /// added; init replaces it with the path it is given.
        /// </summary>
        string _projectDir = "./projects/";
        /// <summary>
        /// XML helper objects keyed by script-chosen name; XMLInit creates them, and the other XML
        /// methods look them up here.
        /// </summary>
        Dictionary<string, ClassScriptXML> _xmlObjs = new Dictionary<string, ClassScriptXML>();

        public ClassScriptInterface()
        {

        }

        /// <summary>
        /// Creates a fresh analyser, loads its models from ./DNN/ and then runs the Lua init
        /// callback if one is set. If the callback throws a LuaScriptException, the method returns
        /// false whatever the analyser init returned. Otherwise it returns the analyser's own init
        /// result.
        /// </summary>
        public bool init(string ProjectPath)
        {
            // Must end with a path separator, because screenAdd concatenates it with the image
            // path as it stands.
            _projectDir = ProjectPath;
            _mtxFunction.WaitOne();
            
            _vcScreenAnalyse = new Dalberen.VCScreenAnalyseCLI();

            // The analyser result is kept but not checked here: the Lua init callback still runs
            // even if loading failed.
            bool retVal = _vcScreenAnalyse.init("./DNN/");

            if (_luaFuncInit != null)
            {
                try
                {
                    _luaFuncInit.Call();
                }
                catch (LuaScriptException exc)
                {
                    // The mutex is released on this early return too, or later calls to any locked
                    // method would block forever.
                    Console.WriteLine("Error in dalberen_init: " + exc.ToString());
                    _mtxFunction.ReleaseMutex();
                    return false;
                }
            }

            _mtxFunction.ReleaseMutex();
            return retVal;
        }

        public Dalberen.VCScreenAnalyseCLI getScreenAnalyse()
        {
            return _vcScreenAnalyse;
        }

        /// <summary>
        /// Runs the Lua destroy callback first, while the analyser and IOs still exist so the
        /// script can use them. It then destroys every IO object, stops and closes the device, and
        /// destroys the analyser. It always returns true.
        /// </summary>
        public bool destroy()
        {
            _mtxFunction.WaitOne();

            // A Lua error here is only logged; the teardown below continues regardless.
            if (_luaFuncDestroy != null)
            {
                try
                {
                    _luaFuncDestroy.Call();
                }
                catch (LuaScriptException exc)
                {
                    Console.WriteLine("Error in dalberen_destroy: " + exc.ToString());
                }
            }

            // Entries stay in _IOs after IODestroy, so their names remain taken for IOAdd.
            foreach (KeyValuePair<string, ClassIOBase> item in _IOs)
            {
                item.Value.IODestroy();
            }

            // The device is stopped before it is closed, and both happen before the analyser
            // itself is destroyed.
            _vcScreenAnalyse.deviceStop();
            _vcScreenAnalyse.deviceClose();
            _vcScreenAnalyse.deviceClose();

            _vcScreenAnalyse.destroy();
            _vcScreenAnalyse = null;
            // Only the trigger and event callbacks are cleared, while the init and destroy
            // callbacks remain set. A later init therefore runs the same init function again
            // against its new analyser.
            _luaFuncTrigger = null;
            _luaFuncEvent = null;

            _mtxFunction.ReleaseMutex();
            return true;
            
        }



        /// <summary>
        /// Each setter takes the mutex so the swap cannot happen in the middle of init, destroy or
        /// trigger on another thread.
        /// </summary>
        public void setLuaFuncInit(LuaFunction Init)
        {
            _mtxFunction.WaitOne();
            _luaFuncInit = Init;
            _mtxFunction.ReleaseMutex();
        }

        public void setLuaFuncDestroy(LuaFunction Destroy)
        {
            _mtxFunction.WaitOne();
            _luaFuncDestroy = Destroy;
            _mtxFunction.ReleaseMutex();
        }

        public void setLuaFuncTrigger(LuaFunction Trigger)
        {
            _mtxFunction.WaitOne();
            _luaFuncTrigger = Trigger;
            _mtxFunction.ReleaseMutex();
        }
        public void setLuaFuncEvent(LuaFunction Event)
        {
            _mtxFunction.WaitOne();
            _luaFuncEvent = Event;
            _mtxFunction.ReleaseMutex();

        }

        /// <summary>
        /// Handles one trigger: the analyser is told a trigger starts, the Lua trigger callback
        /// gets the input name and message, and the analyser is told it ends. After destroy, both
        /// the analyser and the trigger callback are null, so a trigger only takes and releases the
        /// mutex.
        /// </summary>
        public void trigger(string InputName, string Message)
        {
            _mtxFunction.WaitOne();
            if (_vcScreenAnalyse != null)
            {
                // triggerBegin and triggerEnd bracket the script call, so that any ROI reads the
                // script makes fall inside one trigger on the analyser.
                _vcScreenAnalyse.triggerBegin();
            }
            // A LuaScriptException is caught and logged so that triggerEnd and the mutex release
            // below still run.
            if (_luaFuncTrigger != null)
            {
                try
                {
                    _luaFuncTrigger.Call(InputName, Message);
                }
                catch (LuaScriptException exc)
                {
                    Console.WriteLine("Error in dalberen_trigger: " + exc.ToString());
                }
            }
            if (_vcScreenAnalyse != null)
            {
                _vcScreenAnalyse.triggerEnd();
            }
            _mtxFunction.ReleaseMutex();
        }

        public void callEvent()
        {
        }



        // *** VISION FUNCTION ***

        [Description("Returns a list of available capture devices. This is a list of all implemented devices. The function will not check, if any device is connected to this device interface.", "-- Example: \ndeviceTypes = Dalberen.deviceGetAvailableTypes()\nfor i = 0, deviceTypes.Length - 1 do\n    print(deviceTypes[i])\n", "List of implemented device interfaces, called device types.")]
        public String[] deviceGetAvailableTypes()
        {
            // A static call on the analyser class, so this works even before init has created an
            // instance.
            return Dalberen.VCScreenAnalyseCLI.deviceGetAvailableTypes();
        }


        /// <summary>
        /// Returns null for a null type name without asking the analyser; like the previous method,
        /// it does not need init.
        /// </summary>
        [Description("Returns a list of all connected devices of the device type. Depending on the device interface, this process will take a while to check the connected hardware. Returns a list of the connected devices of the set type. You can use the returned device type name of deviceGetAvailabaleTypes.", "-- Example: \ndeviceConnected = Dalberen:deviceGetAvailableTypes(“USB Camera”)\nfor i = 0, deviceConnected.Length - 1 do\n    print(deviceConnected[i])\nend", "List of connected devices of the set device type.", "The name of the device type")]
        public String[] deviceGetConnected(String DeviceType)
        {
            if (DeviceType == null)
            {
                return null;
            }
            return Dalberen.VCScreenAnalyseCLI.deviceGetConnected(DeviceType);
        }

        /// <summary>
        /// Parses each "Name=Value" string into a device parameter typed "Unknown" and passes the
        /// array to the analyser. For example, "Width=1024" becomes name Width and value 1024. It
        /// returns false for any null argument, before touching the analyser.
        /// </summary>
        [Description("Initializes the connected device by the type and the device name. There should be also set the start parameters like the resolution or the fps count of the device. Returns true if the initialize process was ok.", "-- Example: \nresult = Dalberen:deviceInit(\"USB Camera\", \"UsbCam 0\", \"Width=1024\", \"Height=768\", \"FPS=30\")", "Returns true if the device could be initialized", "The name of the device type", "The name of the connected device", "Multiple String parameters for the device to start with defined properties. A parameter has the following notation: \"Param=Value\"")]
        public bool deviceInit(String DeviceType, String ConnectedDevice, params String[] StartParams)
        {
            if ((DeviceType == null) || (ConnectedDevice == null) || (StartParams == null))
            {
                return false;
            }
            // The array has one slot per start parameter, whether or not that parameter parses.
            Dalberen.VCDeviceParameterCLI[] deviceParameters = new Dalberen.VCDeviceParameterCLI[StartParams.Length];
            for (int i = 0; i < StartParams.Length; i++)
            {
                String[] param = StartParams[i].Split('=');
                // A string without '=' or with more than one '=' (for example "A=B=C", which gives
                // three parts) leaves its slot null, and the array is passed on with that null in
                // place.
                if (param.Length == 2)
                {
                    deviceParameters[i] = new Dalberen.VCDeviceParameterCLI();
                    deviceParameters[i].name  = param[0];
                    deviceParameters[i].value = param[1];
                    deviceParameters[i].type = "Unknown";
                }
            }
            return _vcScreenAnalyse.deviceInit(DeviceType, ConnectedDevice, deviceParameters);
        }

        /// <summary>
        /// Uses the same "Name=Value" parsing as deviceInit and hands the parameters to the
        /// analyser's single device. A null array returns without any call.
        /// </summary>
        [Description("Sets device parameters to an initialized device. Currently only one device is useable at the same. So, this function sets the parameters to the only existing device. The device must be open, to set the parameters.", "-- Example: \nresult = Dalberen:deviceSetParams(\"Contrast=60\",\"AutoFocus=1\")", null, "Multiple String parameters to change the device properties. A parameter has the following notation: \"Param=Value\"")]
        public void deviceSetParams(params String[] Params)
        {
            if (Params == null)
            {
                return;
            }
            Dalberen.VCDeviceParameterCLI[] deviceParameters = new Dalberen.VCDeviceParameterCLI[Params.Length];
            for (int i = 0; i < Params.Length; i++)
            {
                String[] param = Params[i].Split('=');
                if (param.Length == 2)
                {
                    deviceParameters[i] = new Dalberen.VCDeviceParameterCLI();
                    deviceParameters[i].name = param[0];
                    deviceParameters[i].value = param[1];
                    deviceParameters[i].type = "Unknown";
                }
            }
            // Parameters that did not split into exactly two parts arrive here as null slots.
            _vcScreenAnalyse.deviceSetParameters(deviceParameters);
        }

        /// <summary>
        /// These device wrappers pass straight through to the analyser and return its result
        /// unchanged.
        /// </summary>
        [Description("Opens the initialized device. Currently only one device is useable at the same. So, this function opens the only existing device. Returns true if the device could be opened.", "-- Example: \nresult = Dalberen:deviceOpen()", "Returns true if the device could be opened")]
        public bool deviceOpen()
        {
            return _vcScreenAnalyse.deviceOpen();
        }

        [Description("Opens the initialized device. Currently only one device is useable at the same. So, this function starts the only existing device. Returns true if the device could be started.", "-- Example: \nbool deviceStart()", "Returns true if the device could be opened.")]
        public bool deviceStart()
        {
            return _vcScreenAnalyse.deviceStart();
        }

        [Description("Stops the initialized device. Currently only one device is useable at the same. So, this function stops the only existing device. Returns true if the device could be stopped.", "-- Example: \nresult = Dalberen:deviceStop()", "Returns true if the device could be stopped.")]
        public bool deviceStop()
        {
            return _vcScreenAnalyse.deviceStop();
        }
        
        [Description("Closes the initialized device. Currently only one device is useable at the same. So, this function closes the only existing device. Returns true if the device could be closed.", "-- Example: \nresult = Dalberen:deviceClosed()", "Returns true if the device could be closed.")]
        public bool deviceClose()
        {
            return _vcScreenAnalyse.deviceClose();
        }

        /// <summary>
        /// Passes straight through to the analyser. The help text asks scripts to capture after
        /// every trigger, so that ROI reads use the current frame.
        /// </summary>
        [Description("Captures an image from the initialized device. Currently only one device is useable at the same. So, this function captures an image from the only existing device. It is important to capture the current frame from the device after every trigger, so every ROI will do their process with the correct image frame. Returns true if the image frame could be captured from the device.", "-- Example: \nresult = Dalberen:deviceCapture()", "Returns true if the image frame could be captured from the device.")]
        public bool deviceCapture()
        {
            return _vcScreenAnalyse.deviceCapture();
        }

        /// <summary>
        /// Builds the image path by plain string concatenation, so with the default prefix,
        /// "./image.jpg" becomes "./projects/./image.jpg". The analyser decides whether the name
        /// already exists.
        /// </summary>
        [Description("Adds a new screen to the project. If the screen name already exists, this method returns false, otherwise true. Also, a relative image path to an image sample should be set. This image is used by the viewport functions to detect a current state.", "-- Example: \nresult = Dalberen:screenAdd(\"Screen1\", \"./image.jpg\")", "True if the screen was added", "The name of the screen", "The relative path to the sample image.")]
        public bool screenAdd(string ScreenName, string ImagePath)
        {
            if ((ScreenName == null) || (ImagePath == null))
            {
                return false;
            }

            // This is a plain concatenation with no separator, so a project path without a
            // trailing separator runs into the file name.
            string filePath = this._projectDir + ImagePath;
            return _vcScreenAnalyse.screenAdd(ScreenName, filePath);
        }
        
        [Description("Removes an existing screen. Returns true if the screen was removed. All ROIs and Viewports will be also removed.", "-- Example: \nresult = Dalberen:screenRemove(\"Screen1\")", "True if the screen was removed", "The name of the screen")]
        public bool screenRemove(string ScreenName)
        {
            if (ScreenName == null)
            {
                return false;
            }
            return _vcScreenAnalyse.screenRemove(ScreenName);
        }

        /// <summary>
        /// The analyser keeps the active screen; viewportAdd and roiAdd both act on whichever
        /// screen was set active last.
        /// </summary>
        [Description("Sets a screen active. If a screen is set to active, new added Viewports or ROIs can be add to this screen. A screen must be set to active, if any operation with this screen should have an effect.", "-- Example: \nresult = Dalberen:screenSetActive(\"Screen1\")", "True if the screen was set active.", "The name of the screen.")]
        public bool screenSetActive(string ScreenName)
        {
            if (ScreenName == null)
            {
                return false;
            }
            return _vcScreenAnalyse.screenSetActive(ScreenName);
        }



        /// <summary>
        /// Checks that the corner array is not null and holds exactly four points before forwarding
        /// to the analyser. The LuaTable overload also reaches the analyser through this method, so
        /// its flat list must produce exactly four pairs.
        /// </summary>
        [Description("Adds a viewport to an active screen. Returns true if the viewport was added to the screen. Otherwise returns false. A viewport must have exact four corners. Each coordinate value of a corner is relative to the screen coordinates between 0 and 1.", "-- Example: \nRelCorners = PointF[4]\nRelCorners[0] = PointF(0.12, 0.23)\nRelCorners[1] = PointF(0.34, 0.45)\nRelCorners[2] = PointF(0.56, 0.67)\nRelCorners[3] = PointF(0.78, 0.89\nDalberen: viewportAdd(1, \"Vp1\", RelCorners, Size(2, 3))", "True if the viewport was added to the screen", "The id of the viewport", "The name of the viewport.", "List of four relative points to define the corners of the viewport.", "The dewarp size of the viewport  to get the correct ratio of the letters and numbers.")]
        public bool viewportAdd(int ViewportId, String ViewportName, PointF[] RelCorners, Size ViewPortSize)
        {
            if ((ViewportName == null) || (RelCorners == null))
            {
                return false;
            }

            if (RelCorners == null)
            {
                Console.WriteLine("ClassScriptInterface::viewportAdd: RelCorners is null!");
                return false;
            }
            // A table overload with 8 numbers gives 4 points and passes this check. A table with 6
            // numbers gives 3 points and is rejected here.
            if (RelCorners.Length != 4)
            {
                Console.WriteLine("ClassScriptInterface::viewportAdd: RelCorners size not equal to 4!");
                return false;
            }
            return _vcScreenAnalyse.viewportAdd(ViewportId, ViewportName, RelCorners, ViewPortSize);
        }

        /// <summary>
        /// Converts the flat coordinate table into points and the size table into a Size, then
        /// defers to the PointF overload for validation. In the help example,
        /// {0.12,0.23,0.34,0.45,0.56,0.67,0.78,0.89} becomes four points and {2,3} becomes Size(2,
        /// 3).
        /// </summary>
        [Description("Adds a viewport to an active screen. Returns true if the viewport was added to the screen. Otherwise returns false. A viewport must have exact four corners. Each coordinate value of a corner is relative to the screen coordinates between 0 and 1.", "-- Example: \nresult = Dalberen:viewportAdd(1, \"Vp2\", {0.12,0.23,0.34,0.45,0.56,0.67,0.78,0.89}, {2,3}", "True if the viewport was added to the screen", "The id of the viewport", "The name of the viewport.", "List of four relative coordinates to define the corners of the viewport in a list. The count of the values must be even.", "The dewarp size of the viewport  to get the correct ratio of the letters and numbers.")]
        public bool viewportAdd(int ViewportId, String ViewportName, LuaTable RelCorners, LuaTable ViewPortSize)
        {
            if ((ViewportName == null) || (RelCorners == null) || (ViewPortSize == null))
            {
                return false;
            }
            
            // The size converter counts only integer entries, so {2.5, 3} sets only Width to 3 and
            // leaves Height at 0.
            return viewportAdd(ViewportId, ViewportName, this._luaTableToPointList(RelCorners), this._luaTableToSize(ViewPortSize));
        }

        [Description("Removes an existing viewport from an active screen. Returns true if the viewport was removed. The link between ROIs and viewport will be lost.", "-- Example: \nresult = Dalberen:viewportRemove(0)", "True if the viewport was removed", "The name of the viewport")]
        public bool viewportRemove(int ViewportId)
        {
            return _vcScreenAnalyse.viewportRemove(ViewportId);
        }

        /// <summary>
        /// The default threshold of 0.001 is used when a script omits it; the analyser does the
        /// comparison.
        /// </summary>
        [Description("Compares the current visible viewport with the creation viewport and checks, if this viewport content was changed. Returns true, if the content was not changed to much.", "-- Example: \nviewportVisible = Dalberen:viewportVisible(5267, 0.001)", "Return true, if the viewport is currently visible.", "The viewport id", "The visibilty threshold.")]
        public bool viewportVisible(int ViewportId, double Threshold = 0.001)
        {
            return _vcScreenAnalyse.viewportVisible(ViewportId, Threshold);
        }


        /// <summary>
        /// Forwards a polygon ROI to the analyser. There is no point-count check here, so how few
        /// or many points are accepted is up to the analyser. A ViewportId of -1, the default,
        /// means no linked viewport.
        /// </summary>
        [Description("Adds a ROI to an active screen. The count of the relative points to define the roi border should be three or more. A roi could have an viewport to improve the quality of the letters or numbers by dewarping the screen with the viewport. If a Viewport name was set, the ROI will be linked to this viewport.", "-- Example: \nRelCornersROI    = PointF[4]\nRelCornersROI[0] = PointF(0.3, 0.3)\nRelCornersROI[1] = PointF(0.7, 0.3)\nRelCornersROI[2] = PointF(0.7, 0.7)\nRelCornersROI[3] = PointF(0.3, 0.7)\nDalberen: roiAdd(1, \"ROI1\", RelCornersROI, 28832)", "True if the ROI was added the screen.", "Unique id of the ROI", "The name of the ROI.", "List of at least three points to define the border of the ROI.", "The id of the viewport, which should be linked to the ROI, Otherwise -1")]
        public bool roiAdd(int ROIDId, String ROIName, PointF[] RelCorners, int ViewportId = -1)
        {
            if (ROIName == null)
            {
                return false;
            }
            if (RelCorners == null)
            {
                Console.WriteLine("ClassScriptInterface::roiAdd: RelCorners is null!");
                return false;
            }

            return _vcScreenAnalyse.roiAdd(ROIDId, ROIName, RelCorners, ViewportId);
        }

        /// <summary>
        /// Converts the flat table to points in pairs, so {0.3,0.3,0.7,0.3,0.7,0.7} becomes three
        /// points, and an odd trailing value is dropped.
        /// </summary>
        [Description("Adds a ROI to an active screen. The count of the relative points to define the roi border should be three or more. A roi could have an viewport to improve the quality of the letters or numbers by dewarping the screen with the viewport. If a Viewport name was set, the ROI will be linked to this viewport.", "-- Example: \nDalberen:roiAdd(1, \"ROI1\", {0.12,0.23,0.34,0.45,0.56,0.67,0.78,0.89}, 43245)", "True if the ROI was added the screen.", "Unique id of the ROI", "The name of the ROI.", "List of at least six coordinate values to define the border of the ROI. The count of the values must be even.", "The id of the viewport, which should be linked to the ROI, Otherwise -1")]
        public bool roiAdd(int ROIDId, String ROIName, LuaTable RelCorners, int ViewportId = -1)
        {
            if ((ROIName == null) || (RelCorners == null))
            {
                return false;
            }

            return roiAdd(ROIDId, ROIName, this._luaTableToPointList(RelCorners), ViewportId);
        }

        /// <summary>
        /// These ROI wrappers forward the id to the analyser and return its result unchanged; the
        /// help text gives -1 from roiNameToId as the not-found value.
        /// </summary>
        [Description("Removes an existing ROI from an active screen. Returns true if the ROI was removed. The link between ROIs and viewport will be lost.", "-- Example: \nresult = Dalberen:roiRemove(\"7283\")", "True if the ROI was removed", "The id of the ROI")]
        public bool roiRemove(int ROIId)
        {
            return _vcScreenAnalyse.roiRemove(ROIId);
        }

        [Description("Returns the id of the ROI name.", "-- Example: \nroiId = Dalberen:roiNameToId(\"ROI1\")", "The id of the ROI, otherwise -1", "The name of the ROI")]
        public int roiNameToId(String ROIName)
        {
            return _vcScreenAnalyse.roiNameToId(ROIName);

        }

        [Description("Reads a text from a ROI.", "-- Example: \ntext = Dalberen:roiReadText(431)", "Returns the read text as a string.", "The ID of the ROI")]
        public String roiReadText(int ROIId)
        {
            return _vcScreenAnalyse.roiReadText(ROIId);
        }

        [Description("Reads a number as a double value from a ROI.", "-- Example: \ntext = Dalberen:roiReadDouble(431)", "Returns the read number as a double value.", "The ID of the ROI")]
        public double roiReadDouble(int ROIId)
        {
            return _vcScreenAnalyse.roiReadDouble(ROIId);
        }

        [Description("Reads a number as an int value from a ROI.", "-- Example: \ntext = Dalberen:roiReadInt(431)", "Returns the read number as an int value.", "The ID of the ROI")]
        public int roiReadInt(int ROIId)
        {
            return _vcScreenAnalyse.roiReadInt(ROIId);
        }

        [Description("Reads a qrcode from a ROI.", "-- Example: \ntext = Dalberen:roiRead2DCode(431)", "Returns the read text form the qr code as a string.", "The ID of the ROI")]
        public String roiRead2DCode(int ROIId)
        {
            return _vcScreenAnalyse.roiRead2DCode(ROIId);
        }

        /// <summary>
        /// ColorSpace and Methode are passed through as integer codes: 0 or 1 as listed in the
        /// attribute text.
        /// </summary>
        [Description("Reads the color value of a ROI. The values are stored in an integer array. The color space can bet set to RGB or HSV. Currently the color value is calculated by the mean of the ROI area.", "-- Example: Reads the background color of a roi\ncolor = Dalberen:roiReadColor(0, 0, 1)", "Returns the color as an int array", "The ID of the ROI", "0 = RGB, 1 = HSV", "0 = Mean, 1 = Background")]
        public int[] roiReadColor(int ROIId, int ColorSpace, int Methode)
        {
            return _vcScreenAnalyse.roiReadColor(ROIId, ColorSpace, Methode);
        }

        /// <summary>
        /// Converts the Lua color table into an int array per color and asks the analyser for the
        /// decision. A null or empty table returns 0 without calling the analyser. The result is
        /// passed through as an int.
        /// </summary>
        [Description("Reads the color value of the roi area and compares it with a set color. The color distance is calculated with a normed euclidean distance. The function returns true, if the distance value is lower then the threshold, otherwise false.", "-- Example: Reads the background color of a roi\ncolorIsRed = Dalberen:roiIsColorSet(0,{255,0,0}, 0, 0, 0.25)", "Returns true if the color is lower the threshold. otherwise, false.", "The ID of the ROI", "The color to compare", "0 = RGB, 1 = HSV", "0 = Mean, 1 = Background", "The threshold for decision. For RGB, usual value is 0.2")]
        public int roiIsColorSet(int ROIId, LuaTable Colors, int ColorSpace, int Methode, double Threshold = 0.2)
        {
            if (Colors == null)
            {
                return 0;
            }
            if (Colors.Values.Count == 0)
            {
                return 0;
            }
            
            // Each inner table becomes three ints, for example {{255,0,0}} becomes [[255,0,0]];
            // see _luaTableToColor for short or non-integer entries.
            int[][] cols = this._luaTableToColors(Colors);
            return _vcScreenAnalyse.roiIsColorSet(ROIId, cols, ColorSpace, Methode, Threshold);
        }

        /// <summary>
        /// Uses the same color conversion as roiIsColorSet. ProcName identifies the blinking
        /// process, and debugShowBlinkingInfo uses the same name later. A null or empty color table
        /// returns 0 without calling the analyser.
        /// </summary>
        [Description("A function to check if an roi is blinking in a defined color. To validate the blinking interval, you have to set a time span an the ratio of the color. The ratio defined the found color timer in the time span. To reduce errors, you can use the ratio thresh. It is also possible to define multiple colors. To get the color you can use the mean color of the roi or the background color. RGB and HSV color spaces are possible. The function will return the index of the blinking color.", "-- Example: Checks if a roi is blinking in an interval in green or blue of RGB color space\nretval = Dalberen:roiIsBlinking(0, 2000, 0.6, 0.2, { {0, 0, 0}, { 0,255,0 },  { 0,0,255 } }, 0, 0)\n-- Example: Checks if a rois blinking in HSV color space\nretval = Dalberen:roiIsBlinking(0, 2000, 0.6, 0.2, { { 60,60,200 } }, 1, 0)", "Returns the index of the blinking color", "A unique process name", "The ID of the ROI", "The time of the complete blink process", "The ratio of the \"on\"-time", "The blink ratio threshold", "The colors, which are able to blink.", "0 = RGB, 1 = HSV", "0 = Mean, 1 = Background")]
        public int roiIsBlinking(String ProcName, int ROIId, int TimeSpan, double BlinkRatio, double BlinkRatioThresh, LuaTable Colors, int ColorSpace, int Methode)
        {
            if (Colors == null)
            {
                return 0;
            }
            if (Colors.Values.Count == 0)
            {
                return 0;
            }

            // The position of each color in this array follows the table's enumeration order,
            // which is what a returned color index refers to.
            int[][] cols = this._luaTableToColors(Colors);
            return _vcScreenAnalyse.roiIsBlinking(ProcName, ROIId, TimeSpan, BlinkRatio, BlinkRatioThresh, cols, ColorSpace, Methode);
        }


        /// <summary>
        /// Rotation and ratio codes are passed unchecked; the attribute text gives 0–3 for
        /// rotation, 0–1 for ratio and -1 to reset.
        /// </summary>
        [Description("This function changes the rotation interpretation of an roi without an viewport.\nMostly, the roi is marked rotated some degrees CW or CCW.\nThe detected roi will be autocorrected dewarped. But in some cases the roi will be interpreted false, for example at upside down text. \nTo setup manualy the rotation, set a value from 0 to 3 to the roi.\nThe value -1 resets to default!", "-- Example: Change the rotation of the roi, but not the size!\nDalberen:roiModifyRotate(478,2)", null, "The ID of the ROI", "The rotation code between 0 to 3")]
        public void roiModifyRotate(int ROIId, int Rotation)
        {
            _vcScreenAnalyse.roiModifyRotate(ROIId, Rotation);
        }


        [Description("This function changes the ratio interpretation of an roi without an viewport.\nMostly, the roi is marked rotated some degrees CW or CCW.\nThe detected roi will be autocorrected dewarped. But in some cases the roi will be interpreted false, for example at upside down text. \nTo setup manualy the ratio, set a value from 0 to 1 to the roi, this will switch width and height! The value - 1 resets to default!", "-- Example: Change the rotation of the roi, but not the size!\nDalberen:roiModifyRatio(478,1)", null, "The ID of the ROI", "The ratio code between 0 to 1")]
        public void roiModifyRatio(int ROIId, int Ratio)
        {
            _vcScreenAnalyse.roiModifyRatio(ROIId, Ratio);
        }
        


        /// <summary>
        /// Returns an empty string for a null word or list without calling the analyser. Otherwise
        /// the analyser picks the best match from the list.
        /// </summary>
        [Description("Find the best match of a word inside a list of words. The function returns the found word.", "-- Example: Find a similar word.\nretval = Dalberen:textCompare(\"World\",{,\"Helo\",\"Worl\" }, 2)", "The best match to the initial string or empty string if no match was found.", "Initial string", "List of strings to compare", "The compare threshold. Default is 2.")]
        public String textCompare(String Str1, LuaTable StringList, int Threshold = 2)
        {
            if (Str1 == null)
            {
                return "";
            }
            if (StringList == null)
            {
                return "";
            }
            // Only string entries survive, so {"Helo", 5, "Worl"} is compared as {"Helo", "Worl"}.
            String[] strings = this._luaTableToSringList(StringList);


            return _vcScreenAnalyse.textCompare(Str1, strings, Threshold);
        }

        /// <summary>
        /// textIs and textContains return false on any null argument and otherwise pass both
        /// strings and the threshold to the analyser.
        /// </summary>
        [Description("A function to check if a word is similiar to a other word, depending on the threshold.", "-- Example: Checks if a word is similar to the other word.\nretval = Dalberen:textIs(\"World\", \"Word!\", 2)", "Returns true, if the string matches. Matches only if the compare value is lower or equal to the threshold.", "Initial string", "Compare string", "The compare threshold. Default is 2.")]
        public bool textIs(String Str1, String Str2, int Threshold = 2)
        {
            if (Str1 == null)
            {
                return false;
            }
            if (Str2 == null)
            {
                return false;
            }

            return _vcScreenAnalyse.textIs(Str1, Str2, Threshold);
        }

        [Description("A function to check if a word is inside an text. The word must not be exact match.Similar words will also be found, depending on the threshold.", "-- Example: Checks if a similar word is inside a string.\nretval = Dalberen:textContains(\"Hello\", \"Search a string in the text: Helo World!\", 2)", "Returns true, if the text contains a similar word.", "Initial string", "Compare string", "The compare threshold. Default is 2.")]
        public bool textContains(String Str1, String Str2, int Threshold = 2)
        {
            if (Str1 == null)
            {
                return false;
            }
            if (Str2 == null)
            {
                return false;
            }

            return _vcScreenAnalyse.textContains(Str1, Str2, Threshold);

        }

        /// <summary>
        /// These debug functions forward to the analyser, which draws the windows;
        /// debugShowBlinkingInfo needs a ProcName already used with roiIsBlinking.
        /// </summary>
        [Description("A debugging function to show last captured device image with a maximum size.The debugging info will show the borders of the rois.", "-- Example: Shows the last captured device image. \nDalberen:debugShowCaptured(800, true)", null, "The maximal width or height of the window", "Debug infos, linke drawn rois or viewports")]
        public void debugShowCaptured(int MaxSize, bool DrawInfo = false)
        {
            _vcScreenAnalyse.debugShowCaptured(MaxSize, DrawInfo);
        }

        [Description("A debugging function to show the current dewarped roi.", "-- Example: Shows the roi 432 in an extra window. \nDalberen:debugShowROI(432)", null, "The ID of the ROI")]
        public void debugShowROI(int ROIId)
        {
            _vcScreenAnalyse.debugShowROI(ROIId);
        }

 
        [Description("A debugging function to show the blinking process. To show this debugging info,you have to create a blinking process before, with the method roiIsBlinking().", "-- Example: Shows the blinking process of roi 432 with a maximum window size of 800 \nDalberen:debugShowBlinkingInfo(\"Blink\", 800)", null, "The process name of the blinking process", "The maximum size oft the window.")]
        public void debugShowBlinkingInfo(String ProcName, int Size)
        {
            _vcScreenAnalyse.debugShowBlinkingInfo(ProcName, Size);
        }
        // IO
        // ***** IO FUNCTIONS


        [Description("Adds a new input / output device for communication. Input devices are needed to send trigger signals. A trigger is a software or hardware signal, which is used to process an image frame. The image frame should be captured with device Capture every time if ROIs would be read out. The Output is used to send a signal or message to a hardware or software interface. An IO can be only input, only output or both. There can be multiple IO devices. Returns true, if the IO device could be added, otherwise false.", "-- Example: Add a Modus connection named Modbus\nresult = Dalberen:IOAdd(\"Modbus\", \"MB\", \"192.168.1.1\", \"1000\")", "Returns true if the IO device could be added.", "The type name of the new input / output", "The reference name of the IO device", "Multiple String parameters to set the conditions of the IO device")]
        public bool IOAdd(String Type, String IOName, params string[] Params)
        {
            // Any null argument makes IOAdd fail, and so does a name that is already registered;
            // in that case the existing IO is kept unchanged.
            if ((Type == null) || (IOName == null) || (Params == null))
            {
                return false;
            }
            if (_IOs.ContainsKey(IOName))
            {
                return false;
            }


            ClassIOBase obj = null;
            // The type string is compared against the static type name of each IO class, one class
            // after another. A string matching none of them leaves obj null and fails below.
            if (Type == ClassIOTimer.getType())
            {
                obj = new ClassIOTimer();
            }
            else if(Type == ClassIOConsole.getType())
            {
                obj = new ClassIOConsole();
            }
            else if(Type == ClassIOModbus.getType())
            {
                obj = new ClassIOModbus();
            }
            else if(Type == ClassIOEMail.getType())
            {
                obj = new ClassIOEMail();
            }
            else if( Type == ClassIOFile.getType())
            {
                obj = new ClassIOFile();
            }

            if (obj == null)
            {
                return false;
            }
            
            // The IO object receives this interface and its name before its parameters, and it is
            // stored only after both calls return. It is not started here; a separate IOInit call
            // starts it.
            obj.IOSetup(this, IOName);
            obj.IOParameters(Params);
            _IOs.Add(IOName, obj);
            return true;
        }

        /// <summary>
        /// Starts a registered IO; an unknown or null name logs a message or returns false without
        /// touching any IO.
        /// </summary>
        [Description("Initializie an IO device. After this process, the device is doing its work.", "-- Example: Init Modbus \nresult = Dalberen:IOInit(\"Modbus\")", "Returns true if the IO device could be initialized.", "Name of the input / output device")]
        public bool IOInit(String IOName)
        {
            if (IOName == null)
            {
                return false;
            }
            if (!_IOs.ContainsKey(IOName))
            {
                Console.WriteLine("ClassScriptInterface::IOInit: IO does not exist!");
                return false;
            }
            // True is returned whatever IOInit does internally; only a missing name makes this
            // fail.
            _IOs[IOName].IOInit();
            return true;
        }

        /// <summary>
        /// Destroys the IO but keeps it registered, so the same name can still be passed to IOInit
        /// or IOSend afterwards.
        /// </summary>
        [Description("Destroys the input / output device. Returns true if the device was destroyed.", "-- Example: Destroy Modbus \nresult = Dalberen:IODestroy(“Modbus”)", "Returns true if the IO device could be destroyed.")]
        public bool IODestroy(String IOName)
        {
            if (IOName == null)
            {
                return false;
            }
            if (!_IOs.ContainsKey(IOName))
            {
                Console.WriteLine("ClassScriptInterface::IODestroy: IO does not exist!");
                return false;
            }
            _IOs[IOName].IODestroy();
            return true;
        }

        /// <summary>
        /// Forwards the parameter strings to the named IO and returns its string array. A null
        /// argument or unknown name returns null.
        /// </summary>
        [Description("This function sends a message to an IO device. “Sending” a message means, advising an operation to the IO device. For example, this can be used for reading and writing data to file.", "-- Example: Write an int value in modbus.\nresult = IOSend(\"Modbus\", \"w\",\"int\",\"123\",\"10002\")", "Returns the results of the IO device. For example, the read value from a file.", "The name of the IO device.", "Multiple String parameters to set the sending conditions.")]
        public String[] IOSend(String IOName, params string[] Params)
        {
            if ((IOName == null) ||  (Params == null))
            {
                return null;
            }
            if (!_IOs.ContainsKey(IOName))
            {
                Console.WriteLine("ClassScriptInterface::IOSend: IO does not exist!");
                return null;
            }

            return _IOs[IOName].IOSend(Params);
        }



        // ** Mini XML

        public ClassScriptXML XMLInit(string XMlName)
        {
            // A second call with the same name returns the existing object instead of replacing
            // it, so scripts share one object per name.
            if (_xmlObjs.ContainsKey(XMlName))
            {
                return _xmlObjs[XMlName];
            }
            ClassScriptXML obj = new ClassScriptXML();
            _xmlObjs[XMlName] = obj;
            return obj;
        }

        /// <summary>
        /// Only removes the object from the map; no cleanup call is made on it.
        /// </summary>
        public bool XMLDestroy(string XMlName)
        {
            if (_xmlObjs.ContainsKey(XMlName))
            {
                _xmlObjs.Remove(XMlName);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Both template helpers return false when the name was never created with XMLInit, and
        /// true otherwise, without checking what the XML object did.
        /// </summary>
        public bool XMLLoadTemplate(string XMlName, string TmpFilePath)
        {
            if (_xmlObjs.ContainsKey(XMlName))
            {
                _xmlObjs[XMlName].loadTemplate(TmpFilePath);
                return true;
            }
            return false;
        }

        public bool XMLReplaceKeyWithValue(string XMlName, string Key, string Value)
        {
            if (_xmlObjs.ContainsKey(XMlName))
            {
                _xmlObjs[XMlName].replace(Key, Value);
                return true;
            }
            return false;
        }







        
        // Converter

        private PointF[] _luaTableToPointList(LuaTable Tbl)
        {
            // Pairs numeric entries, in enumeration order, into points: the first value of each
            // pair is x and the second is y. For example, {0.1, 0.2, 0.3, 0.4, 0.5} gives
            // (0.1,0.2) and (0.3,0.4), and the unpaired 0.5 is dropped.
            if (Tbl == null)
            {
                return null;
            }
            List<PointF> temp = new List<PointF>();
            // True while an x value is held in cx waiting for its y partner.
            bool oddEvenFlag = false;
            float cx = 0;
            foreach (KeyValuePair<object, object> kvp in Tbl)
            {
                // Lua numbers arrive as Double or, for whole numbers, as Int64. Other entries do
                // not toggle the pairing flag, so they are skipped without shifting the x/y
                // alternation.
                if (kvp.Value.GetType() == typeof(Double) || kvp.Value.GetType() == typeof(Int64))
                {
                    float val = Convert.ToSingle(kvp.Value);

                    if (oddEvenFlag == false)
                    {
                        oddEvenFlag = true;
                        cx = val;
                    }
                    else
                    {
                        oddEvenFlag = false;
                        temp.Add(new PointF(cx, val));
                    }
                }
            }
            // An empty or all-non-numeric table yields an empty array, not null.
            return temp.ToArray();
        }

        /// <summary>
        /// Reads integer entries alternately into Width and Height. Values of a third and later
        /// entry keep alternating, so {2,3,4} gives Width 4 and Height 3. A null table or one with
        /// no integers gives Size(0,0).
        /// </summary>
        private Size _luaTableToSize(LuaTable Tbl)
        {
            if (Tbl == null)
            {
                return new Size(0,0);
            }
            Size temp = new Size(0, 0);
            bool oddEvenFlag = false;
            foreach (KeyValuePair<object, object> kvp in Tbl)
            {
                bool valid = false;
                int  val = 0;
                // Double entries fail both tests and are ignored entirely, so they do not advance
                // the width/height alternation.
                if (kvp.Value.GetType() == typeof(Int64))
                {
                    // The cast keeps only the low 32 bits, as the code runs in an unchecked
                    // context by default.
                    val = (int)(Int64)kvp.Value;
                    valid = true;
                }
                else if (kvp.Value.GetType() == typeof(Int32))
                {
                    val = (int)kvp.Value;
                    valid = true;
                }

                if (valid == true)
                {
                    if (oddEvenFlag == false)
                    {
                        oddEvenFlag = true;
                        temp.Width = val;
                    }
                    else
                    {
                        oddEvenFlag = false;
                        temp.Height = val;
                    }
                }
            }
            return temp;
        }
        /// <summary>
        /// Reads up to three integer entries into a color triple; missing entries stay 0, so
        /// {255,0} gives [255,0,0]. An entry that is not an integer still takes a slot, as 0, so
        /// {255, 127.5, 9} gives [255,0,9].
        /// </summary>
        private int[] _luaTableToColor(LuaTable Tbl)
        {
            int[] retVal = new int[3];
            retVal[0] = retVal[1] = retVal[2] = 0;

            if (Tbl == null)
            {
                return retVal;
            }
            int offset = 0;
            foreach (KeyValuePair<object, object> kvp in Tbl)
            {
                int val   = 0;
                if (kvp.Value.GetType() == typeof(Int64))
                {
                    val = (int)(Int64)kvp.Value;
                }
                else if (kvp.Value.GetType() == typeof(Int32))
                {
                    val = (int)kvp.Value;
                }
                // Each entry fills the next slot even when it was not an integer, which keeps
                // channel positions aligned with the table.
                retVal[offset++] = val;

                // Entries after the third are ignored, so {1,2,3,4} gives [1,2,3].
                if (offset >= 3)
                {
                    break;
                }
            }
            return retVal;
        }
        /// <summary>
        /// Builds one color triple per entry, sized by the number of table values. An entry that is
        /// not a table leaves its slot null but still advances the index, so the positions match
        /// the table. The callers reject null and empty tables before calling this.
        /// </summary>
        private int[][] _luaTableToColors(LuaTable Tbl)
        {
            int[][] retVal = new int[Tbl.Values.Count][];

            int ind = 0;
            foreach (KeyValuePair<object, object> kvp in Tbl)
            {
                if (kvp.Value.GetType() == typeof(LuaTable))
                {
                    retVal[ind] = this._luaTableToColor((LuaTable)kvp.Value) ;
                }
                ind++;
            }
            return retVal;
        }
        /// <summary>
        /// Keeps only string values, in enumeration order; numbers and nested tables are dropped. A
        /// null table returns null.
        /// </summary>
        private string[] _luaTableToSringList(LuaTable Tbl)
        {
            if (Tbl == null)
            {
                return null;
            }
            List<string> temp = new List<string>();
            foreach (KeyValuePair<object, object> kvp in Tbl)
            {
                if (kvp.Value.GetType() == typeof(String))
                {
                    string val = (string)kvp.Value;
                    temp.Add(val);
                }
            }
            return temp.ToArray();
        }


        /// <summary>
        /// Describes one script-visible method for getLUAFunctions: its name and type strings, plus
        /// the help text from its Description attribute.
        /// </summary>
        public struct ScriptMethod
        {
            public string methodName;
            /// <summary>
            /// Maps each parameter name to its CLR type name, for example "ROIId" to
            /// "System.Int32".
            /// </summary>
            public Dictionary<string, string> parameters;
            public string returnType;
            public string description;
            public string example;


            /// <summary>
            /// Filled only when the method has a Description attribute; otherwise this list stays
            /// null.
            /// </summary>
            public  List<ScriptParameter> intputParams;
            public ScriptParameter returnParam;
        }

        public struct ScriptParameter
        {
            public string name;
            public string type;
            public string defValue;
            public string descr;
        }



        /// <summary>
        /// Reflects over all public methods of this class and keeps those whose names start with
        /// one of the filter prefixes. Each kept method yields one entry, with each overload
        /// counted separately. init, trigger, getScreenAnalyse and the XML methods match no prefix
        /// and are left out.
        /// </summary>
        public static ScriptMethod[] getLUAFunctions()
        {

            List<ScriptMethod> list = new List<ScriptMethod>();
            // The match is case-sensitive and must be at the start, so "IOSend" matches "IO" but
            // "init" matches nothing.
            string[] filters = {"device", "IO", "roi", "screen", "text", "viewport", "debug" };

            // *** Read methods
            MethodInfo[] methodInfo = typeof(ClassScriptInterface).GetMethods();
            foreach (MethodInfo mInfo in methodInfo)
            {
                bool valid = false;
                foreach(string filter in filters)
                {
                    if(mInfo.Name.IndexOf(filter) == 0)
                    {
                        valid = true;
                        break;
                    }
                }

                if (valid == true)
                {
                    ScriptMethod item = new ScriptMethod();

                    item.methodName = mInfo.Name;
                    // The type is the full CLR type name, such as "System.Boolean" or
                    // "System.String[]".
                    item.returnType = mInfo.ReturnType.ToString();
                    item.parameters = new Dictionary<string, string>();

                    ParameterInfo[] paramInfo = mInfo.GetParameters();
                    foreach (ParameterInfo pInfo in paramInfo)
                    {
                        item.parameters.Add(pInfo.Name, pInfo.ParameterType.ToString());
                    }

                    // *** get Description
                    foreach (object attribute in mInfo.GetCustomAttributes(typeof(DescriptionAttribute), true))
                    {
                        // The extra exact-type test skips any subclass of the attribute that
                        // GetCustomAttributes might also return.
                        if (attribute.GetType() == typeof(DescriptionAttribute))
                        {
                            DescriptionAttribute info = (DescriptionAttribute)attribute;
                            item.description = info.description;
                            item.example = info.example;

                            item.returnParam = new ScriptParameter();
                            item.returnParam.name = "Return";
                            item.returnParam.type = mInfo.ReturnType.ToString();
                            item.returnParam.defValue = "";
                            item.returnParam.descr = info.descrOutput;

                            // Methods declared void pass null for the output text, so they get
                            // this fixed note instead.
                            if (info.descrOutput == null)
                            {
                                item.returnParam.descr = "No return value!";
                            }


                            item.intputParams = new List<ScriptParameter>();

                            // Arguments

                            foreach (ParameterInfo pInfo in paramInfo)
                            {
                                // The position of the parameter is used to pick the matching input
                                // description from the attribute, in declaration order.
                                int ind = item.intputParams.Count;

                                ScriptParameter par = new ScriptParameter();
                                par.name = pInfo.Name;
                                par.type = pInfo.ParameterType.ToString();
                                // Defaults are never read from the reflection data, so optional
                                // parameters such as Threshold still show an empty default.
                                par.defValue = "";

                                // If the attribute lists fewer input descriptions than the method
                                // has parameters, the later parameters keep a null descr.
                                if (info.descrInput.Length >= (ind + 1))
                                {
                                    par.descr = info.descrInput[ind];
                                }

                                item.intputParams.Add(par);
                            }

                        }
                    }


                    // The method is listed even without an attribute, with only its name, return
                    // type and parameter map set.
                    list.Add(item);
                }
            }
            return list.ToArray();
        }

    }
}
