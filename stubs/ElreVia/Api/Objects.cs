// Stand-in for the host IDE: its object manager and language model API, with only the members
// that the plug-in calls.
using System;

namespace PELTELOR.ElreVia.Core.Objects
{
    public interface IObjectManager8
    {
        bool ExistsObject(int nProjectHandle, Guid objectGuid);
        Guid[] GetAllObjects(int nProjectHandle);
        IMetaObjectStub GetMetaObjectStub(int nProjectHandle, Guid objectGuid);
        IMetaObject GetObjectToRead(int nProjectHandle, Guid objectGuid);
        event ProjectClosingEventHandler ProjectClosing;
        event ProjectClosedEventHandler ProjectClosed;
        event ProjectLoadFinishedEventHandler ProjectLoadFinished;
        event ObjectModifiedEventHandler ObjectModified;
        event ObjectRemovedEventHandler ObjectRemoved;
    }

    public interface IMetaObjectStub
    {
        Type ObjectType { get; }
        Guid ObjectGuid { get; }
        Guid ParentObjectGuid { get; }
        int ProjectHandle { get; }
        Guid[] SubObjectGuids { get; }
        string Name { get; }
    }

    public interface IMetaObject
    {
        object Object { get; }
        int ProjectHandle { get; }
        Guid ObjectGuid { get; }
    }

    public delegate void ProjectClosingEventHandler(object sender, ProjectClosingEventArgs e);
    public delegate void ProjectClosedEventHandler(object sender, ProjectClosedEventArgs e);
    public delegate void ProjectLoadFinishedEventHandler(object sender, ProjectLoadFinishedEventArgs e);
    public delegate void ObjectModifiedEventHandler(object sender, ObjectModifiedEventArgs e);
    public delegate void ObjectRemovedEventHandler(object sender, ObjectRemovedEventArgs e);

    public class ProjectEventArgs : EventArgs
    {
        public ProjectEventArgs(int nProjectHandle) { ProjectHandle = nProjectHandle; }
        public int ProjectHandle { get; }
    }

    public class ProjectClosingEventArgs : ProjectEventArgs
    {
        public ProjectClosingEventArgs(int nProjectHandle) : base(nProjectHandle) { }
    }

    public class ProjectClosedEventArgs : ProjectEventArgs
    {
        public ProjectClosedEventArgs(int nProjectHandle) : base(nProjectHandle) { }
    }

    public class ProjectLoadFinishedEventArgs : ProjectEventArgs
    {
        public ProjectLoadFinishedEventArgs(int nProjectHandle) : base(nProjectHandle) { }
    }

    public class ObjectModifiedEventArgs : ProjectEventArgs
    {
        public ObjectModifiedEventArgs(int nProjectHandle, Guid objectGuid) : base(nProjectHandle) { ObjectGuid = objectGuid; }
        public Guid ObjectGuid { get; }
    }

    public class ObjectRemovedEventArgs : EventArgs
    {
        public ObjectRemovedEventArgs(IMetaObject metaObject) { MetaObject = metaObject; }
        public IMetaObject MetaObject { get; }
    }
}

namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface ILanguageModelProvider
    {
    }

    public delegate void CompileEventHandler(object sender, CompileEventArgs e);

    public class CompileEventArgs : EventArgs
    {
        public CompileEventArgs(Guid applicationGuid) { ApplicationGuid = applicationGuid; }
        public Guid ApplicationGuid { get; }
    }

    public interface ILanguageModelManager25
    {
        void PutLanguageModel(ILanguageModelProvider provider, bool bNotify);
        void RemoveLanguageModelOfObject(int nProjectHandle, Guid objectGuid);
        void RemoveLanguageModelOfProject(Guid projectId);
        void ClearAll(bool bNotify);
        bool GenerateCode(Guid applicationGuid, bool bOnlineChange, bool bShowMessages);
        void UpdateDownloadContextWithoutWriteContext(Guid applicationGuid);
        bool IsUpToDate(Guid applicationGuid, ref bool bUpdating);
        void ForceRebuildAll(Guid applicationGuid);
        void ClearDownloadContext(Guid applicationGuid);
        event CompileEventHandler AfterGenerateCode;
        event CompileEventHandler BeforeCompile;
        event EventHandler AfterLazyLibraryLoad;
        event EventHandler AfterClearAll;
    }

    public interface ICompilerVersionManager6
    {
        bool UseNewestVersion { get; set; }
    }
}
