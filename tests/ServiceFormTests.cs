using System;
using System.Windows.Forms;
using Fmu;
using Xunit;

namespace tests
{
    public class ServiceFormTests : DeviceTest
    {
        [Fact]
        public void PanelRunsServiceCommandsAndShowsErrors()
        {
            using (IDisposable connector = Connect())
            using (FmuServiceForm form = new FmuServiceForm())
            {
                form.sPrinter = Sign;
                form.ODevice = connector;
                form.Show();
                ListBox commands = (ListBox)form.Controls["lstCommands"];
                Control argument = form.Controls["txtArgument"];
                Button run = (Button)form.Controls["btnRun"];
                Control result = form.Controls["txtResult"];

                commands.SelectedItem = "READF";
                argument.Text = "311399-010100";
                run.PerformClick();
                Assert.Contains("ddMMyy-ddMMyy", result.Text);

                // SETH writes the two header lines and GETH reads them back over the same
                // connection.
                commands.SelectedItem = "SETH";
                argument.Text = "MY SHOP\r\nMAIN STREET 1";
                run.PerformClick();
                commands.SelectedItem = "GETH";
                run.PerformClick();
                Assert.Contains("HeaderInfo2: MAIN STREET 1", result.Text);
                Assert.Contains("HeaderWritenCount: 1", result.Text);

                commands.SelectedItem = "ZZ";
                run.PerformClick();
                Assert.Contains("LastZClosureNumber: 0", result.Text);
                // After the three commands the form is still shown.
                Assert.True(form.Visible);
            }
        }
    }
}
