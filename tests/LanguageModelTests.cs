/*
 * Tests which library manager objects get their language model put into the safety language model
 * manager. Each test compares p.Models, in order, with object guids. Several triggers put models,
 * while removing objects, closing projects and clearing drop them again. Code generation of the
 * safety manager is also checked against the system manager, as is the build command's up-to-date
 * check.
 */
using System;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Hosting;
using Xunit;

namespace SafetyIndependence.Tests
{
    public class LanguageModelTests
    {
        [Fact]
        public void OnlyLibmansDirectlyUnderASafetyApplicationPutTheirModelOnEachTrigger()
        {
            Plant p = new Plant(bLoad: false);
            // deepLib sits under the safety code object, one level below the safety application,
            // so no trigger may put its model.
            Guid deepLib = p.Add(p.SafetyCode, new LibraryManagerObject());
            // The four triggers are a finished load, code generation of the safety application, a
            // lazy library load of the system manager, and modifying each of the three library
            // managers.
            Action[] triggers =
            {
                () => p.Host.Objects.FinishLoad(p.H),
                () => p.Host.SafetyLanguageModelMgr.GenerateCode(p.SafetyApp, false, false),
                () => p.Host.SystemLanguageModelMgr.LoadLibrariesLazily(),
                () => { p.Host.Objects.Modify(p.H, p.SafetyLib); p.Host.Objects.Modify(p.H, p.Lib); p.Host.Objects.Modify(p.H, deepLib); },
            };
            foreach (Action trigger in triggers)
            {
                // ClearAll(false) empties Models and GeneratedCode without raising AfterClearAll,
                // so each trigger must rebuild the set from nothing.
                p.Host.SafetyLanguageModelMgr.ClearAll(false);
                trigger();
                // Only SafetyLib: neither p.Lib nor deepLib may appear, whichever trigger ran.
                Assert.Equal(new[] { p.SafetyLib }, p.Models);
            }
        }

        [Fact]
        public void LoadFinishedOfAnotherProjectScansNothing()
        {
            Plant p = new Plant(bLoad: false);
            // A finished load for another project's handle leaves the manager with no models.
            p.Host.Objects.FinishLoad(p.OpenOther(bModify: false).Project.Handle);
            Assert.Empty(p.Models);
        }

        [Fact]
        public void RemovingALibmanRemovesItsModel()
        {
            Plant p = new Plant();
            // ObjectManager.Remove raises ObjectRemoved for each sub object, deepest first, so the
            // library manager under the safety application goes too, and so does its model.
            p.Host.Objects.Remove(p.H, p.SafetyApp);
            Assert.Empty(p.Models);
        }

        [Fact]
        public void RemovingAnObjectOfAnotherProjectLeavesTheManagerAlone()
        {
            Plant p = new Plant();
            var other = p.OpenOther();
            p.Host.Objects.Remove(other.Project.Handle, other.Lib);
            // other.Lib's model stays after its object is removed, and SafetyLib's stays as well.
            Assert.Equal(new[] { p.SafetyLib, other.Lib }, p.Models);
        }

        [Fact]
        public void ClosingAnotherProjectRemovesItsModelsAndClosingThePrimaryOneAll()
        {
            Plant p = new Plant();
            var other = p.OpenOther();
            var another = p.OpenOther();

            // Closing one other project drops only its models; closing the primary project then
            // drops every model left, another's included.
            p.Host.Objects.CloseProject(other.Project.Handle);
            Assert.Equal(new[] { p.SafetyLib, another.Lib }, p.Models);

            p.Host.Objects.CloseProject(p.H);
            Assert.Empty(p.Models);
        }

        [Fact]
        public void ClosingIsIgnoredWithoutALanguageModelOrForAnotherHandle()
        {
            Plant p = new Plant();
            var noModel = p.OpenOther(ProjectAttributes.None);
            Project other = p.Host.Projects.Open(bPrimary: false);

            // The project opened with ProjectAttributes.None keeps its library's model when
            // closed. BeginCloseProject of the primary alone changes nothing, and so does
            // EndCloseProject for a project that holds no objects.
            p.Host.Objects.CloseProject(noModel.Project.Handle);
            p.Host.Objects.BeginCloseProject(p.H);
            p.Host.Objects.EndCloseProject(other.Handle);
            Assert.Equal(new[] { p.SafetyLib, noModel.Lib }, p.Models);

            // The models go only when the primary project's EndCloseProject raises ProjectClosed.
            p.Host.Objects.EndCloseProject(p.H);
            Assert.Empty(p.Models);
        }

        [Fact]
        public void CodeGenerationOfTheSafetyManagerGeneratesTheSystemCodeAndOnlyOnSuccessItsDownloadContext()
        {
            Plant p = new Plant();
            LanguageModelManager system = p.Host.SystemLanguageModelMgr;
            // Generating the safety application's code in the safety manager marks it as generated
            // in the system manager too, and adds it to that manager's download contexts.
            p.Host.SafetyLanguageModelMgr.GenerateCode(p.SafetyApp, false, false);
            Assert.Contains(p.SafetyApp, system.GeneratedCode);
            Assert.Equal(new[] { p.SafetyApp }, system.DownloadContexts);

            // A fresh guid that no project holds makes GenerateCode fail, because ExistsObject
            // gives false, so no download context is added for it.
            Guid closedApp = Guid.NewGuid();
            p.Host.SafetyLanguageModelMgr.GenerateCode(closedApp, false, false);
            Assert.DoesNotContain(closedApp, system.DownloadContexts);
        }

        [Fact]
        public void ClearAllOfTheSystemManagerClearsTheSafetyManager()
        {
            Plant p = new Plant();
            // With true, the system manager raises AfterClearAll, and that empties the safety
            // manager's models.
            p.Host.SystemLanguageModelMgr.ClearAll(true);
            Assert.Empty(p.Models);
        }

        [Fact]
        public void BuildOfTheActiveSafetyApplicationPutsItsLibmanModelsAndChecksItIsUpToDate()
        {
            Plant p = new Plant(bLoad: false);
            p.Host.Engine.Initialize();
            // Initialize of p.Host.Engine sets the compiler version manager to the newest version.
            Assert.True(p.Host.CompilerVersionMgr.UseNewestVersion);

            p.Project.ActiveApplication = p.SafetyApp;
            // The build itself stays standard, yet with the safety application active it puts
            // SafetyLib's model and checks IsUpToDate exactly once for that application.
            Assert.Equal("standard", p.Run(Host.BuildCommand));
            Assert.Equal(new[] { p.SafetyLib }, p.Models);
            Assert.Equal(new[] { p.SafetyApp }, p.Host.SafetyLanguageModelMgr.UpToDateChecks);
        }

        [Fact]
        public void BuildOfAStandardApplicationOrNoneGoesOnUntouched()
        {
            Plant p = new Plant(bLoad: false);
            p.Host.Engine.Initialize();
            // Guid.Empty stands for no active application. Neither case may put a model or check
            // whether code is up to date.
            foreach (Guid app in new[] { p.App, Guid.Empty })
            {
                p.Project.ActiveApplication = app;
                Assert.Equal("standard", p.Run(Host.BuildCommand));
            }
            Assert.Empty(p.Models);
            Assert.Empty(p.Host.SafetyLanguageModelMgr.UpToDateChecks);
        }
    }
}
