/*
 * Connects safety-application objects to the host engine and keeps the language model manager
 * supplied with their library language models. BaseIntegrationHelper finds the object behind the
 * active navigator or editor view and decides whether an object belongs to a safety application by
 * walking up its parent chain; the cross-reference filter uses that walk to drop nodes.
 * DependencyManager, once all system instances exist, subscribes to project, object, compile and
 * command events and pushes language models from library-manager objects under safety applications
 * into the manager. APEnvironment resolves every engine service through one lazily created bag,
 * and the other classes read services only through it. ReflectionAccess reads, writes and invokes
 * members by name, non-public ones included.
 */
using System;
using System.Reflection;
using System.IO;
using System.Linq;

using PELTELOR.ElreVia;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.LibManObject;
using PELTELOR.ElreVia.DeviceObject;
using PELTELOR.ElreVia.CrossReferenceView;
using PELTELOR.ElreVia.NavigatorControl;
using PELTELOR.ElreVia.Safety;




namespace PELTELOR.ElreVia.SafetyIndependence
{
	#region CUSTOM_CODE - Utils
	//************************************************************************CUSTOM_CODE********************************************************************************
	//
	//							  NO auto-generated code!!! (protected region that should not be changed)
	//
	//*******************************************************************************************************************************************************************
    
    internal static class ProfileEnvironment
    {
        public static ComponentManager ComponentManager
        {
            get { return ComponentManager.Singleton; }
        }

        /// <summary>
        /// The `as` cast yields null when the instance in SystemInstances does not implement
        /// ILanguageModelManager25; DependencyManager compares this value with
        /// APEnvironment.LanguageModelMgr to tell which profile is active.
        /// </summary>
        public static ILanguageModelManager25 LanguageModelMgr
        {
            get 
            {
                return SystemInstances.LanguageModelMgr as ILanguageModelManager25;
            }
        }
    }

    /// <summary>
    /// A node is removed when it is non-null and IsObjectInSafetyApp finds its object, or one of
    /// its ancestors, to be a safety code object; a null node is always kept.
    /// </summary>
    [TypeGuid("{F28075C2-243B-4117-A468-95741611B7A2}")]
    public class SafetyCrossReferenceViewFilterProvider : ICrossReferenceViewFilterProvider
    {
        public bool IsNodeToRemove(ICrossReferenceNode node)
        {
            return node != null
                && BaseIntegrationHelper.IsObjectInSafetyApp(node.ProjectHandle, node.ObjectGuid);
        }
    }
    

    /// <summary>
    /// Remembers only the most recent trace, as a pair of the runtime type name and the
    /// assembly-qualified name; nothing is recorded while the flag is off, and the flag starts off.
    /// </summary>
    internal static class InjectionTracer
    {
        internal static void WriteLine(object obj)
        {
            if (IsTraceLastCallActive)
            {
                // obj must be non-null while tracing is active, because GetType is called on it.
                StoreTrace(obj.GetType().ToString(), obj.GetType().AssemblyQualifiedName);
            }
        }


        #region CUSTOM_CODE - non serialized

        private static bool IsTraceLastCallActive
        {
            get { return s_bActivateTraceList; }
            // Switching tracing off also resets the stored trace to a pair of empty strings, so a
            // stale entry never outlives the flag.
            set
            {
                s_bActivateTraceList = value;
                
                if (!s_bActivateTraceList)
                {
                    s_lastTrace = new Tuple<string, string>(string.Empty, string.Empty);
                }
            }
        }
        private static bool s_bActivateTraceList = false;
        private static Tuple<string, string> s_lastTrace = new Tuple<string, string>(string.Empty, string.Empty);

        /// <summary>
        /// Replaces the whole tuple instead of mutating it, so a reader sees either the old pair or
        /// the new one.
        /// </summary>
        private static void StoreTrace(string s1, string s2)
        {
            s_lastTrace = new Tuple<string, string>(s1, s2);
        }
        #endregion
    }



    /// <summary>
    /// Stateless queries over the object manager; every ancestor walk stops at the root (empty
    /// parent guid) or at the first parent that no longer exists.
    /// </summary>
    internal static class BaseIntegrationHelper
    {
        /// <summary>
        /// Needs a primary project, a frame and an active view, otherwise it returns null. The
        /// first selected navigator node wins and sets bInNavigator to true; failing that, the
        /// front editor's object is returned with the flag false, provided that editor is the
        /// active view and its object exists.
        /// </summary>
        internal static IMetaObjectStub GetObjectInActiveView(out bool bInNavigator)
        {
            bInNavigator = false;

            if (APEnvironment.Engine.Projects.PrimaryProject != null
                && APEnvironment.Engine.Frame != null
                && APEnvironment.Engine.Frame.ActiveView != null)
            {
                
                INavigatorControl navigator = APEnvironment.Engine.Frame.ActiveView as INavigatorControl;
                if (navigator != null
                    && navigator.SelectedSVNodes != null
                    && navigator.SelectedSVNodes.Length>0
                    && navigator.SelectedSVNodes[0].ObjectGuid != Guid.Empty)
                {
                    // Only the first selected node counts, so with a multi-selection the rest are
                    // ignored.
                    ISVNode n = navigator.SelectedSVNodes[0];
                    // The stub is looked up in the primary project by the node's guid, whatever
                    // project the node belongs to.
                    IMetaObjectStub r = APEnvironment.ObjectMgr.GetMetaObjectStub(APEnvironment.Engine.Projects.PrimaryProject.Handle, n.ObjectGuid);
                    bInNavigator = true;
                    return r;
                }

                // The reference comparison makes sure the editor really has focus, not merely that
                // it is frontmost behind some other active view.
                if (APEnvironment.Engine.Frame.ActiveView == APEnvironment.Engine.Frame.EditorViewInFront)
                {
                    IEditorView v = APEnvironment.Engine.Frame.EditorViewInFront;
                    if (v != null
                        && v.Editor != null
                        && APEnvironment.ObjectMgr.ExistsObject(v.Editor.ProjectHandle, v.Editor.ObjectGuid))
                    {
                        return APEnvironment.ObjectMgr.GetMetaObjectStub(v.Editor.ProjectHandle, v.Editor.ObjectGuid);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Narrows GetObjectInActiveView to safety code objects and to logical devices below one.
        /// For any other object, or for none, the out flag is cleared and null is returned, so
        /// callers never get true together with a null stub.
        /// </summary>
        internal static IMetaObjectStub GetSafetyObjectInActiveView(out bool bSafetyObjectInNavigator)
        {
            IMetaObjectStub mos = GetObjectInActiveView(out bSafetyObjectInNavigator);
            
            if (mos != null)
            {
                if (typeof(ISafetyCodeObject).IsAssignableFrom(mos.ObjectType) || IsSafetyDevice(mos))
                {
                    return mos;
                }
            }
            
            //default: not found
            bSafetyObjectInNavigator = false;
            return null;
        }

        /// <summary>
        /// Callers that need only a yes/no answer use this; the navigator flag is discarded.
        /// </summary>
        internal static bool IsSafetyObjectInActiveView()
        {
            bool bSafetyObjectInNavigator;
            return (null != BaseIntegrationHelper.GetSafetyObjectInActiveView(out bSafetyObjectInNavigator));
        }

        /// <summary>
        /// Scans every object of the primary project and stops at the first safety code object.
        /// Unlike IsObjectInSafetyApp, it tests only each object's own type, never ancestors or
        /// devices; with no primary project it returns false.
        /// </summary>
        internal static bool ExistsAnySafetyObjectInProject()
        {
            if (APEnvironment.Engine.Projects.PrimaryProject == null)
            {
                return false;
            }

            Int32 nProjectHandle = APEnvironment.Engine.Projects.PrimaryProject.Handle;

            foreach (Guid objectguid in APEnvironment.ObjectMgr.GetAllObjects(nProjectHandle))
            {
                // Guids listed by GetAllObjects are checked for existence first, so
                // GetMetaObjectStub is only called on objects that are present.
                if (APEnvironment.ObjectMgr.ExistsObject(nProjectHandle, objectguid))
                {
                    IMetaObjectStub mos = APEnvironment.ObjectMgr.GetMetaObjectStub(nProjectHandle, objectguid);
                    if(typeof(ISafetyCodeObject).IsAssignableFrom(mos.ObjectType))
                    {
                        return true;
                    }
                }
            }

            return false;
        }



        /// <summary>
        /// Only logical devices qualify, and the device's own type is not tested as a safety
        /// object; the walk starts at its parent. Example: a device directly under a safety code
        /// object returns true on the first step, while a device under a plain folder at the root
        /// returns false once the empty parent guid ends the loop.
        /// </summary>
        public static bool IsSafetyDevice(IMetaObjectStub mos)
        {
            if (mos == null || !typeof(ILogicalDevice).IsAssignableFrom(mos.ObjectType))
            {
                return false;
            }

            // Any exception during the walk is swallowed and the method falls through to false.
            try
            {
                while (mos != null && Guid.Empty != mos.ParentObjectGuid)
                {
                    if (APEnvironment.ObjectMgr.ExistsObject(mos.ProjectHandle, mos.ParentObjectGuid))
                    {
                        mos = APEnvironment.ObjectMgr.GetMetaObjectStub(mos.ProjectHandle, mos.ParentObjectGuid);
                        if (typeof(ISafetyCodeObject).IsAssignableFrom(mos.ObjectType))
                        {
                            return true;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
            catch(Exception)
            {
            }

            return false;
        }




        /// <summary>
        /// Same ancestor walk as IsSafetyDevice but for any object type, and it also tests the
        /// start object itself. Returns false when the object does not exist or the walk throws.
        /// </summary>
        public static bool IsObjectInSafetyApp(int nProjectHandle, Guid objectGuid)
        {
            if (APEnvironment.ObjectMgr.ExistsObject(nProjectHandle, objectGuid))
            {
                try
                {
                    IMetaObjectStub mos = APEnvironment.ObjectMgr.GetMetaObjectStub(nProjectHandle, objectGuid);
                    if (typeof(ISafetyCodeObject).IsAssignableFrom(mos.ObjectType))
                    {
                        //start node itself!
                        return true;
                    }

                    // Each step replaces mos with its parent, so the loop ends at the root, at a
                    // parent that no longer exists, or at the first safety ancestor.
                    while (mos != null && Guid.Empty != mos.ParentObjectGuid)
                    {
                        if (APEnvironment.ObjectMgr.ExistsObject(mos.ProjectHandle, mos.ParentObjectGuid))
                        {
                            mos = APEnvironment.ObjectMgr.GetMetaObjectStub(mos.ProjectHandle, mos.ParentObjectGuid);
                            if (typeof(ISafetyCodeObject).IsAssignableFrom(mos.ObjectType))
                            {
                                return true;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                }
                catch(Exception)
                {
                }
            }
            
            return false;
        }

    }


    /// <summary>
    /// helper-class to use reflection in legacy code
    /// </summary>
    internal class ReflectionAccess
    {
        /// <summary>
        /// Lookups use the runtime type of this object; with these binding flags, private members
        /// declared only on a base type are not found.
        /// </summary>
        private object _inner;

        public ReflectionAccess(object obj)
        {
            _inner = obj;
        }

        public object Inner
        {
            get
            {
                return _inner;
            }
        }


        /// <summary>
        /// An unknown field name leaves field null, so the GetValue call throws; a stored value
        /// that is not a T fails the cast.
        /// </summary>
        public T GetFieldValue<T>(string fieldName)
        {
            BindingFlags bindingattr = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;
            FieldInfo field = _inner.GetType().GetField(fieldName, bindingattr);
            return (T)field.GetValue(_inner);
        }
        /// <summary>
        /// Accepts any value; a type mismatch surfaces as the exception thrown by
        /// FieldInfo.SetValue.
        /// </summary>
        public void SetFieldValue(string fieldName, object value)
        {
            BindingFlags bindingattr = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;
            FieldInfo field = _inner.GetType().GetField(fieldName, bindingattr);
            field.SetValue(_inner, value);
        }


        /// <summary>
        /// GetGetMethod(true) returns private getters too; a property that has no getter leaves
        /// getter null and the Invoke call throws.
        /// </summary>
        public T GetPropertyValue<T>(string stProperty)
        {
            BindingFlags bindingattr = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;
            PropertyInfo prop = _inner.GetType().GetProperty(stProperty, bindingattr);
            MethodInfo getter = prop.GetGetMethod(true);
            return (T)getter.Invoke(_inner, null);
        }
        /// <summary>
        /// Passes the value as the single setter argument; private setters are found because of the
        /// true flag.
        /// </summary>
        public void SetPropertyValue(string stProperty, object value)
        {
            BindingFlags bindingattr = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;
            PropertyInfo prop = _inner.GetType().GetProperty(stProperty, bindingattr);
            MethodInfo setter = prop.GetSetMethod(true);
            setter.Invoke(_inner, new object[]{value});
        }
        /// <summary>
        /// Looks up a static property on the runtime type of the wrapped object; passing _inner as
        /// the target is harmless because reflection ignores the target for static methods.
        /// </summary>
        public T GetStaticPropertyValue<T>(string stProperty)
        {
            BindingFlags bindingattr = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static;
            PropertyInfo prop = _inner.GetType().GetProperty(stProperty, bindingattr);
            MethodInfo getter = prop.GetGetMethod(true);
            return (T)getter.Invoke(_inner, null);
        }


        /// <summary>
        /// Resolution order: a public method with exactly these parameter types, then a non-public
        /// one with the same signature, then any instance method with that name. The name-only
        /// lookup throws AmbiguousMatchException when the name is overloaded. Any return value is
        /// discarded.
        /// </summary>
        public void InvokeVoidMethod(string methodName, Type[] paramtypes, object[] args)
        {            
            MethodInfo method = _inner.GetType().GetMethod(methodName, paramtypes);
            if (method == null)
            {
                BindingFlags bindingattr = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;
                method = _inner.GetType().GetMethod(methodName, bindingattr, null, paramtypes, null);
                if (method == null)
                {
                    method = _inner.GetType().GetMethod(methodName, bindingattr);
                }
            }
            AssertNotNull(method, "Reflection: Symbol resolution failed");
            method.Invoke(_inner, args);
        }
        /// <summary>
        /// Prefers a parameterless overload and otherwise falls back to the name alone; args are
        /// passed whichever method is found, so their count must match it.
        /// </summary>
        public void InvokeVoidMethod(string methodName, object[] args)
        {            
            BindingFlags bindingattr = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;
            MethodInfo method = _inner.GetType().GetMethod(methodName, bindingattr, null, new Type[0], null);
            if (method == null)
            {
                method = _inner.GetType().GetMethod(methodName, bindingattr);
            }
            AssertNotNull(method, "Reflection: Symbol resolution failed");
            method.Invoke(_inner, args);
        }

        /// <summary>
        /// Resolves by name only, so an overloaded static method raises AmbiguousMatchException;
        /// null is passed as the target.
        /// </summary>
        public static void InvokeStaticVoidMethod(Type type, string methodName, object[] args)
        {            
            BindingFlags bindingattr = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static;
            MethodInfo method = type.GetMethod(methodName, bindingattr);
            AssertNotNull(method, "Reflection: Symbol resolution failed");
            method.Invoke(null, args);
        }
        /// <summary>
        /// Same resolution as InvokeStaticVoidMethod but returns the boxed result, or null for a
        /// void method.
        /// </summary>
        public static object InvokeStaticMethod(Type type, string methodName, object[] args)
        {            
            BindingFlags bindingattr = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static;
            MethodInfo method = type.GetMethod(methodName, bindingattr);
            AssertNotNull(method, "Reflection: Symbol resolution failed");
            return method.Invoke(null, args);
        }
        
        /// <summary>
        /// Targets a method whose only parameter is `out TInput`, located through the by-ref type.
        /// Reflection writes the out value back into args[0], which is then copied to param.
        /// Example: for bool TryGet(out int x), args starts as {null}, and after Invoke args[0]
        /// holds the boxed int while ret is the bool.
        /// </summary>
        public TOutput InvokeMethodO<TInput, TOutput>(string methodName, out TInput param)
        {
            BindingFlags bindingattr = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;
            MethodInfo method = _inner.GetType().GetMethod(methodName, bindingattr, null, new Type[] { typeof(TInput).MakeByRefType() }, null);
            if (method == null)
            {
                method = _inner.GetType().GetMethod(methodName, bindingattr);
            }
            AssertNotNull(method, "Reflection: Symbol resolution failed");
            object[] args = new object[1];
            TOutput ret = (TOutput)method.Invoke(_inner, args);
            param = (TInput)args[0];
            return ret;
        }

        /// <summary>
        /// Every by-name invoke funnels its lookup result through here, so an unresolved member
        /// raises ArgumentNullException with parameter name "obj" and the given message.
        /// </summary>
        private static void AssertNotNull(object obj, string msg)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj", msg);
            }
        }




    }

	#endregion


	#region CUSTOM_CODE - Dependency Manager

	/// <summary>
	/// Created by the host as a system instance; all of its work happens in event handlers attached
	/// in OnAllSystemInstancesAvailable.
	/// </summary>
	[TypeGuid("{12577E5D-6CB4-43AC-851D-FF3AC062B937}")]
    [SystemInterface("PELTELOR.ElreVia.SafetyIndependence.IDependencyManager")]
    public class DependencyManager :
		ISystemInstanceRequiresInitialization
    {
	 	#region constructor / destructor
		public DependencyManager()
        {
            ResetProjectCache();
		}
        #endregion

		#region ISystemInstanceRequiresInitialization Members
        /// <summary>
        /// Handlers are attached only when the two language model managers are different objects.
        /// Its own handlers are attached first, then the initialization notice is passed on to the
        /// language model manager, and only then are the profile manager's lazy-load and clear
        /// events hooked.
        /// </summary>
        public void OnAllSystemInstancesAvailable()
        {
            if (APEnvironment.LanguageModelMgr == ProfileEnvironment.LanguageModelMgr)
            {
                // legacy profile (v3): safety and plant share the same language model manager. default behavior is
                // just fine here and the further initializations are not necessary (done by plant profile)
                // if single language model profiles are used, the safety language model manager should not be
                // initialized separately since this would result in a deadlock with legacy language modeling.
                return;
            }

            // No handler attached here is ever detached within this class.
            APEnvironment.ObjectMgr.ProjectClosing += new ProjectClosingEventHandler(OnProjectClosing);
            APEnvironment.ObjectMgr.ProjectClosed += new ProjectClosedEventHandler(OnProjectClosed);
            APEnvironment.ObjectMgr.ProjectLoadFinished += new ProjectLoadFinishedEventHandler(OnProjectLoadFinished);
            APEnvironment.ObjectMgr.ObjectModified += new ObjectModifiedEventHandler(OnObjectModified);
            APEnvironment.ObjectMgr.ObjectRemoved += new ObjectRemovedEventHandler(OnObjectRemoved);
            APEnvironment.LanguageModelMgr.AfterGenerateCode += new CompileEventHandler(OnAfterGenerateCode);
            APEnvironment.LanguageModelMgr.BeforeCompile += new CompileEventHandler(OnBeforeCompile);
            APEnvironment.Engine.Initialized += new EngineStateHandler(OnEngineInitialized);

            // Forwards the all-instances notification to the language model manager only when it
            // implements the interface, and only after this class's handlers are in place.
            if (APEnvironment.LanguageModelMgr is ISystemInstanceRequiresInitialization)
            {
                ((ISystemInstanceRequiresInitialization)APEnvironment.LanguageModelMgr).OnAllSystemInstancesAvailable();
            }

            // These events belong to the profile manager, which the early return above guarantees
            // is a different object from APEnvironment.LanguageModelMgr.
            ProfileEnvironment.LanguageModelMgr.AfterLazyLibraryLoad += OnAfterLazyLibraryLoad;
            ProfileEnvironment.LanguageModelMgr.AfterClearAll += OnAfterClearAll;
        }

        private void OnEngineInitialized()
        {
            // always use latest compiler version as compiler version is set globally by a project setting (and persisting a project
            // may change compiler version behavior of the whole installation)
            APEnvironment.CompilerVersionMgr.UseNewestVersion = true;

            // The build-command hook can only be attached once the engine is up, and only when its
            // command manager is an ICommandManager3.
            if (APEnvironment.CommandManagerOrNull != null)
            {
                APEnvironment.CommandManagerOrNull.CommandExecuting += new EventHandler<CommandExecutingEventArgs>(OnExecutingCommand);
            }
        }


        /// <summary>
        /// Keeps the handle and IProject while the project is closing, because OnProjectClosed
        /// receives only a handle yet RemoveLanguageModel needs the project object. Only one
        /// project is cached, and a new closing replaces it.
        /// </summary>
        private void OnProjectClosing(object sender, ProjectClosingEventArgs e)
        {
            ResetProjectCache();

            IProject p = APEnvironment.Engine.Projects.GetProjectByHandle(e.ProjectHandle);
            if (p != null)
            {
                _projectcache = new Tuple<int, IProject>(e.ProjectHandle, p);
            }
        }

        /// <summary>
        /// Acts only when the closed handle matches the cached one, then clears the cache so the
        /// same project is never handled twice.
        /// </summary>
        private void OnProjectClosed(object sender, ProjectClosedEventArgs e)
        {
            if ((_projectcache != null) && (_projectcache.Item1 == e.ProjectHandle))
            {
                RemoveLanguageModel(_projectcache.Item2);
                ResetProjectCache();
            }
        }

        private void OnProjectLoadFinished(object sender, ProjectLoadFinishedEventArgs e)
        {
            if (APEnvironment.Engine.Projects.PrimaryProject != null && APEnvironment.Engine.Projects.PrimaryProject.Handle == e.ProjectHandle)
            {
                // if a project is loaded loadfinished-events are triggered several times (not at the moment of appending a new language model)
                // therefore new language model will be added to language model manager here!
                PutLanguageModelIfLibmanAllObjects();
            }
        }

        /// <summary>
        /// Lazily loaded libraries can add new library-manager objects, so all of them are
        /// rescanned; this needs a primary project.
        /// </summary>
        private void OnAfterLazyLibraryLoad(object sender, EventArgs e)
        {
            if (APEnvironment.Engine.Projects.PrimaryProject != null)
            {
                PutLanguageModelIfLibmanAllObjects();
            }
        }

        /// <summary>
        /// Mirrors a clear of the profile manager onto APEnvironment's manager, passing false,
        /// unlike the true used when a primary project closes.
        /// </summary>
        private void OnAfterClearAll(object sender, EventArgs e)
        {
            APEnvironment.LanguageModelMgr.ClearAll(false);
        }

        /// <summary>
        /// Runs on every modification in any project; PutLanguageModelIfLibman itself skips objects
        /// that are not library managers under a safety application.
        /// </summary>
        private void OnObjectModified(object sender, ObjectModifiedEventArgs e)
        {
            PutLanguageModelIfLibman(e.ProjectHandle, e.ObjectGuid);
        }

        /// <summary>
        /// Only removals in the primary project are handled; any exception from the removal is
        /// swallowed.
        /// </summary>
        private void OnObjectRemoved(object sender, ObjectRemovedEventArgs e)
        {
            if (APEnvironment.Engine.Projects.PrimaryProject != null &&
                e.MetaObject.ProjectHandle == APEnvironment.Engine.Projects.PrimaryProject.Handle)
            {
                try
                {
                    APEnvironment.LanguageModelMgr.RemoveLanguageModelOfObject(e.MetaObject.ProjectHandle, 
                        e.MetaObject.ObjectGuid);
                }
                catch
                {
                }
            }
        }

        private void OnAfterGenerateCode(object sender, CompileEventArgs e)
        {
            // legacy profile (v3) apply code generation on both language model managers (plant safety). 
            // (Plant LM not present in single language model profiles)
            if (ProfileEnvironment.LanguageModelMgr.GenerateCode(e.ApplicationGuid, false, false))
            {
                // legacy profile (v3) dedegate to active-setting-manager's CoGen (for compatibility reasons)
                try
                {
                    ProfileEnvironment.LanguageModelMgr.UpdateDownloadContextWithoutWriteContext(e.ApplicationGuid);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Rescans before each compile so that library language models are registered before
        /// compilation starts.
        /// </summary>
        private void OnBeforeCompile(object sender, CompileEventArgs e)
        {
            if (APEnvironment.Engine.Projects.PrimaryProject != null)
            {
                PutLanguageModelIfLibmanAllObjects();
            }
        }

        /// <summary>
        /// Reacts only to the active-application build command. It expects a primary project, and
        /// stops when no application is active or the active application is not a safety
        /// application.
        /// </summary>
        private void OnExecutingCommand(object sender, CommandExecutingEventArgs e)
        {
            if (e.CommandGuid == CMDGUID_ACTAPP_BUILD)
            {
                // this is the last chance to resolve library language model 
                // before compile process links the application
                // this workaround will make build independent of option "always generate code"
                IProject project = APEnvironment.Engine.Projects.PrimaryProject;
                Guid appguid = project.ActiveApplication;
                if (appguid == Guid.Empty)
                    return;
                IMetaObjectStub mos = APEnvironment.ObjectMgr.GetMetaObjectStub(project.Handle, appguid);
                if (!typeof(ISafetyApplicationObject).IsAssignableFrom(mos.ObjectType))
                {
                    // active application is not a safety object
                    return;
                }
                ForceLibLMResolution(mos);
            }
        }

        /// <summary>
        /// Only projects carrying the ProvidesLanguageModel attribute are handled; a primary
        /// project clears every model, any other project removes only the models registered under
        /// its Id.
        /// </summary>
        private void RemoveLanguageModel(IProject project)
        {
            if (project != null && project.HasAttribute(ProjectAttributes.ProvidesLanguageModel))
            {
                if (project.Primary)
                {
                    // by development team's policy when removing a primary project, all language models are requested to be removed
                    APEnvironment.LanguageModelMgr.ClearAll(true);
                }
                else
                {
                    // remove language models of projects which are not located at this computer
                    APEnvironment.LanguageModelMgr.RemoveLanguageModelOfProject(project.Id);
                }
            }
        }

        /// <summary>
        /// The cache is null except between a ProjectClosing and its matching ProjectClosed.
        /// </summary>
        private void ResetProjectCache()
        {
            _projectcache = null;
        }

        /// <summary>
        /// Dereferences PrimaryProject without a check, so callers must make sure a primary project
        /// exists first, as every caller here does.
        /// </summary>
        private void PutLanguageModelIfLibmanAllObjects()
        {
            foreach (Guid objectguid in APEnvironment.ObjectMgr.GetAllObjects(APEnvironment.Engine.Projects.PrimaryProject.Handle))
            {
                PutLanguageModelIfLibman(APEnvironment.Engine.Projects.PrimaryProject.Handle, objectguid);
            }
        }

        /// <summary>
        /// Registers a language model only for a library-manager object whose direct parent is a
        /// safety application. Example: safety application → library manager is registered, while
        /// safety application → device → library manager is not, because its parent is the device.
        /// </summary>
        private void PutLanguageModelIfLibman(Int32 projecthandle, Guid objectguid)
        {
            if (APEnvironment.ObjectMgr.ExistsObject(projecthandle, objectguid))
            {
                IMetaObjectStub mos = APEnvironment.ObjectMgr.GetMetaObjectStub(projecthandle, objectguid);
                if (typeof(ILibManObject).IsAssignableFrom(mos.ObjectType))
                {
                    // only in case of libman case object there could be a language model directly at root level, check parent object then
                    if (APEnvironment.ObjectMgr.ExistsObject(mos.ProjectHandle, mos.ParentObjectGuid))
                    {
                        IMetaObjectStub parentmos = APEnvironment.ObjectMgr.GetMetaObjectStub(mos.ProjectHandle, mos.ParentObjectGuid);
                        if (typeof(ISafetyApplicationObject).IsAssignableFrom(parentmos.ObjectType))
                        {
                            // try to get language model
                            ILanguageModelProvider lmprovider = APEnvironment.ObjectMgr.GetObjectToRead(mos.ProjectHandle, mos.ObjectGuid).Object as ILanguageModelProvider;
                            if (lmprovider != null)
                            {
                                // update language model in language model manager
                                APEnvironment.LanguageModelMgr.PutLanguageModel(lmprovider, false);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Registers the language models of the safety application's direct library-manager
        /// children, then asks whether the application is up to date. Unlike
        /// PutLanguageModelIfLibman, it starts from the application and looks only one level down.
        /// </summary>
        private void ForceLibLMResolution(IMetaObjectStub mos)
        {
            if (!APEnvironment.ObjectMgr.ExistsObject(mos.ProjectHandle, mos.ObjectGuid)
                || !typeof(ISafetyApplicationObject).IsAssignableFrom(mos.ObjectType))
            {
                // object does not exist or is no safety application
                return;
            }

            // add libraries from all sub libmans (LDs) to language model manager if not already there
            foreach (Guid g in mos.SubObjectGuids)
            {
                if (!APEnvironment.ObjectMgr.ExistsObject(mos.ProjectHandle, g))
                {
                    continue;
                }
                IMetaObjectStub subObj = APEnvironment.ObjectMgr.GetMetaObjectStub(mos.ProjectHandle, g);
                if (!typeof(ILibManObject).IsAssignableFrom(subObj.ObjectType))
                {
                    continue;
                }

                // try to get language model
                ILanguageModelProvider lmprovider = APEnvironment.ObjectMgr.GetObjectToRead(subObj.ProjectHandle, subObj.ObjectGuid).Object as ILanguageModelProvider;
                if (lmprovider != null)
                {
                    // update language model in language model manager
                    APEnvironment.LanguageModelMgr.PutLanguageModel(lmprovider, false);
                }
            }


            // finally invoke a first nonblocking compilation to make compiler to recore the recently added libraries
            bool updating = false;
            // Both the returned value and the updating flag are discarded; only the side effect of
            // the call matters here.
            APEnvironment.LanguageModelMgr.IsUpToDate(mos.ObjectGuid, ref updating);
        }

        /// <summary>
        /// Holds the handle and IProject of the project last seen closing, matched against the
        /// handle in OnProjectClosed.
        /// </summary>
        private Tuple<int, IProject> _projectcache;
        /// <summary>
        /// Compared against each executing command's guid in OnExecutingCommand.
        /// </summary>
        private static readonly Guid CMDGUID_ACTAPP_BUILD = new Guid("{A0DA4287-64ED-459e-81F0-98AB3667A58F}");

        #endregion
    }
    #endregion


    #region CUSTOM_CODE - DependencyBag

    /// <summary>
    /// Properties return the provider's Value, while the Create methods call the provider's Create
    /// on each call. Every member goes through s_bag, so the first access from anywhere creates the
    /// bag.
    /// </summary>
    internal static class APEnvironment
    {
        public static IEngine3 Engine
        {
            get
            {
                return s_bag.Value.EngineProvider.Value;
            }
        }

        public static IObjectManager8 ObjectMgr
        {
            get
            {
                return s_bag.Value.ObjectMgrProvider.Value;
            }
        }

        public static ILanguageModelManager25 LanguageModelMgr
        {
            get
            {
                return s_bag.Value.LanguageModelMgrProvider.Value;
            }
        }

        public static ICompilerVersionManager6 CompilerVersionMgr
        {
            get
            {
                return s_bag.Value.CompilerVersionMgrProvider.Value;
            }
        }

        public static PELTELOR.ElreVia.Safety.IEditorService EditorService
        {
            get
            {
                return s_bag.Value.EditorServiceProvider.Value;
            }
        }

        public static IStandardCommand CreateGotoDefinitionCommand()
        {
            return s_bag.Value.GotoDefinitionCommandProvider.Create();
        }

        public static IViewFactory CreateLegacyCrossRefViewFactory()
        {
            return s_bag.Value.LegacyCrossRefViewFactoryProvider.Create();
        }

        public static IStandardCommand CreateLegacyCrossRefCommand()
        {
            return s_bag.Value.LegacyCrossRefCommandProvider.Create();
        }

        public static IStandardCommand CreateLegacyBrowseCrossReferencesCommand()
        {
            return s_bag.Value.LegacyBrowseCrossReferencesCommandProvider.Create();
        }

        public static IStandardCommand CreateSendSaveArchiveCommand()
        {
            return s_bag.Value.SendSaveArchiveCommandProvider.Create();
        }

        public static IStandardCommand CreateDocumentCommand()
        {
            return s_bag.Value.DocumentCommandProvider.Create();
        }

        public static IStandardCommand CreatePrintCommand()
        {
            return s_bag.Value.PrintCommandProvider.Create();
        }

        public static IModelessEditorViewFactory CreateDeviceEditorFactory()
        {
            return s_bag.Value.DeviceEditorFactoryProvider.Create();
        }

        public static ILogicalDevice CreateLogicalDevice()
        {
            return s_bag.Value.LogicalDeviceProvider.Create();
        }

        /// <summary>
        /// Null when the engine's command manager is not an ICommandManager3; the engine itself has
        /// to be available, because Engine is dereferenced.
        /// </summary>
        public static ICommandManager3 CommandManagerOrNull
        {
            get
            {
                return Engine.CommandManager as ICommandManager3;
            }
        }

        /// <summary>
        /// Lazy&lt;T&gt; in its default mode runs the factory once even if several threads access
        /// it at the same time, and every later access shares that one bag.
        /// </summary>
        private static Lazy<DependencyBag> s_bag
            = new Lazy<DependencyBag>(() => new DependencyBag());
    }

    #endregion

}
