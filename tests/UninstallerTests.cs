using System.Windows.Forms;
using AssetCoordinator6_Uninstall;
using Xunit;

namespace Tests
{
    [Collection("Registry")]
    public class UninstallerTests
    {
        [Fact]
        public void FormOpensWithItsThreeStepsAndClose()
        {
            string[] texts = null;
            Ui.Run(() =>
            {
                using (Form1 form = new Form1())
                {
                    form.Show();
                    texts = new[] { Ui.Button(form, "button1").Text, Ui.Button(form, "button2").Text,
                        Ui.Button(form, "button3").Text, Ui.Button(form, "button4").Text };
                    Assert.NotNull(form.BackgroundImage);
                    Assert.NotNull(form.Icon);
                }
            });
            Assert.Equal(new[] { "STEP 1 開始", "STEP 2 開始", "STEP 3 開始", "CLOSE" }, texts);
        }
    }
}
