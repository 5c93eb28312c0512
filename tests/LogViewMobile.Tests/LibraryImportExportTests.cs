/*
 * Round-trips holes, probes and whole probe libraries through ImportExport, each test inside its
 * own TestWorkspace. Holes move between two projects of one workspace, and probes between two
 * libraries in the shared folder. Libraries move from one TestWorkspace to a second one that
 * stands for another handheld. After each import, the test checks that the returned object is the
 * one the target holds, reloads the configuration from disk to verify the values, and confirms the
 * import's temporary folder is gone.
 */
using System;
using System.IO;
using JallaNix.ImporterExporter;
using JallaNix.Workspace.Configuration;
using JallaNix.Workspace.Manager;
using JallaNix.Workspace.Models;
using Xunit;

namespace LogViewMobile.Tests
{
    // Round trips of a hole (.lvhe), a probe (.gkpe) and a probe library (.gple) through ImportExport.
    public class LibraryImportExportTests : IDisposable
    {
        private readonly TestWorkspace _tw = new TestWorkspace();
        private readonly string _exportDir;
        private readonly string _sharedDir;

        public LibraryImportExportTests()
        {
            // The trailing backslash lets file and folder names be appended directly. Each probe
            // library gets its own subfolder under the shared folder.
            _exportDir = _tw.Root + "\\export\\";
            _sharedDir = _tw.Root + "\\Shared\\";
            Directory.CreateDirectory(_exportDir);
        }

        public void Dispose()
        {
            _tw.Dispose();
        }

        // a library lives in <shared folder>\<its name>\, where ImportProbeLibrary puts one; made current
        private static ProbeLibConfig AddProbeLibrary(WorkspaceManager manager, string sharedDir, string name)
        {
            ProbeLibConfig lib = new ProbeLibConfig("", name, "", sharedDir + name, true);
            lib.saveAsNewConfiguration(sharedDir + name);
            // The probe test relies on this step: Library 2 is added last, and the probe import is
            // expected to land in it.
            manager.AddProbeLib(lib);
            return lib;
        }

        // as ProbePropertiesDialog.SaveSensor adds a new probe to a library
        private static ProbeConfig AddProbe(ProbeLibConfig lib, string name)
        {
            ProbeConfig probe = new ProbeConfig(ProbeConfig.GenerateNewId());
            probe.InitializeProbe();
            probe.Name = name;
            probe.Type = ProbeType.DIGITAL;
            // Name, type and gage factor are set after InitializeProbe. 1.25 is the value checked
            // again after the round trip.
            probe.GageFactorA = 1.25;
            lib.AddProbe(probe);
            probe.save();
            return probe;
        }

        [Fact]
        public void ExportedHoleImportsIntoAnotherProject()
        {
            _tw.AddWorkspace("Site A");
            ProjectConfig from = _tw.AddProject(ProjectConfig.generateNewId(), "Dam");
            ProjectConfig to = _tw.AddProject("proj_target", "Weir");
            HoleConfig hole = new HoleConfig(HoleConfig.generateNewId());
            hole.Name = "Hole 1";
            // This value is checked after reload, which shows the hole's own file was written and
            // read back.
            hole.InitialDepth = 50;
            from.AddHole(hole);

            // The export writes Hole 1.lvhe, named after the hole, into the export folder.
            new ImportExport(_tw.Manager, from.Id, _exportDir).ExportHoleConfig(hole.Id);
            ImportExport import = new ImportExport(_tw.Manager, to.Id, _exportDir + "Hole 1.lvhe");
            HoleConfig imported = import.ImportHole();

            Assert.Equal("Hole Configuration (Hole 1) import complete!", import.ErrorMessage);
            // Same, not Equal: ImportHole must return the very object the target project now
            // holds.
            Assert.Same(imported, to.FindHole(hole.Id));
            // the project file lists the hole, whose own file holds its values
            HoleConfig reloaded = ProjectConfig.createFromConfiguration(to.FullPath).FindHole(hole.Id);
            Assert.Equal("Hole 1", reloaded.Name);
            Assert.Equal(50, reloaded.InitialDepth);
            // The temporary folder sits beside the project, as FullPath plus _tmpHole, and must be
            // gone after the import.
            Assert.False(Directory.Exists(to.FullPath + "_tmpHole"));
        }

        [Fact]
        public void ExportedProbeImportsIntoAnotherLibrary()
        {
            ProbeLibConfig from = AddProbeLibrary(_tw.Manager, _sharedDir, "Library 1");
            ProbeConfig probe = AddProbe(from, "Probe 1");
            // The project id is empty because probes belong to libraries, not projects.
            new ImportExport(_tw.Manager, "", _exportDir).ExportProbe(probe.Id);

            // Library 2 is added after the export and becomes current, so the import is expected
            // to go into it rather than Library 1.
            ProbeLibConfig to = AddProbeLibrary(_tw.Manager, _sharedDir, "Library 2");
            ImportExport import = new ImportExport(_tw.Manager, "", _exportDir + "Probe 1.gkpe");
            ProbeConfig imported = import.ImportProbe();

            Assert.Equal("Probe (Probe 1) import complete!", import.ErrorMessage);
            Assert.Same(imported, to.GetProbe(probe.Id));
            // Reloading from the library's path checks that the probe's values come from disk, not
            // from the object in memory.
            ProbeConfig reloaded = ProbeLibConfig.createFromConfiguration(to.FullPath).GetProbe(probe.Id);
            Assert.Equal("Probe 1", reloaded.Name);
            Assert.Equal(1.25, reloaded.GageFactorA);
            Assert.False(Directory.Exists(to.FullPath + "_tmpProbe"));
        }

        [Fact]
        public void ExportedProbeLibraryImportsIntoAnotherFolder()
        {
            ProbeLibConfig lib = AddProbeLibrary(_tw.Manager, _sharedDir, "Library 1");
            ProbeConfig probe = AddProbe(lib, "Probe 1");
            // The whole shared folder is passed, and the archive comes out named after the
            // library, Library 1.gple.
            new ImportExport(_tw.Manager, "", _exportDir).ExportProbeLibrary(_sharedDir);

            // another handheld with a library of its own; the import is not made current
            using (TestWorkspace other = new TestWorkspace())
            {
                string otherShared = other.Root + "\\Shared\\";
                // This handheld already has a library, Local. Its .prblib file, checked below,
                // must survive the import.
                AddProbeLibrary(other.Manager, otherShared, "Local");
                ImportExport import = new ImportExport(other.Manager, "", _exportDir + "Library 1.gple");

                // False asks that the import not become current. The second argument is the shared
                // folder the library is unpacked into.
                Assert.True(import.ImportProbeLibrary(false, otherShared));

                // The imported library gets a folder named after itself, and FullPath is expected
                // with a trailing backslash.
                Assert.Equal(otherShared + "Library 1\\", other.Manager.GetProbeLibrary("Library 1").FullPath);
                Assert.False(Directory.Exists(otherShared + "_tmpProbeLib"));
                Assert.True(File.Exists(otherShared + "Local\\.prblib"));
                // Reloaded from the new folder, the probe keeps its id, name and gage factor.
                ProbeConfig imported = ProbeLibConfig.createFromConfiguration(otherShared + "Library 1").GetProbe(probe.Id);
                Assert.Equal("Probe 1", imported.Name);
                Assert.Equal(1.25, imported.GageFactorA);
            }
        }

        [Fact]
        public void ProbeLibraryImportsAsCurrentWhereNoLibraryIsCurrent()
        {
            AddProbeLibrary(_tw.Manager, _sharedDir, "Library 1");
            new ImportExport(_tw.Manager, "", _exportDir).ExportProbeLibrary(_sharedDir);

            // a handheld without any probe library
            using (TestWorkspace other = new TestWorkspace())
            {
                string otherShared = other.Root + "\\Shared\\";
                ImportExport import = new ImportExport(other.Manager, "", _exportDir + "Library 1.gple");

                // With true and no library present, the imported library must become the manager's
                // current one.
                Assert.True(import.ImportProbeLibrary(true, otherShared));

                // Same: the current library must be the very object the manager lists under that
                // name.
                Assert.Same(other.Manager.GetProbeLibrary("Library 1"), other.Manager.CurrentProbLib);
                Assert.False(Directory.Exists(otherShared + "_tmpProbeLib"));
            }
        }
    }
}
