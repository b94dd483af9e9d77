/*
 * Tests that drive the vision, stream and Modbus wrappers through their public calls and check
 * what each call answers. Each vision test builds its own VCScreenAnalyseCLI and destroys it in a
 * finally block, so a failed assertion does not leave the object alive. The session tests depend
 * on call order: a device is initialised, opened and started before capture, and a screen is made
 * active before viewports and ROIs are added to it. The Modbus tests check round trips and
 * fallback defaults.
 */
using System.Drawing;
using Dalberen;
using Xunit;

namespace Tests
{
    public class DalberenTests
    {
        /// <summary>
        /// Relative corners between 0.1 and 0.9. viewportAdd needs exactly four of them; the
        /// three-point array further down is refused.
        /// </summary>
        private static readonly PointF[] _fourCorners = { new PointF(0.1f, 0.1f), new PointF(0.9f, 0.1f), new PointF(0.9f, 0.9f), new PointF(0.1f, 0.9f) };

        private static VCDeviceParameterCLI _param(string Name, string Value)
        {
            // Only name and value are checked by the assertions; the type given here is never read
            // back.
            return new VCDeviceParameterCLI { name = Name, value = Value, type = "Unknown" };
        }

        [Fact]
        public void VisionSessionRunsFromDeviceToROIs()
        {
            // GetTempFileName creates an empty file on disk. screenAdd needs the path to exist,
            // and a random missing path is refused in the next test.
            string image = Path.GetTempFileName();
            VCScreenAnalyseCLI vision = new VCScreenAnalyseCLI();
            try
            {
                string type = VCScreenAnalyseCLI.deviceGetAvailableTypes()[0];
                string device = VCScreenAnalyseCLI.deviceGetConnected(type)[0];
                Assert.True(vision.init("./DNN/"));
                Assert.True(vision.deviceInit(type, device, new[] { _param("FPS", "15") }));
                // The start parameter set through this instance is read back through a static call
                // for the same device. This shows that the value is held per device, not per
                // object.
                Assert.Contains(VCScreenAnalyseCLI.deviceGetAvailableStartParameters(type, device), p => p.name == "FPS" && p.value == "15");
                Assert.True(vision.deviceOpen());
                Assert.True(vision.deviceStart());
                Assert.True(vision.deviceCapture());

                Assert.True(vision.screenAdd("Main", image));
                Assert.True(vision.screenSetActive("Main"));
                Assert.True(vision.viewportAdd(1, "Display", _fourCorners, new Size(4, 3)));
                // True here because a frame was captured above. The next test gets false for the
                // same call without a successful capture.
                Assert.True(vision.viewportVisible(1, 0.001));
                Assert.True(vision.roiAdd(10, "Value", _fourCorners, 1));
                // Viewport id -1 adds an ROI bound to no viewport. An id with no viewport, such as
                // 2 in the next test, is refused.
                Assert.True(vision.roiAdd(11, "Free", _fourCorners, -1));
                Assert.Equal(11, vision.roiNameToId("Free"));
                Assert.Equal("", vision.roiReadText(10));
                Assert.Equal(new int[3], vision.roiReadColor(10, 0, 0));
                Assert.True(vision.roiRemove(11));
                // Once the ROI is removed, its name no longer resolves and the lookup answers -1.
                Assert.Equal(-1, vision.roiNameToId("Free"));

                Assert.True(vision.deviceStop());
                Assert.True(vision.deviceClose());
                Assert.True(vision.screenRemove("Main"));
            }
            finally
            {
                vision.destroy();
                File.Delete(image);
            }
            // After destroy the object refuses calls that would otherwise succeed.
            Assert.False(vision.deviceOpen());
        }

        [Fact]
        public void VisionRefusesWhatItCannotDo()
        {
            VCScreenAnalyseCLI vision = new VCScreenAnalyseCLI();
            try
            {
                string type = VCScreenAnalyseCLI.deviceGetAvailableTypes()[0];
                Assert.Empty(VCScreenAnalyseCLI.deviceGetConnected("No Such Type"));
                Assert.Null(VCScreenAnalyseCLI.deviceGetAvailableParameters(type, "No Such Device"));
                Assert.False(vision.deviceInit(type, "No Such Device", new VCDeviceParameterCLI[0]));
                Assert.False(vision.deviceOpen());

                // Null start parameters are accepted and leave the device's values as they were.
                Assert.True(vision.deviceInit(type, VCScreenAnalyseCLI.deviceGetConnected(type)[0], null));
                Assert.True(vision.deviceOpen());
                // The device is opened but never started, so capture fails. Because of that, the
                // viewportVisible check below also fails.
                Assert.False(vision.deviceCapture());

                Assert.False(vision.screenAdd("Missing", Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png")));
                Assert.False(vision.screenSetActive("Missing"));
                Assert.False(vision.viewportAdd(1, "NoScreen", _fourCorners, new Size(1, 1)));
                string image = Path.GetTempFileName();
                Assert.True(vision.screenAdd("Main", image));
                // The image is deleted straight after screenAdd. The later calls still succeed, so
                // the file only has to exist when the screen is added.
                File.Delete(image);
                Assert.True(vision.screenSetActive("Main"));
                Assert.False(vision.viewportAdd(1, "Three", new[] { new PointF(0, 0), new PointF(1, 0), new PointF(1, 1) }, new Size(1, 1)));
                Assert.True(vision.viewportAdd(1, "Display", _fourCorners, new Size(1, 1)));
                // A viewport id that is already in use on the screen is refused, even with valid
                // corners. ROI ids are treated the same way below.
                Assert.False(vision.viewportAdd(1, "SameId", _fourCorners, new Size(1, 1)));
                Assert.False(vision.viewportVisible(1, 0.001));
                Assert.False(vision.roiAdd(5, "UnknownViewport", _fourCorners, 2));
                Assert.True(vision.roiAdd(5, "Roi", _fourCorners, 1));
                Assert.False(vision.roiAdd(5, "SameId", _fourCorners, -1));
            }
            finally
            {
                vision.destroy();
            }
        }

        [Fact]
        public void TextComparisonsWorkWithinThreshold()
        {
            VCScreenAnalyseCLI vision = new VCScreenAnalyseCLI();
            try
            {
                // "World" and "Word!" are two edits apart (l to d, d to !). A threshold of 2
                // passes and a threshold of 1 fails.
                Assert.True(vision.textIs("World", "Word!", 2));
                Assert.False(vision.textIs("World", "Word!", 1));
                // "Helo" inside the text is one deletion from "Hello". "Hxlx" needs more than one
                // edit, so it is rejected.
                Assert.True(vision.textContains("Hello", "Search a string in the text: Helo World!", 1));
                Assert.False(vision.textContains("Hello", "Search a string in the text: Hxlx World!", 1));
                // "Wrld" is one insertion from "World" and two edits from "Word", so the closer
                // "World" wins. Neither "Hello" nor "Tree" is within 2 edits, which gives the
                // empty string.
                Assert.Equal("World", vision.textCompare("Wrld", new[] { "Hello", "Word", "World" }, 2));
                Assert.Equal("", vision.textCompare("Wrld", new[] { "Hello", "Tree" }, 2));
            }
            finally
            {
                vision.destroy();
            }
            // Identical strings are distance 0, but the destroyed object still answers false.
            Assert.False(vision.textIs("World", "World", 2));
        }

        [Fact]
        public void StreamKeepsItsParametersAndState()
        {
            string type = VCStreamCLI.deviceGetAvailableTypes()[0];
            string device = VCStreamCLI.deviceGetConnected(type)[0];
            using (VCStreamCLI stream = new VCStreamCLI())
            {
                Assert.False(stream.start("239.0.0.1", 5000));
                // A null entry in the parameter array is skipped, and init still succeeds.
                Assert.True(stream.init(type, device, new[] { _param("Width", "1024"), null }));
                Assert.Contains(VCStreamCLI.deviceGetAvailableStartParameters(type, device), p => p.name == "Width" && p.value == "1024");
                Assert.True(stream.start("239.0.0.1", 5000));
                // Null for type or device matches any value. A device that differs from the one
                // started gives false.
                Assert.True(stream.isStarted(null, null));
                Assert.True(stream.isStarted(type, device));
                Assert.False(stream.isStarted(type, "Other Device"));

                Assert.True(stream.setParameters(new[] { _param("Contrast", "70") }));
                Assert.Contains(VCStreamCLI.deviceGetAvailableParameters(type, device), p => p.name == "Contrast" && p.value == "70");
                // A parameter name the device does not have makes the whole call answer false.
                Assert.False(stream.setParameters(new[] { _param("NoSuchParameter", "1") }));

                Assert.True(stream.stop());
                Assert.False(stream.isStarted(null, null));
                Assert.False(stream.stop());
                Assert.True(stream.destroy());
                // The second destroy finds nothing to tear down and answers false. The using block
                // then disposes the object once more.
                Assert.False(stream.destroy());
            }
        }

        [Fact]
        public void ModbusWritesAndReadsBack()
        {
            using (ModbusResponder device = new ModbusResponder())
            using (VCModbusCLI modbus = new VCModbusCLI("127.0.0.1", device.Port))
            {
                Assert.True(modbus.connect());
                modbus.writeBool(3, true);
                modbus.writeShort(20, -1234);
                modbus.writeFloat(30, 3.25f);
                Assert.True(modbus.readBool(3, false));
                Assert.Equal(-1234, modbus.readShort(20, 0));
                // 3.25 is exactly representable as a float, so exact equality holds after the
                // value goes out to the registers and back.
                Assert.Equal(3.25f, modbus.readFloat(30, 0f));
                Assert.True(modbus.disconnect());
            }
        }

        [Fact]
        public void ModbusReadWithNothingListeningGivesTheDefault()
        {
            // Connect fails here. Each default differs from the type's zero (true, 42, 1.5), so a
            // returned default cannot be mistaken for a value read from a device.
            using (VCModbusCLI modbus = new VCModbusCLI("127.0.0.1", Setup.FreePort()))
            {
                Assert.False(modbus.connect());
                Assert.True(modbus.readBool(1, true));
                Assert.Equal(42, modbus.readShort(1, 42));
                Assert.Equal(1.5f, modbus.readFloat(1, 1.5f));
            }
        }
    }
}
