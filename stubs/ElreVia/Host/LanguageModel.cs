// Stand-in for the host IDE: a language model manager that keeps the models put per project and
// object, generates code per application and keeps download contexts; and the compiler version
// manager.
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.Hosting
{
    public class LanguageModel
    {
        public int ProjectHandle { get; set; }
        public Guid ProjectId { get; set; }
        public Guid ObjectGuid { get; set; }
        public ILanguageModelProvider Provider { get; set; }
    }

    public class LanguageModelManager : ILanguageModelManager25, ISystemInstanceRequiresInitialization
    {
        private readonly ProjectManager _projects;
        private readonly ObjectManager _objects;

        public LanguageModelManager(ProjectManager projects, ObjectManager objects)
        {
            _projects = projects;
            _objects = objects;
        }

        public bool Initialized { get; private set; }
        public List<LanguageModel> Models { get; } = new List<LanguageModel>();
        /// <summary>Applications whose code is generated and not outdated since.</summary>
        public HashSet<Guid> GeneratedCode { get; } = new HashSet<Guid>();
        public HashSet<Guid> DownloadContexts { get; } = new HashSet<Guid>();
        public List<Guid> RebuiltAll { get; } = new List<Guid>();
        public List<Guid> UpToDateChecks { get; } = new List<Guid>();

        public event CompileEventHandler AfterGenerateCode;
        public event CompileEventHandler BeforeCompile;
        public event EventHandler AfterLazyLibraryLoad;
        public event EventHandler AfterClearAll;

        public void OnAllSystemInstancesAvailable()
        {
            Initialized = true;
        }

        /// <summary>
        /// Keeps the model of the provider's object, replacing an earlier one; generated code is
        /// outdated by it. The flag is not read here.
        /// </summary>
        public void PutLanguageModel(ILanguageModelProvider provider, bool bNotify)
        {
            MetaObject mo = _objects.Find(provider);
            Models.RemoveAll(m => m.Provider == provider);
            Models.Add(new LanguageModel { ProjectHandle = mo.ProjectHandle, ProjectId = _projects.GetProjectByHandle(mo.ProjectHandle).Id, ObjectGuid = mo.ObjectGuid, Provider = provider });
            GeneratedCode.Clear();
        }

        public void RemoveLanguageModelOfObject(int nProjectHandle, Guid objectGuid)
        {
            Models.RemoveAll(m => m.ProjectHandle == nProjectHandle && m.ObjectGuid == objectGuid);
        }

        public void RemoveLanguageModelOfProject(Guid projectId)
        {
            Models.RemoveAll(m => m.ProjectId == projectId);
        }

        /// <summary>
        /// Drops every model and what was generated from them; raises AfterClearAll when bNotify.
        /// </summary>
        public void ClearAll(bool bNotify)
        {
            Models.Clear();
            GeneratedCode.Clear();
            if (bNotify)
            {
                AfterClearAll?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises BeforeCompile, generates code when the application is an object of the primary
        /// project, then raises AfterGenerateCode. The flags are not read here.
        /// </summary>
        public bool GenerateCode(Guid applicationGuid, bool bOnlineChange, bool bShowMessages)
        {
            BeforeCompile?.Invoke(this, new CompileEventArgs(applicationGuid));
            bool bSuccess = _projects.PrimaryProject != null && _objects.ExistsObject(_projects.PrimaryProject.Handle, applicationGuid);
            if (bSuccess)
            {
                GeneratedCode.Add(applicationGuid);
            }
            AfterGenerateCode?.Invoke(this, new CompileEventArgs(applicationGuid));
            return bSuccess;
        }

        public void UpdateDownloadContextWithoutWriteContext(Guid applicationGuid)
        {
            DownloadContexts.Add(applicationGuid);
        }

        /// <summary>
        /// Up to date when the application's code is generated and not outdated since; otherwise
        /// an update is started.
        /// </summary>
        public bool IsUpToDate(Guid applicationGuid, ref bool bUpdating)
        {
            UpToDateChecks.Add(applicationGuid);
            bUpdating = !GeneratedCode.Contains(applicationGuid);
            return !bUpdating;
        }

        public void ForceRebuildAll(Guid applicationGuid)
        {
            RebuiltAll.Add(applicationGuid);
            GeneratedCode.Remove(applicationGuid);
        }

        public void ClearDownloadContext(Guid applicationGuid)
        {
            DownloadContexts.Remove(applicationGuid);
        }

        /// <summary>
        /// Libraries that a project references are loaded when first needed; then AfterLazyLibraryLoad.
        /// </summary>
        public void LoadLibrariesLazily()
        {
            AfterLazyLibraryLoad?.Invoke(this, EventArgs.Empty);
        }
    }

    public class CompilerVersionManager : ICompilerVersionManager6
    {
        public bool UseNewestVersion { get; set; }
    }
}
