// Stand-in for the host IDE: builds the in-memory host in one of its two language model profiles
// and loads a plug-in assembly the way the IDE does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.CrossReferenceView;
using PELTELOR.ElreVia.Safety;

namespace PELTELOR.ElreVia.Hosting
{
    public class Engine : IEngine3
    {
        public Engine(IProjectManager projects, IFrame frame, ICommandManager commandManager)
        {
            Projects = projects;
            Frame = frame;
            CommandManager = commandManager;
        }

        public IProjectManager Projects { get; }
        public IFrame Frame { get; }
        public ICommandManager CommandManager { get; }
        public event EngineStateHandler Initialized;

        public void Initialize()
        {
            Initialized?.Invoke();
        }
    }

    public class Host
    {
        public static readonly Guid GotoDefinitionCommand = new Guid("{D19A9182-FC62-4EA5-BD01-CAD58E092281}");
        public static readonly Guid LegacyCrossReferenceCommand = new Guid("{356E4A32-5638-4565-915A-DE143FE91BFC}");
        public static readonly Guid LegacyBrowseCrossReferencesCommand = new Guid("{94201411-71C8-4A93-A861-A2887DB6BC1E}");
        public static readonly Guid SaveSendArchiveCommand = new Guid("{8184767E-1AE4-4071-A04D-A7E9D5A678F1}");
        public static readonly Guid DocumentCommand = new Guid("{06AF8574-32BA-4ef2-A9FA-DA024E0A9311}");
        public static readonly Guid PrintCommand = new Guid("{7D2665C9-3F4A-4df1-A514-899FB70DF440}");
        public static readonly Guid BrowseCrossReferencesCommand = new Guid("{2D499D13-AF93-43b4-AFDA-E98349935B51}");
        public static readonly Guid CleanCommand = new Guid("{83524479-d23b-4e4c-96f4-3e89898e7277}");
        public static readonly Guid BuildCommand = new Guid("{A0DA4287-64ED-459e-81F0-98AB3667A58F}");
        public static readonly Guid LegacyCrossReferenceViewFactory = new Guid("{9642A0A0-11C3-4090-998F-03CB7E33B921}");
        public static readonly Guid DeviceEditorFactory = new Guid("{02867743-ec58-47a2-ae84-4eeaa6617bb0}");
        public static readonly Guid LogicalDeviceType = new Guid("{5861CD6F-95FF-4614-B597-9845CC9988E7}");

        /// <summary>
        /// In the shared profile the system's language model manager is the safety one; in the
        /// split profile it is another one.
        /// </summary>
        public Host(bool bSharedProfile)
        {
            ComponentManager.Singleton = Components;
            Objects = new ObjectManager(Projects);
            Frame = new Frame(Components);
            Engine = new Engine(Projects, Frame, Commands);
            SafetyLanguageModelMgr = new LanguageModelManager(Projects, Objects);
            SystemLanguageModelMgr = bSharedProfile ? SafetyLanguageModelMgr : new LanguageModelManager(Projects, Objects);

            Components.SingleInstances[typeof(IEngine3)] = Engine;
            Components.SingleInstances[typeof(IObjectManager8)] = Objects;
            Components.SingleInstances[typeof(ILanguageModelManager25)] = SafetyLanguageModelMgr;
            Components.SingleInstances[typeof(ICompilerVersionManager6)] = CompilerVersionMgr;
            Components.SingleInstances[typeof(IEditorService)] = EditorService;
            Components.SystemInstances[SystemInstances.LanguageModelMgrName] = SystemLanguageModelMgr;

            Components.Register(LegacyCrossReferenceViewFactory, typeof(LegacyCrossReferenceViewFactory), () => new LegacyCrossReferenceViewFactory());
            Components.Register(DeviceEditorFactory, typeof(DeviceEditorFactory), () => new DeviceEditorFactory());
            Components.Register(LogicalDeviceType, typeof(LogicalDevice), () => new LogicalDevice());
            AddCommand(GotoDefinitionCommand, typeof(StandardCommand), () => new StandardCommand(this, "Go to definition"));
            AddCommand(LegacyCrossReferenceCommand, typeof(LegacyCrossReferenceCommand), () => new LegacyCrossReferenceCommand(this));
            AddCommand(LegacyBrowseCrossReferencesCommand, typeof(StandardCommand), () => new StandardCommand(this, "Legacy browse cross references"));
            AddCommand(SaveSendArchiveCommand, typeof(StandardCommand), () => new StandardCommand(this, "Save and send archive"));
            AddCommand(DocumentCommand, typeof(DocumentCommand), () => new DocumentCommand(this));
            AddCommand(PrintCommand, typeof(StandardCommand), () => new StandardCommand(this, "Print"));
            AddCommand(BrowseCrossReferencesCommand, typeof(StandardCommand), () => new StandardCommand(this, "Browse cross references"));
            AddCommand(CleanCommand, typeof(StandardCommand), () => new StandardCommand(this, "Clean"));
            AddCommand(BuildCommand, typeof(StandardCommand), () => new StandardCommand(this, "Build"));
        }

        public ComponentManager Components { get; } = new ComponentManager();
        public ProjectManager Projects { get; } = new ProjectManager();
        public ObjectManager Objects { get; }
        public Frame Frame { get; }
        public CommandManager Commands { get; } = new CommandManager();
        public Engine Engine { get; }
        public LanguageModelManager SafetyLanguageModelMgr { get; }
        public LanguageModelManager SystemLanguageModelMgr { get; }
        public CompilerVersionManager CompilerVersionMgr { get; } = new CompilerVersionManager();
        public EditorService EditorService { get; } = new EditorService();

        private void AddCommand(Guid commandGuid, Type type, Func<object> create)
        {
            Components.Register(commandGuid, type, create);
            Commands.Add(commandGuid, (ICommand)create());
        }

        /// <summary>
        /// Registers each class with a TypeGuid as a component; classes with a SystemInterface
        /// become system instances, and get OnAllSystemInstancesAvailable once all are made; each
        /// customized standard command replaces the command it overrides.
        /// </summary>
        public void LoadPlugIn(Assembly assembly)
        {
            List<object> systemInstances = new List<object>();
            foreach (Type type in assembly.GetTypes().Where(t => !t.IsAbstract))
            {
                TypeGuidAttribute typeGuid = type.GetCustomAttribute<TypeGuidAttribute>();
                if (typeGuid == null)
                {
                    continue;
                }
                Components.Register(typeGuid.Guid, type, () => Activator.CreateInstance(type, true));
                SystemInterfaceAttribute systemInterface = type.GetCustomAttribute<SystemInterfaceAttribute>();
                if (systemInterface != null)
                {
                    Components.SystemInstances[systemInterface.Name] = Components.Create(typeGuid.Guid);
                    systemInstances.Add(Components.SystemInstances[systemInterface.Name]);
                }
                if (typeof(ICustomizedStandardCommand).IsAssignableFrom(type))
                {
                    Commands.Customize((ICustomizedStandardCommand)Components.Create(typeGuid.Guid));
                }
            }
            foreach (ISystemInstanceRequiresInitialization instance in systemInstances.OfType<ISystemInstanceRequiresInitialization>())
            {
                instance.OnAllSystemInstancesAvailable();
            }
        }

        /// <summary>
        /// The editor factory for an object type: of the editor factories that accept it, after
        /// every editor factory selector has edited their list, the one registered last, so that a
        /// plug-in's factory wins over the host's; empty when none is left.
        /// </summary>
        public Guid ChooseEditorFactory(Type objectType)
        {
            List<Guid> factoryGuids = Components.GuidsOf<IModelessEditorViewFactory>()
                .Where(g => ((IModelessEditorViewFactory)Components.Create(g)).AcceptsObjectType(objectType, new Type[0])).ToList();
            foreach (ICustomizedEditorViewFactorySelector selector in Components.CreateAll<ICustomizedEditorViewFactorySelector>())
            {
                selector.EditEditorViewFactoryList(factoryGuids, objectType, new Type[0]);
            }
            return factoryGuids.LastOrDefault();
        }

        /// <summary>
        /// Cross reference results without the nodes that a filter provider removes.
        /// </summary>
        public List<ICrossReferenceNode> CrossReferenceResults(IEnumerable<ICrossReferenceNode> nodes)
        {
            List<ICrossReferenceViewFilterProvider> filters = Components.CreateAll<ICrossReferenceViewFilterProvider>();
            return nodes.Where(n => !filters.Any(f => f.IsNodeToRemove(n))).ToList();
        }
    }
}
