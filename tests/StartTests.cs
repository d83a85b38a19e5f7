using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace aPlayer2.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstStartShowsTheDefaultPlaylistAndTheCollectionsFirstRunButton()
        {
            Ui.Run(() =>
            {
                App.Fresh();

                TabControl Tabs = App.Get<TabControl>("tabPlaylists");
                Assert.Equal(new[] { "Default" }, Tabs.TabPages.Cast<TabPage>().Select(Page => Page.Text));
                Assert.True(frmMain.FilesCollection.Controls["buttonFirstRun"].Visible);
                Assert.False(App.Get<SplitContainer>("splitContainerMain").IsSplitterFixed);
            });
        }
    }
}
