// Stand-in for the host IDE: its core API (engine, projects, components, dependency injection,
// commands, online help and views), with only the members that the plug-in calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.Core
{
    public delegate void EngineStateHandler();

    public interface IEngine3
    {
        IProjectManager Projects { get; }
        IFrame Frame { get; }
        ICommandManager CommandManager { get; }
        event EngineStateHandler Initialized;
    }

    public interface IProjectManager
    {
        IProject PrimaryProject { get; }
        IProject GetProjectByHandle(int nProjectHandle);
    }

    [Flags]
    public enum ProjectAttributes
    {
        None = 0,
        ProvidesLanguageModel = 1
    }

    public interface IProject
    {
        int Handle { get; }
        Guid Id { get; }
        bool Primary { get; }
        Guid ActiveApplication { get; }
        bool HasAttribute(ProjectAttributes attribute);
    }

    public interface IFrame
    {
        IView ActiveView { get; }
        IEditorView EditorViewInFront { get; }
        IView OpenView(Guid factoryGuid, string stInstance);
    }

    /// <summary>
    /// The system instances of the running host, by the name of their system interface.
    /// </summary>
    public static class SystemInstances
    {
        public static readonly string LanguageModelMgrName = typeof(ILanguageModelManager25).FullName;

        public static ILanguageModelManager25 LanguageModelMgr
        {
            get { return ComponentManager.Singleton.SystemInstances[LanguageModelMgrName] as ILanguageModelManager25; }
        }
    }
}

namespace PELTELOR.ElreVia.Core.Components
{
    [AttributeUsage(AttributeTargets.Class)]
    public class TypeGuidAttribute : Attribute
    {
        public TypeGuidAttribute(string stGuid) { Guid = new Guid(stGuid); }
        public Guid Guid { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class SystemInterfaceAttribute : Attribute
    {
        public SystemInterfaceAttribute(string stName) { Name = stName; }
        public string Name { get; }
    }

    public interface ISystemInstanceRequiresInitialization
    {
        void OnAllSystemInstancesAvailable();
    }

    /// <summary>
    /// The running host's registry: components by type guid, single instances by the interface
    /// they are injected as, and system instances by the name of their system interface.
    /// </summary>
    public class ComponentManager
    {
        public static ComponentManager Singleton { get; set; }

        private readonly Dictionary<Guid, (Type Type, Func<object> Create)> _components = new Dictionary<Guid, (Type, Func<object>)>();

        public Dictionary<Type, object> SingleInstances { get; } = new Dictionary<Type, object>();
        public Dictionary<string, object> SystemInstances { get; } = new Dictionary<string, object>();

        public void Register(Guid typeGuid, Type type, Func<object> create)
        {
            _components[typeGuid] = (type, create);
        }

        /// <summary>
        /// A new instance of the component registered under the guid.
        /// </summary>
        public object Create(Guid typeGuid)
        {
            return _components[typeGuid].Create();
        }

        public List<Guid> GuidsOf<T>()
        {
            return _components.Where(c => typeof(T).IsAssignableFrom(c.Value.Type)).Select(c => c.Key).ToList();
        }

        public List<T> CreateAll<T>()
        {
            return GuidsOf<T>().Select(g => (T)Create(g)).ToList();
        }
    }
}

namespace PELTELOR.ElreVia.Core.ComponentModel
{
    public interface IDependencyInjectable
    {
        void InjectionComplete();
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class InjectSingleInstanceAttribute : Attribute
    {
        public bool Shared { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class InjectSpecificInstanceAttribute : Attribute
    {
        public InjectSpecificInstanceAttribute(string stGuid) { Guid = new Guid(stGuid); }
        public Guid Guid { get; }
    }

    public interface ISharedSingleInstanceProvider<T>
    {
        T Value { get; }
    }

    public interface ISingleInstanceProvider<T>
    {
        T Create();
    }

    /// <summary>
    /// Fills the injection properties with providers. A provider asks the running host's
    /// ComponentManager each time it is used.
    /// </summary>
    public class ComponentModel
    {
        public static ComponentModel Singleton { get; } = new ComponentModel();

        public void InjectDependencies(object obj, Type type)
        {
            foreach (PropertyInfo prop in type.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            {
                InjectSpecificInstanceAttribute specific = prop.GetCustomAttribute<InjectSpecificInstanceAttribute>();
                if (prop.GetCustomAttribute<InjectSingleInstanceAttribute>() != null)
                {
                    prop.SetValue(obj, Activator.CreateInstance(typeof(SingleInstanceProvider<>).MakeGenericType(prop.PropertyType.GetGenericArguments())));
                }
                else if (specific != null)
                {
                    prop.SetValue(obj, Activator.CreateInstance(typeof(SpecificInstanceProvider<>).MakeGenericType(prop.PropertyType.GetGenericArguments()), specific.Guid));
                }
            }
            (obj as IDependencyInjectable)?.InjectionComplete();
        }

        private class SingleInstanceProvider<T> : ISharedSingleInstanceProvider<T>
        {
            public T Value
            {
                get { return (T)ComponentManager.Singleton.SingleInstances[typeof(T)]; }
            }
        }

        private class SpecificInstanceProvider<T> : ISingleInstanceProvider<T>
        {
            private readonly Guid _typeGuid;

            public SpecificInstanceProvider(Guid typeGuid) { _typeGuid = typeGuid; }

            public T Create()
            {
                return (T)ComponentManager.Singleton.Create(_typeGuid);
            }
        }
    }
}

namespace PELTELOR.ElreVia.Core.Commands
{
    public interface ICommand
    {
        Guid Category { get; }
        string Name { get; }
        string Description { get; }
        string ToolTipText { get; }
        Icon SmallIcon { get; }
        Icon LargeIcon { get; }
        bool Enabled { get; }
        string[] BatchCommand { get; }
        bool IsVisible(bool bContextMenu);
        void ExecuteBatch(string[] arguments);
        void AddedToUI();
        void RemovedFromUI();
    }

    public interface IStandardCommand : ICommand
    {
        string[] CreateBatchArguments();
    }

    /// <summary>
    /// Replaces the command whose guid is OriginalCommandGuid: the host asks it instead of that
    /// command, and hands it that command.
    /// </summary>
    public interface ICustomizedStandardCommand
    {
        Guid OriginalCommandGuid { get; }
        void AddedToUI(ICommand originalCommand);
        void RemovedFromUI(ICommand originalCommand);
        Guid GetCategory(ICommand originalCommand);
        string GetName(ICommand originalCommand);
        string GetDescription(ICommand originalCommand);
        string GetToolTipText(ICommand originalCommand);
        Icon GetSmallIcon(ICommand originalCommand);
        Icon GetLargeIcon(ICommand originalCommand);
        bool GetEnabled(ICommand originalCommand);
        bool IsVisible(bool bContextMenu, ICommand originalCommand);
        string[] GetBatchCommand(ICommand originalCommand);
        void ExecuteBatch(string[] arguments, ICommand originalCommand);
        string[] CreateBatchArguments(bool bInvokedByContextMenu, IStandardCommand originalCommand);
    }

    public interface IIsTightCommandCustomization
    {
    }

    public interface ICommandManager
    {
        ICommand GetCommand(Guid commandGuid);
    }

    public interface ICommandManager3 : ICommandManager
    {
        event EventHandler<CommandExecutingEventArgs> CommandExecuting;
    }

    public class CommandExecutingEventArgs : EventArgs
    {
        public CommandExecutingEventArgs(Guid commandGuid) { CommandGuid = commandGuid; }
        public Guid CommandGuid { get; }
    }
}

namespace PELTELOR.ElreVia.Core.OnlineHelp
{
    public interface IHasAssociatedOnlineHelpTopic2
    {
        IEnumerable<string> GetOnlineHelpUrls();
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class AssociatedOnlineHelpTopicAttribute : Attribute
    {
        public AssociatedOnlineHelpTopicAttribute(string stUrl) { Url = stUrl; }
        public string Url { get; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class AssociatedOnlineHelpDefaultTopicAttribute : Attribute
    {
        public AssociatedOnlineHelpDefaultTopicAttribute(string stUrl) { Url = stUrl; }
        public string Url { get; }
    }
}

namespace PELTELOR.ElreVia.Core.Views
{
    public interface IView
    {
    }

    public interface IViewFactory
    {
        string Name { get; }
        string Description { get; }
        Icon SmallIcon { get; }
        Icon LargeIcon { get; }
        IView Create();
    }

    public interface IEditor
    {
        int ProjectHandle { get; }
        Guid ObjectGuid { get; }
    }

    public interface IEditorView : IView
    {
        IEditor Editor { get; }
    }

    public interface IEditorViewFactory
    {
        string Name { get; }
        string Description { get; }
        Icon SmallIcon { get; }
        Icon LargeIcon { get; }
        IEditorView Create();
    }

    public interface IModelessEditorViewFactory : IEditorViewFactory
    {
        bool AcceptsObjectType(Type objectType, Type[] embeddedObjectTypes);
    }

    public interface ICustomizedEditorViewFactorySelector
    {
        void EditEditorViewFactoryList(IList<Guid> editorViewFactoryGuids, Type objectType, Type[] embeddedObjectTypes);
    }
}
