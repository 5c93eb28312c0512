/*
 * Builds a workspace with one project and one logger through TestWorkspace, reads the saved data
 * files back into a fresh manager, then opens the main window and checks each tree level.
 */
using System.Windows.Forms;
using Caltetix.View;
using JallaNix.Workspace.Manager;
using Xunit;

namespace LogViewMobile.Tests
{
    // The program starts on the workspace it finds on disk.
    public class StartTests
    {
        [Fact]
        public void MainWindowShowsTheWorkspaceOnDisk()
        {
            using (TestWorkspace tw = new TestWorkspace())
            {
                tw.AddWorkspace("Site A");
                tw.AddLogger(tw.AddProject("proj_1", "Dam"), "L1");

                // Reloading from the files, not reusing tw.Manager, proves the saved files alone
                // fill the tree.
                WorkspaceManager loaded = tw.Reload();
                using (MainForm mainForm = TestWorkspace.StartProgram(loaded))
                {
                    TreeNode root = mainForm.ProjectExplorer.Nodes[0];
                    Assert.Equal("Site A", root.Text);
                    Assert.Equal("Dam", root.Nodes[0].Text);
                    Assert.Equal("LC-2x4: L1", root.Nodes[0].Nodes[0].Text);
                }
            }
        }
    }
}
