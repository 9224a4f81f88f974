// The start: does the host's part. It builds the stand-in host in the split profile, loads the
// plug-in, loads a small project, builds it, runs each command that the plug-in overrides once and
// prints what the plug-in did.
using System;
using System.Linq;
using PELTELOR.ElreVia.Hosting;
using PELTELOR.ElreVia.SafetyIndependence;

// The objects form a tree through their parent GUIDs: a safety application holding a library
// manager and a safety program with a logical device, beside a standard application with its own
// library manager. Each command's outcome is judged by comparing counters read just before it
// runs.
Host host = new Host(bSharedProfile: false);
host.LoadPlugIn(typeof(DependencyManager).Assembly);

Project project = host.Projects.Open(bPrimary: true);
int h = project.Handle;
Guid safetyApp = host.Objects.Add(h, Guid.Empty, "Safety application", new SafetyApplicationObject());
host.Objects.Add(h, safetyApp, "Safety library manager", new LibraryManagerObject());
Guid safetyCode = host.Objects.Add(h, safetyApp, "Safety program", new SafetyCodeObject());
Guid device = host.Objects.Add(h, safetyCode, "Logical device", new LogicalDevice());
Guid app = host.Objects.Add(h, Guid.Empty, "Standard application", new PlainObject());
host.Objects.Add(h, app, "Standard library manager", new LibraryManagerObject());
host.Objects.FinishLoad(h);

host.Engine.Initialize();
// Clean uses this active application when its arguments carry no --applicationGuid= entry, so the
// rebuilt names printed at the end come from it.
project.ActiveApplication = safetyApp;
host.Commands.Execute(Host.BuildCommand);

Console.WriteLine("Models in the safety language model manager:");
foreach (LanguageModel model in host.SafetyLanguageModelMgr.Models)
{
    Console.WriteLine("  " + host.Objects.GetMetaObjectStub(model.ProjectHandle, model.ObjectGuid).Name);
}
Console.WriteLine("Up-to-date checks after Build: " + host.SafetyLanguageModelMgr.UpToDateChecks.Count);

// The safety program is selected in the navigator.
host.Frame.ActiveView = new NavigatorView(safetyCode);
Console.WriteLine("Commands, with the safety program selected:");
foreach (Guid command in new[] { Host.SaveSendArchiveCommand, Host.DocumentCommand, Host.PrintCommand, Host.GotoDefinitionCommand,
    Host.LegacyCrossReferenceCommand, Host.BrowseCrossReferencesCommand, Host.LegacyBrowseCrossReferencesCommand, Host.CleanCommand })
{
    StandardCommand original = (StandardCommand)host.Commands.GetCommand(command);
    // These counts are snapshots; the label below reports the first counter that grew, checked in
    // order: editor service, opened views, then the original command's own list, else "nothing".
    int safetyRuns = host.EditorService.Executed.Count, standardRuns = original.Executed.Count, views = host.Frame.OpenedViews.Count;
    string name = host.Commands.GetName(command);
    bool visible = host.Commands.IsVisible(command, false), enabled = host.Commands.IsEnabled(command);
    host.Commands.Execute(command);
    string ran = host.EditorService.Executed.Count > safetyRuns ? "the safety version, through the editor service"
        : host.Frame.OpenedViews.Count > views ? "the safety version: the safety cross reference view opened"
        : original.Executed.Count > standardRuns ? "the standard version" : "nothing";
    Console.WriteLine($"  {name} (visible {visible}, enabled {enabled}): {ran}");
    // Selects the safety program again before the next command, since several overrides choose
    // their path from the object in the active view.
    host.Frame.ActiveView = new NavigatorView(safetyCode);
}

// First throws if no document command went through the editor service, and Single throws unless
// exactly one documented entry is the logical device.
DocumentCommand document = (DocumentCommand)host.EditorService.Executed.First(c => c is DocumentCommand);
Guid factory = document.Documented.Single(d => d.ObjectGuid == device).EditorFactoryGuid;
Console.WriteLine("The logical device was documented through " + host.Components.Create(factory).GetType().Name);
Console.WriteLine("Clean rebuilt: " + string.Join(", ", host.SafetyLanguageModelMgr.RebuiltAll.Select(g => host.Objects.GetMetaObjectStub(h, g).Name)));
