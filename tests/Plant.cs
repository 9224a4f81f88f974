using System;
using System.Linq;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Hosting;
using PELTELOR.ElreVia.SafetyIndependence;
using Xunit;

// The host and the plug-in keep process-wide singletons: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SafetyIndependence.Tests
{
    /// <summary>
    /// The stand-in host with the plug-in loaded, as the start does it, and a primary project: a
    /// safety application holding a libman and a safety code object with a logical device under
    /// it; a standard application holding a libman and a logical device.
    /// </summary>
    internal sealed class Plant
    {
        public readonly Host Host;
        public readonly Project Project;
        public readonly Guid SafetyApp, SafetyLib, SafetyCode, Device, App, Lib, StandardDevice;

        public Plant(bool bSharedProfile = false, bool bLoad = true)
        {
            Host = new Host(bSharedProfile);
            Host.LoadPlugIn(typeof(DependencyManager).Assembly);
            Project = Host.Projects.Open(bPrimary: true);
            SafetyApp = Add(Guid.Empty, new SafetyApplicationObject());
            SafetyLib = Add(SafetyApp, new LibraryManagerObject());
            SafetyCode = Add(SafetyApp, new SafetyCodeObject());
            Device = Add(SafetyCode, new LogicalDevice());
            App = Add(Guid.Empty, new PlainObject());
            Lib = Add(App, new LibraryManagerObject());
            StandardDevice = Add(App, new LogicalDevice());
            if (bLoad)
            {
                Host.Objects.FinishLoad(H);
            }
        }

        public int H => Project.Handle;

        public Guid[] Models => Host.SafetyLanguageModelMgr.Models.Select(m => m.ObjectGuid).ToArray();

        public Guid Add(Guid parentGuid, object obj, Project project = null)
        {
            return Host.Objects.Add((project ?? Project).Handle, parentGuid, obj.GetType().Name, obj);
        }

        /// <summary>
        /// Opens another project holding a safety application with a libman; modifying the libman
        /// puts its model.
        /// </summary>
        public (Project Project, Guid Lib) OpenOther(ProjectAttributes attributes = ProjectAttributes.ProvidesLanguageModel, bool bModify = true)
        {
            Project other = Host.Projects.Open(bPrimary: false, attributes);
            Guid lib = Add(Add(Guid.Empty, new SafetyApplicationObject(), other), new LibraryManagerObject(), other);
            if (bModify)
            {
                Host.Objects.Modify(other.Handle, lib);
            }
            return (other, lib);
        }

        public StandardCommand Original(Guid commandGuid) => (StandardCommand)Host.Commands.GetCommand(commandGuid);

        /// <summary>
        /// Runs the command from the menu and tells which version ran: "safety" through the
        /// editor service, "view" when a view opened, "standard" when the original ran.
        /// </summary>
        public string Run(Guid commandGuid)
        {
            int safetyRuns = Host.EditorService.Executed.Count, views = Host.Frame.OpenedViews.Count, standardRuns = Original(commandGuid).Executed.Count;
            Host.Commands.Execute(commandGuid);
            return Host.EditorService.Executed.Count > safetyRuns ? "safety"
                : Host.Frame.OpenedViews.Count > views ? "view"
                : Original(commandGuid).Executed.Count > standardRuns ? "standard" : "none";
        }
    }
}
