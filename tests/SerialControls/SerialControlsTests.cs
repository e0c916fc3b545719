/*
 * Reads the embedded PDF through the module assembly's designer Resources class by reflection. It
 * checks the PDF's header, its end marker and one command line in the ASCII text.
 */
using System.Reflection;
using System.Text;
using Torbenia.LineScan.LineView.Modules;
using Xunit;

namespace LineView.Tests.SerialControls
{
    public class SerialControlsTests
    {
        [Fact]
        public void CommandsPdfIsEmbeddedAndReadThroughTheDesignerResources()
        {
            // ShowCommands writes Resources.Serial_Commands_20230509 to %TEMP%\sercom.pdf and opens it.
            var resources = typeof(SerialControlsModule).Assembly.GetType("Torbenia.LineScan.LineView.Modules.SerialControls.Properties.Resources");
            // The designer property is static and not public, so NonPublic | Static is needed, and
            // GetValue takes null.
            var pdf = (byte[])resources.GetProperty("Serial_Commands_20230509", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

            string text = Encoding.ASCII.GetString(pdf);
            Assert.StartsWith("%PDF-1.4", text);
            Assert.EndsWith("%%EOF\n", text);
            Assert.Contains("SN_R read serial number", text);
        }
    }
}
