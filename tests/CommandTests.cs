/*
 * Tests how the host routes its commands. Running a command ends in either the standard or the
 * safety version, depending on what the project holds and what the active view selects, and the
 * command's name, help, visibility and enabled state follow the same choice. Each test builds a
 * fresh Plant and changes the frame's active view or removes objects. It then compares the string
 * that Run returns, or the commands that the editor service executed, with the expected path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Hosting;
using PELTELOR.ElreVia.SafetyIndependence.SK2;
using Xunit;

namespace SafetyIndependence.Tests
{
    public class CommandTests
    {
        /// <summary>
        /// The help url expected both for the legacy cross reference command and for browsing the
        /// cross references of a safety object; two tests compare against it.
        /// </summary>
        private const string SafetyBrowseHelp = "ELREVIA_Safety.chm::/sil3_browse_cross_references.htm";

        [Fact]
        public void SaveAndSendArchiveIsTheSafetyVersionOnlyWhenTheProjectHoldsASafetyCodeObject()
        {
            Plant p = new Plant();
            // The run goes through the editor service. The single executed command carries the
            // standard name, yet it is not the instance that Original gives for that id.
            Assert.Equal("safety", p.Run(Host.SaveSendArchiveCommand));
            Assert.Equal("Save and send archive", p.Host.EditorService.Executed.Single().Name);
            Assert.NotSame(p.Original(Host.SaveSendArchiveCommand), p.Host.EditorService.Executed.Single());

            // Removing the safety code object still leaves the safety version. Only removing the
            // safety application switches to standard, and ObjectManager.Remove also drops every
            // object under it.
            p.Host.Objects.Remove(p.H, p.SafetyCode);
            Assert.Equal("safety", p.Run(Host.SaveSendArchiveCommand));
            p.Host.Objects.Remove(p.H, p.SafetyApp);
            Assert.Equal("standard", p.Run(Host.SaveSendArchiveCommand));
        }

        [Fact]
        public void PrintIsTheSafetyVersionForASafetyObjectInTheNavigatorOrTheEditorInFront()
        {
            Plant p = new Plant();
            // Each case sets the selection, then gives the label expected from Print. A mixed
            // selection of p.StandardDevice and p.SafetyCode gives standard, and so do an empty
            // selection and no active view at all.
            var cases = new (Action Select, string Ran)[]
            {
                (() => p.Host.Frame.ActiveView = new NavigatorView(p.SafetyCode), "safety"),
                (() => p.Host.Frame.ActiveView = new NavigatorView(p.Device), "safety"),
                (() => p.Host.Frame.ShowEditorInFront(p.H, p.SafetyCode), "safety"),
                (() => p.Host.Frame.ActiveView = new NavigatorView(p.StandardDevice, p.SafetyCode), "standard"),
                (() => p.Host.Frame.ActiveView = new NavigatorView(p.App), "standard"),
                (() => p.Host.Frame.ActiveView = new NavigatorView(), "standard"),
                (() => p.Host.Frame.ActiveView = null, "standard"),
            };
            // The cases share one Plant and run in order. After the editor case, EditorViewInFront
            // keeps that editor while later cases replace only ActiveView, so those cases also
            // show that a stale editor in front is ignored.
            foreach (var c in cases)
            {
                c.Select();
                Assert.Equal(c.Ran, p.Run(Host.PrintCommand));
            }
        }

        [Fact]
        public void AnEditorCountsOnlyWhenItIsTheActiveViewAndItsObjectExists()
        {
            Plant p = new Plant();
            // ShowEditorInFront sets both ActiveView and EditorViewInFront. Replacing only
            // ActiveView with an empty navigator leaves the editor in front, and the standard
            // result shows it no longer counts.
            p.Host.Frame.ShowEditorInFront(p.H, p.SafetyCode);
            p.Host.Frame.ActiveView = new NavigatorView();
            Assert.Equal("standard", p.Run(Host.PrintCommand));

            p.Host.Frame.ShowEditorInFront(p.H, p.SafetyCode);
            // The editor is active again, but its project handle and guid now name no object,
            // because ExistsObject gives false after the removal.
            p.Host.Objects.Remove(p.H, p.SafetyCode);
            Assert.Equal("standard", p.Run(Host.PrintCommand));
        }

        [Fact]
        public void GotoDefinitionIsEnabledWhenVisibleAndHasItsOwnHelpForSafetyObjects()
        {
            Plant p = new Plant();
            StandardCommand original = p.Original(Host.GotoDefinitionCommand);
            // The original is hidden, yet the command is enabled for a safety selection and
            // disabled for a standard one. So IsEnabled here does not come from the original's
            // Visible.
            original.Visible = false;
            p.Host.Frame.ActiveView = new NavigatorView(p.SafetyCode);
            Assert.True(p.Host.Commands.IsEnabled(Host.GotoDefinitionCommand));
            Assert.Equal(new[] { "ELREVIA_Safety.chm::/sil3_go_to_definition.htm" }, p.Host.Commands.GetOnlineHelpUrls(Host.GotoDefinitionCommand));
            Assert.Equal("safety", p.Run(Host.GotoDefinitionCommand));

            p.Host.Frame.ActiveView = new NavigatorView(p.App);
            Assert.False(p.Host.Commands.IsEnabled(Host.GotoDefinitionCommand));
            // Outside the safety path, the help falls back to the host's default url.
            Assert.Equal(new[] { "ElreVia.chm::/commands.htm" }, p.Host.Commands.GetOnlineHelpUrls(Host.GotoDefinitionCommand));
            Assert.Equal("standard", p.Run(Host.GotoDefinitionCommand));
        }

        [Fact]
        public void LegacyCrossReferencesAlwaysOpenTheSafetyCrossReferenceView()
        {
            Plant p = new Plant();
            p.Host.Frame.ActiveView = new NavigatorView(p.App);
            // A standard application is selected, yet the name, description and help are the
            // safety ones, so this command ignores the selection.
            Assert.Equal("Safety Cross References", p.Host.Commands.GetName(Host.LegacyCrossReferenceCommand));
            Assert.Equal("Opens the safety cross reference list.", p.Host.Commands.GetDescription(Host.LegacyCrossReferenceCommand));
            Assert.Equal(new[] { SafetyBrowseHelp }, p.Host.Commands.GetOnlineHelpUrls(Host.LegacyCrossReferenceCommand));

            Assert.Equal("safety", p.Run(Host.LegacyCrossReferenceCommand));
            // The editor service ran a StandardCommand once, with a single argument: the safety
            // cross reference view factory's type guid in its default string form.
            Assert.Equal(new[] { SafetyCrossReferenceViewFactory.TypeGuid.ToString() }, ((StandardCommand)p.Host.EditorService.Executed.Single()).Executed.Single());
            // The frame opened exactly one CrossReferenceListView, and its custom name was set to
            // the safety name through InitializeCustomTexts.
            Assert.Equal("Safety Cross References", Assert.IsType<CrossReferenceListView>(p.Host.Frame.OpenedViews.Single()).CustomName);
        }

        [Fact]
        public void BrowseCrossReferencesShowsASafetyObjectOfTheNavigatorInTheSafetyView()
        {
            Plant p = new Plant();
            p.Host.Frame.ActiveView = new NavigatorView(p.SafetyCode);
            // Disabling the original does not disable the command while a safety object is
            // selected in the navigator.
            p.Original(Host.BrowseCrossReferencesCommand).Enabled = false;
            Assert.True(p.Host.Commands.IsEnabled(Host.BrowseCrossReferencesCommand));
            Assert.Equal(new[] { SafetyBrowseHelp }, p.Host.Commands.GetOnlineHelpUrls(Host.BrowseCrossReferencesCommand));

            // The "view" label means no command ran. Instead, the frame opened a list view that
            // holds one entry for the selected object.
            Assert.Equal("view", p.Run(Host.BrowseCrossReferencesCommand));
            var shown = Assert.IsType<CrossReferenceListView>(p.Host.Frame.OpenedViews.Single()).Shown.Single();
            Assert.Equal("SafetyCodeObject", shown.Name);
            Assert.Equal(p.SafetyCode, shown.MetaObject.ObjectGuid);
        }

        [Fact]
        public void BrowseCrossReferencesGoesThroughTheEditorServiceFromAnEditorAndIsStandardOtherwise()
        {
            Plant p = new Plant();
            StandardCommand original = p.Original(Host.BrowseCrossReferencesCommand);
            // Hidden original again: with a safety editor in front, IsVisible with true still
            // gives true, and the run goes through the editor service as the legacy command.
            original.Visible = false;
            p.Host.Frame.ShowEditorInFront(p.H, p.SafetyCode);
            Assert.True(p.Host.Commands.IsVisible(Host.BrowseCrossReferencesCommand, true));
            Assert.Equal("safety", p.Run(Host.BrowseCrossReferencesCommand));
            Assert.Equal("Legacy browse cross references", p.Host.EditorService.Executed.Single().Name);

            p.Host.Frame.ActiveView = new NavigatorView(p.SafetyCode);
            // The same object selected in the navigator makes IsVisible with true give false, so
            // visibility differs between the editor path and the navigator path.
            Assert.False(p.Host.Commands.IsVisible(Host.BrowseCrossReferencesCommand, true));

            p.Host.Frame.ActiveView = new NavigatorView(p.App);
            Assert.Equal("standard", p.Run(Host.BrowseCrossReferencesCommand));
        }

        [Fact]
        public void BrowseCrossReferencesAlwaysShowsTheStandardCommand()
        {
            Plant p = new Plant();
            p.Host.Frame.ShowEditorInFront(p.H, p.SafetyCode);
            StandardCommand original = p.Original(Host.BrowseCrossReferencesCommand);
            // The name, description, tooltip and batch command pass through from the original
            // unchanged, even with a safety editor in front.
            Assert.Equal(original.Name, p.Host.Commands.GetName(Host.BrowseCrossReferencesCommand));
            Assert.Equal(original.Description, p.Host.Commands.GetDescription(Host.BrowseCrossReferencesCommand));
            Assert.Equal(original.ToolTipText, p.Host.Commands.GetToolTipText(Host.BrowseCrossReferencesCommand));
            Assert.Equal(original.BatchCommand, p.Host.Commands.GetBatchCommand(Host.BrowseCrossReferencesCommand));
        }

        [Fact]
        public void LegacyBrowseCrossReferencesIsNeitherVisibleNorEnabled()
        {
            Plant p = new Plant();
            p.Host.Frame.ActiveView = new NavigatorView(p.SafetyCode);
            // Both values of IsVisible's second argument give false.
            Assert.False(p.Host.Commands.IsVisible(Host.LegacyBrowseCrossReferencesCommand, false));
            Assert.False(p.Host.Commands.IsVisible(Host.LegacyBrowseCrossReferencesCommand, true));
            Assert.False(p.Host.Commands.IsEnabled(Host.LegacyBrowseCrossReferencesCommand));
        }

        [Fact]
        public void CleanRunsTheStandardCleanThenRebuildsTheActiveOrTheGivenApplication()
        {
            Plant p = new Plant();
            LanguageModelManager safety = p.Host.SafetyLanguageModelMgr;
            // The safety application is active, and both applications get a download context, so
            // the test can see which context gets cleared.
            p.Project.ActiveApplication = p.SafetyApp;
            safety.UpdateDownloadContextWithoutWriteContext(p.SafetyApp);
            safety.UpdateDownloadContextWithoutWriteContext(p.App);

            // The run is standard. The safety manager's ForceRebuildAll then records the active
            // application and drops it from GeneratedCode, and only its download context is
            // cleared.
            Assert.Equal("standard", p.Run(Host.CleanCommand));
            Assert.Equal(new[] { p.SafetyApp }, safety.RebuiltAll);
            Assert.Equal(new[] { p.App }, safety.DownloadContexts);

            // A batch argument "--applicationGuid=" followed by the guid's default string names
            // the application, and it replaces the active one. Afterwards RebuiltAll holds both
            // guids in run order and no download context is left.
            p.Host.Commands.ExecuteBatch(Host.CleanCommand, new[] { "--applicationGuid=" + p.App });
            Assert.Equal(new[] { p.SafetyApp, p.App }, safety.RebuiltAll);
            Assert.Empty(safety.DownloadContexts);
            // The original clean ran once per run, so the standard clean is never skipped.
            Assert.Equal(2, p.Original(Host.CleanCommand).Executed.Count);
        }

        [Fact]
        public void HelpComesFromTheOverriddenCommandItsTopicAttributesOrItsAssemblyDefault()
        {
            Plant p = new Plant();
            // A command added over Print that implements IHasAssociatedOnlineHelpTopic2 supplies
            // its own url. Document gets a url of its own, and SaveSendArchive gets the default
            // one.
            p.Host.Commands.Add(Host.PrintCommand, new HelpedCommand(p.Host));
            Assert.Equal(new[] { "print.htm" }, p.Host.Commands.GetOnlineHelpUrls(Host.PrintCommand));
            Assert.Equal(new[] { "ElreVia.chm::/document.htm" }, p.Host.Commands.GetOnlineHelpUrls(Host.DocumentCommand));
            Assert.Equal(new[] { "ElreVia.chm::/commands.htm" }, p.Host.Commands.GetOnlineHelpUrls(Host.SaveSendArchiveCommand));
        }

        /// <summary>
        /// The primary constructor hands the host and the name "Print" to StandardCommand, and the
        /// interface gives the help urls the test expects.
        /// </summary>
        private class HelpedCommand(Host host) : StandardCommand(host, "Print"), IHasAssociatedOnlineHelpTopic2
        {
            public IEnumerable<string> GetOnlineHelpUrls() => new[] { "print.htm" };
        }
    }
}
