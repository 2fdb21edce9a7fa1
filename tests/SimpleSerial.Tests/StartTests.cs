/*
 * Checks that a newly started window shows the version label, has no open pages, and offers the
 * device port among the port choices.
 */
using System.Linq;
using Xunit;

namespace SimpleSerial.Tests
{
    public class StartTests
    {
        [Fact]
        public void WindowOpensWithVersionAndNoPages()
        {
            using (Rig rig = new Rig())
            {
                // The expected text includes trailing spaces, so an exact match is required.
                Assert.Equal("version: 6.3    ", rig.Get<System.Windows.Forms.ToolStripStatusLabel>("toolStripStatusLabel_version").Text);
                Assert.Empty(rig.Pages());
                Assert.Contains(Rig.DevicePort, rig.Get<System.Windows.Forms.ComboBox>("cbPort").Items.Cast<string>());
            }
        }
    }
}
