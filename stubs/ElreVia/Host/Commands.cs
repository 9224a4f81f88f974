// Stand-in for the host IDE: its standard commands, which keep what they were asked to do; the
// command manager, which runs a command through the customization registered for it; and the
// safety editor service.
using System;
using System.Collections.Generic;
using System.Drawing;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Safety;

[assembly: AssociatedOnlineHelpDefaultTopic("ElreVia.chm::/commands.htm")]

namespace PELTELOR.ElreVia.Hosting
{
    public class StandardCommand : IStandardCommand
    {
        protected readonly Host Host;

        public StandardCommand(Host host, string stName)
        {
            Host = host;
            Name = stName;
        }

        public Guid Category { get; set; }
        public string Name { get; }
        public string Description => Name + " (standard)";
        public string ToolTipText => Name;
        // System.Drawing's icons can not be made on this platform.
        public Icon SmallIcon => null;
        public Icon LargeIcon => null;
        public bool Visible { get; set; } = true;
        public bool Enabled { get; set; } = true;
        public bool InUI { get; private set; }
        public string[] BatchCommand => Name.ToLowerInvariant().Split(' ');
        public List<string[]> Executed { get; } = new List<string[]>();

        public bool IsVisible(bool bContextMenu)
        {
            return Visible;
        }

        public string[] CreateBatchArguments()
        {
            return new string[0];
        }

        public virtual void ExecuteBatch(string[] arguments)
        {
            Executed.Add(arguments);
        }

        public void AddedToUI() { InUI = true; }
        public void RemovedFromUI() { InUI = false; }
    }

    /// <summary>
    /// Documents each object of the primary project through the editor that the host chooses.
    /// </summary>
    [AssociatedOnlineHelpTopic("ElreVia.chm::/document.htm")]
    public class DocumentCommand : StandardCommand
    {
        public DocumentCommand(Host host) : base(host, "Document") { }

        /// <summary>Each documented object with the editor factory that documented it.</summary>
        public List<(Guid ObjectGuid, Guid EditorFactoryGuid)> Documented { get; } = new List<(Guid, Guid)>();

        public override void ExecuteBatch(string[] arguments)
        {
            base.ExecuteBatch(arguments);
            foreach (MetaObject mo in ((Project)Host.Projects.PrimaryProject).Objects.Values)
            {
                Guid factoryGuid = Host.ChooseEditorFactory(mo.ObjectType);
                if (factoryGuid != Guid.Empty && ((IEditorViewFactory)Host.Components.Create(factoryGuid)).Create() != null)
                {
                    Documented.Add((mo.ObjectGuid, factoryGuid));
                }
            }
        }
    }

    /// <summary>
    /// Opens the cross reference view that the factory named by the first argument makes.
    /// </summary>
    public class LegacyCrossReferenceCommand : StandardCommand
    {
        public LegacyCrossReferenceCommand(Host host) : base(host, "Cross references") { }

        public override void ExecuteBatch(string[] arguments)
        {
            base.ExecuteBatch(arguments);
            Host.Frame.OpenView(new Guid(arguments[0]), null);
        }
    }

    public class CommandManager : ICommandManager3
    {
        private readonly Dictionary<Guid, ICommand> _commands = new Dictionary<Guid, ICommand>();
        private readonly Dictionary<Guid, ICustomizedStandardCommand> _customizations = new Dictionary<Guid, ICustomizedStandardCommand>();

        public event EventHandler<CommandExecutingEventArgs> CommandExecuting;

        public void Add(Guid commandGuid, ICommand command)
        {
            _commands[commandGuid] = command;
        }

        /// <summary>
        /// From now on the customization is asked instead of the command it overrides.
        /// </summary>
        public void Customize(ICustomizedStandardCommand customization)
        {
            _customizations[customization.OriginalCommandGuid] = customization;
        }

        public ICommand GetCommand(Guid commandGuid)
        {
            return _commands.GetValueOrDefault(commandGuid);
        }

        private T Ask<T>(Guid commandGuid, Func<ICustomizedStandardCommand, ICommand, T> customized, Func<ICommand, T> standard)
        {
            ICommand command = _commands[commandGuid];
            return _customizations.TryGetValue(commandGuid, out ICustomizedStandardCommand customization) ? customized(customization, command) : standard(command);
        }

        public string GetName(Guid commandGuid) => Ask(commandGuid, (c, o) => c.GetName(o), o => o.Name);
        public string GetDescription(Guid commandGuid) => Ask(commandGuid, (c, o) => c.GetDescription(o), o => o.Description);
        public string GetToolTipText(Guid commandGuid) => Ask(commandGuid, (c, o) => c.GetToolTipText(o), o => o.ToolTipText);
        public string[] GetBatchCommand(Guid commandGuid) => Ask(commandGuid, (c, o) => c.GetBatchCommand(o), o => o.BatchCommand);
        public bool IsVisible(Guid commandGuid, bool bContextMenu) => Ask(commandGuid, (c, o) => c.IsVisible(bContextMenu, o), o => o.IsVisible(bContextMenu));
        public bool IsEnabled(Guid commandGuid) => Ask(commandGuid, (c, o) => c.GetEnabled(o), o => o.Enabled);

        public IEnumerable<string> GetOnlineHelpUrls(Guid commandGuid)
        {
            return Ask(commandGuid, (c, o) => ((IHasAssociatedOnlineHelpTopic2)c).GetOnlineHelpUrls(), o => (o as IHasAssociatedOnlineHelpTopic2)?.GetOnlineHelpUrls());
        }

        /// <summary>
        /// Runs the command from the menu: its batch arguments are made, then it is executed with them.
        /// </summary>
        public void Execute(Guid commandGuid, bool bContextMenu = false)
        {
            ExecuteBatch(commandGuid, Ask(commandGuid, (c, o) => c.CreateBatchArguments(bContextMenu, (IStandardCommand)o), o => ((IStandardCommand)o).CreateBatchArguments()));
        }

        public void ExecuteBatch(Guid commandGuid, string[] arguments)
        {
            CommandExecuting?.Invoke(this, new CommandExecutingEventArgs(commandGuid));
            Ask(commandGuid, (c, o) => { c.ExecuteBatch(arguments, o); return 0; }, o => { o.ExecuteBatch(arguments); return 0; });
        }
    }

    public class EditorService : IEditorService
    {
        /// <summary>Set when the safety editors can not be made ready for printing.</summary>
        public bool PrintingRefused { get; set; }
        public List<ICommand> Executed { get; } = new List<ICommand>();

        public bool CommandIsVisible(bool bContextMenu, ICommand command)
        {
            return command.IsVisible(bContextMenu);
        }

        public void CommandExecuteBatch(string[] arguments, ICommand command)
        {
            Executed.Add(command);
            command.ExecuteBatch(arguments);
        }

        public bool PrepareForPrinting()
        {
            return !PrintingRefused;
        }
    }
}
