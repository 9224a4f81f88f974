// Stand-in for the host IDE: projects and their object trees in memory, and the object manager
// that raises its events when projects load or close and objects change or are removed.
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.DeviceObject;
using PELTELOR.ElreVia.LibManObject;
using PELTELOR.ElreVia.Safety;

namespace PELTELOR.ElreVia.Hosting
{
    // The object types that a project can hold.
    public class SafetyApplicationObject : ISafetyApplicationObject { }
    public class SafetyCodeObject : ISafetyCodeObject { }
    public class LibraryManagerObject : ILibManObject, ILanguageModelProvider { }
    public class LogicalDevice : ILogicalDevice { }
    public class PlainObject { }

    public class Project : IProject
    {
        public Project(int nHandle, bool bPrimary, ProjectAttributes attributes)
        {
            Handle = nHandle;
            Primary = bPrimary;
            Attributes = attributes;
        }

        public int Handle { get; }
        public Guid Id { get; } = Guid.NewGuid();
        public bool Primary { get; }
        public Guid ActiveApplication { get; set; }
        public ProjectAttributes Attributes { get; }
        public Dictionary<Guid, MetaObject> Objects { get; } = new Dictionary<Guid, MetaObject>();

        public bool HasAttribute(ProjectAttributes attribute)
        {
            return (Attributes & attribute) == attribute;
        }
    }

    public class MetaObject : IMetaObjectStub, IMetaObject
    {
        private readonly Project _project;

        public MetaObject(Project project, Guid parentGuid, string stName, object obj)
        {
            _project = project;
            ParentObjectGuid = parentGuid;
            Name = stName;
            Object = obj;
        }

        public object Object { get; }
        public Type ObjectType => Object.GetType();
        public Guid ObjectGuid { get; } = Guid.NewGuid();
        public Guid ParentObjectGuid { get; }
        public int ProjectHandle => _project.Handle;
        public string Name { get; }

        public Guid[] SubObjectGuids
        {
            get { return _project.Objects.Values.Where(o => o.ParentObjectGuid == ObjectGuid).Select(o => o.ObjectGuid).ToArray(); }
        }
    }

    public class ProjectManager : IProjectManager
    {
        private readonly List<Project> _projects = new List<Project>();
        private int _nextHandle = 1;

        public IProject PrimaryProject => _projects.FirstOrDefault(p => p.Primary);
        public IEnumerable<Project> Projects => _projects;

        public IProject GetProjectByHandle(int nProjectHandle)
        {
            return _projects.FirstOrDefault(p => p.Handle == nProjectHandle);
        }

        /// <summary>
        /// Opens an empty project; its objects are added through the object manager.
        /// </summary>
        public Project Open(bool bPrimary, ProjectAttributes attributes = ProjectAttributes.ProvidesLanguageModel)
        {
            Project project = new Project(_nextHandle++, bPrimary, attributes);
            _projects.Add(project);
            return project;
        }

        internal void Close(int nProjectHandle)
        {
            _projects.RemoveAll(p => p.Handle == nProjectHandle);
        }
    }

    public class ObjectManager : IObjectManager8
    {
        private readonly ProjectManager _projects;

        public ObjectManager(ProjectManager projects) { _projects = projects; }

        public event ProjectClosingEventHandler ProjectClosing;
        public event ProjectClosedEventHandler ProjectClosed;
        public event ProjectLoadFinishedEventHandler ProjectLoadFinished;
        public event ObjectModifiedEventHandler ObjectModified;
        public event ObjectRemovedEventHandler ObjectRemoved;

        private Project Project(int nProjectHandle)
        {
            return (Project)_projects.GetProjectByHandle(nProjectHandle) ?? throw new ArgumentException("No open project has the handle " + nProjectHandle);
        }

        public Guid Add(int nProjectHandle, Guid parentGuid, string stName, object obj)
        {
            MetaObject mo = new MetaObject(Project(nProjectHandle), parentGuid, stName, obj);
            Project(nProjectHandle).Objects.Add(mo.ObjectGuid, mo);
            return mo.ObjectGuid;
        }

        public void FinishLoad(int nProjectHandle)
        {
            ProjectLoadFinished?.Invoke(this, new ProjectLoadFinishedEventArgs(nProjectHandle));
        }

        public void Modify(int nProjectHandle, Guid objectGuid)
        {
            ObjectModified?.Invoke(this, new ObjectModifiedEventArgs(nProjectHandle, objectGuid));
        }

        /// <summary>
        /// Removes the object with its sub objects, each raising ObjectRemoved, the deepest first.
        /// </summary>
        public void Remove(int nProjectHandle, Guid objectGuid)
        {
            MetaObject mo = Project(nProjectHandle).Objects[objectGuid];
            foreach (Guid sub in mo.SubObjectGuids)
            {
                Remove(nProjectHandle, sub);
            }
            Project(nProjectHandle).Objects.Remove(objectGuid);
            ObjectRemoved?.Invoke(this, new ObjectRemovedEventArgs(mo));
        }

        public void CloseProject(int nProjectHandle)
        {
            BeginCloseProject(nProjectHandle);
            EndCloseProject(nProjectHandle);
        }

        public void BeginCloseProject(int nProjectHandle)
        {
            ProjectClosing?.Invoke(this, new ProjectClosingEventArgs(nProjectHandle));
        }

        public void EndCloseProject(int nProjectHandle)
        {
            _projects.Close(nProjectHandle);
            ProjectClosed?.Invoke(this, new ProjectClosedEventArgs(nProjectHandle));
        }

        public bool ExistsObject(int nProjectHandle, Guid objectGuid)
        {
            return (_projects.GetProjectByHandle(nProjectHandle) as Project)?.Objects.ContainsKey(objectGuid) == true;
        }

        public Guid[] GetAllObjects(int nProjectHandle)
        {
            return Project(nProjectHandle).Objects.Keys.ToArray();
        }

        public IMetaObjectStub GetMetaObjectStub(int nProjectHandle, Guid objectGuid)
        {
            return Project(nProjectHandle).Objects[objectGuid];
        }

        public IMetaObject GetObjectToRead(int nProjectHandle, Guid objectGuid)
        {
            return Project(nProjectHandle).Objects[objectGuid];
        }

        /// <summary>
        /// The open object that holds obj.
        /// </summary>
        public MetaObject Find(object obj)
        {
            return _projects.Projects.SelectMany(p => p.Objects.Values).First(o => o.Object == obj);
        }
    }
}
