namespace PELTELOR.ElreVia.SafetyIndependence
{
    using PELTELOR.ElreVia.Core;
    using PELTELOR.ElreVia.Core.ComponentModel;
    using PELTELOR.ElreVia.Core.Commands;
    using PELTELOR.ElreVia.Core.Components;
    using PELTELOR.ElreVia.Core.LanguageModel;
    using PELTELOR.ElreVia.Core.Objects;
    using PELTELOR.ElreVia.Core.OnlineHelp;
    using PELTELOR.ElreVia.Core.Views;
    using PELTELOR.ElreVia.DeviceObject;
    using PELTELOR.ElreVia.LegacyCrossReferenceView;
    using PELTELOR.ElreVia.Safety;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;

    #region Dependency Injection
    /// <summary>
    /// Describes all dependencies that shall be injected to the instance of this class.
    /// </summary>
    internal class DependencyBag : IDependencyInjectable
    {
        #region ...ctor...

        public DependencyBag()
        {
            // Get and apply dependency injections for this instance
            ComponentModel.Singleton.InjectDependencies(this, this.GetType());
        }

        #endregion

        #region DI helper methods

        /// <summary>
        /// Is called when dependency injection is completed.
        /// </summary>
        public void InjectionComplete()
        {
            // Nothing to do here
        }
        #endregion

        #region Shared single instance dependencies

        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IEngine3> EngineProvider { get; private set; }

        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IObjectManager8> ObjectMgrProvider { get; private set; }

        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<ILanguageModelManager25> LanguageModelMgrProvider { get; private set; }

        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<ICompilerVersionManager6> CompilerVersionMgrProvider { get; private set; }

        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<IEditorService> EditorServiceProvider { get; private set; }

        #endregion

        #region Specific single instance dependencies

        [InjectSpecificInstance("{D19A9182-FC62-4EA5-BD01-CAD58E092281}")] // CustomizeCommand "Goto Definition"
        public ISingleInstanceProvider<IStandardCommand> GotoDefinitionCommandProvider { get; private set; }

        [InjectSpecificInstance("{9642A0A0-11C3-4090-998F-03CB7E33B921}")]
        public ISingleInstanceProvider<IViewFactory> LegacyCrossRefViewFactoryProvider { get; private set; }

        [InjectSpecificInstance("{356E4A32-5638-4565-915A-DE143FE91BFC}")]
        public ISingleInstanceProvider<IStandardCommand> LegacyCrossRefCommandProvider { get; private set; }

        [InjectSpecificInstance("{94201411-71C8-4A93-A861-A2887DB6BC1E}")]
        public ISingleInstanceProvider<IStandardCommand> LegacyBrowseCrossReferencesCommandProvider { get; private set; }

        [InjectSpecificInstance("{8184767E-1AE4-4071-A04D-A7E9D5A678F1}")] // CustomizeCommand "Send Save Archive"
        public ISingleInstanceProvider<IStandardCommand> SendSaveArchiveCommandProvider { get; private set; }
        
        [InjectSpecificInstance("{06AF8574-32BA-4ef2-A9FA-DA024E0A9311}")] // Project - Document; 
        public ISingleInstanceProvider<IStandardCommand> DocumentCommandProvider { get; private set; }

        [InjectSpecificInstance("{7D2665C9-3F4A-4df1-A514-899FB70DF440}")] // Standard implementation of the Print command to start the Print-process.
        public ISingleInstanceProvider<IStandardCommand> PrintCommandProvider { get; private set; }

        [InjectSpecificInstance("{02867743-ec58-47a2-ae84-4eeaa6617bb0}")]
        public ISingleInstanceProvider<IModelessEditorViewFactory> DeviceEditorFactoryProvider { get; private set; }

        [InjectSpecificInstance("{5861CD6F-95FF-4614-B597-9845CC9988E7}")]
        public ISingleInstanceProvider<ILogicalDevice> LogicalDeviceProvider { get; private set; }

        #endregion

    }
    #endregion

    #region OnlineHelpTopics
    /// <summary>
    /// This class helps to get the link of the online help, that corresponds to the command.
    /// </summary>
    internal static class OnlineHelpTopics
    {
        /// <summary>
        /// Returns the online help urls of the associated topics of the given command.
        /// </summary>
        /// <param name="originalCmdGuid">The command's Guid.</param>
        /// <returns>Returns the online help url of the command.</returns>
        internal static IEnumerable<string> GetOriginalCommandOnlineHelpUrls(Guid originalCmdGuid)
        {
	        // retrieve original command to get the associated topic id from there
            ICommand originalCmd = APEnvironment.Engine.CommandManager.GetCommand(originalCmdGuid);
            List<string> urlList = new List<string>();

            if (originalCmd != null)
            {
                if (originalCmd is IHasAssociatedOnlineHelpTopic2)
                {
                    // New Interface --> multiple Strings to allow substituted and main topics
                    return (originalCmd as IHasAssociatedOnlineHelpTopic2).GetOnlineHelpUrls();
                }
                else
                {
                    // OLD Interface --> old implementation for not reported classes
                    object[] attributes = originalCmd.GetType().GetCustomAttributes(typeof(AssociatedOnlineHelpTopicAttribute), true);
                    
                    // retrieve help topic of the command that is associated by attribute
                    if ((attributes != null) && (attributes.Length > 0))
                    {
                        foreach (object attribute in attributes)
                        {
                            if (attribute is AssociatedOnlineHelpTopicAttribute)
                            {
                                urlList.Add((attribute as AssociatedOnlineHelpTopicAttribute).Url);
                            }
                        }
                    }
                    if (urlList.Count <= 0)
                    {
                        // if there is no topic of the command itself, take the one from its assembly
                        attributes = originalCmd.GetType().Assembly.GetCustomAttributes(typeof(AssociatedOnlineHelpDefaultTopicAttribute), true);
                        if ((attributes != null) && (attributes.Length > 0))
                        {
                            foreach (object attribute in attributes)
                            {
                                if (attribute is AssociatedOnlineHelpDefaultTopicAttribute)
                                {
                                    urlList.Add((attribute as AssociatedOnlineHelpDefaultTopicAttribute).Url);
                                }
                            }
                        }
                    }
                }
            }
            return urlList;
        }
    }
    #endregion

    #region AbstractSafetyOverriddenCommand
    internal abstract class AbstractSafetyOverriddenCommand : ICustomizedStandardCommand, IIsTightCommandCustomization,
                                                                                            IHasAssociatedOnlineHelpTopic2
    {
        protected static readonly string CMD_USEINTERNALBASE = "useinternalbase";

        protected abstract bool UseInjectedCmd();
        protected Guid CmdGuidOriginal { get; set; }
        protected IStandardCommand InjectedCmd { get; set; }

        protected virtual ICommand GetActiveCmd(ICommand originalCommand)
        {
            return UseInjectedCmd() ? this.InjectedCmd : originalCommand;
        }

        protected bool ArgumentsForInternalCommand(ref string[] arguments)
        {
            if (arguments.Length > 0 && String.Compare(arguments.Last(), CMD_USEINTERNALBASE, StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                Array.Resize(ref arguments, arguments.Length - 1);
                return true;
            }
            else
            {
                return false;
            }
        }

        public Guid OriginalCommandGuid { get { return this.CmdGuidOriginal; } }

        public virtual void AddedToUI(ICommand originalCommand)
        {
            this.GetActiveCmd(originalCommand).AddedToUI();
        }

        public virtual void RemovedFromUI(ICommand originalCommand)
        {
            this.GetActiveCmd(originalCommand).RemovedFromUI();
        }

        public virtual Guid GetCategory(ICommand originalCommand)
        {
            return originalCommand.Category;
        }

        public virtual string GetName(ICommand originalCommand)
        {
            return this.GetActiveCmd(originalCommand).Name;
        }

        public virtual string GetDescription(ICommand originalCommand)
        {
            return this.GetActiveCmd(originalCommand).Description;
        }

        public virtual string GetToolTipText(ICommand originalCommand)
        {
            return this.GetActiveCmd(originalCommand).ToolTipText;
        }

        public virtual Icon GetSmallIcon(ICommand originalCommand)
        {
            return this.GetActiveCmd(originalCommand).SmallIcon;
        }

        public virtual Icon GetLargeIcon(ICommand originalCommand)
        {
            return this.GetActiveCmd(originalCommand).LargeIcon;
        }

        public virtual bool GetEnabled(ICommand originalCommand)
        {
            return this.GetActiveCmd(originalCommand).Enabled;
        }

        public virtual bool IsVisible(bool bContextMenu, ICommand originalCommand)
        {
            return (this.GetActiveCmd(originalCommand) == originalCommand) ? originalCommand.IsVisible(bContextMenu) : this.InjectedOrExtendedIsVisible(bContextMenu, originalCommand);
        }

        public virtual string[] GetBatchCommand(ICommand originalCommand)
        {
            return this.GetActiveCmd(originalCommand).BatchCommand;
        }

        public virtual void ExecuteBatch(string[] arguments, ICommand originalCommand)
        {
            ICommand activeCmd = originalCommand;
            if (this.ArgumentsForInternalCommand(ref arguments))
            {
                activeCmd = InjectedCmd;
            }

            InjectionTracer.WriteLine(activeCmd);

            if (activeCmd == originalCommand)
            {
                originalCommand.ExecuteBatch(arguments);
            }
            else
            {
                this.InjectedOrExtendedExecuteBatch(arguments);
            }
        }

        internal virtual bool InjectedOrExtendedIsVisible(bool bContextMenu, ICommand originalCommand)
        {
            IEditorService extSvc = APEnvironment.EditorService;
            try
            {
                return extSvc.CommandIsVisible(bContextMenu, InjectedCmd);
            }
            catch (Exception)
            {
                throw;
            }
        }

        internal virtual void InjectedOrExtendedExecuteBatch(string[] arguments)
        {
            IEditorService extSvc = APEnvironment.EditorService;
            try
            {
                extSvc.CommandExecuteBatch(arguments, InjectedCmd);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public virtual string[] CreateBatchArguments(bool bInvokedByContextMenu, IStandardCommand originalCommand)
        {
            if (APEnvironment.Engine.Projects.PrimaryProject == null) // no project opened = the general empty device selected ?
            {
                return originalCommand.CreateBatchArguments();
            }

            string[] strArgs = originalCommand.CreateBatchArguments();
            if (UseInjectedCmd())
            {
                strArgs = InjectedCmd.CreateBatchArguments();
                Array.Resize(ref strArgs, strArgs.Length + 1);
                strArgs[strArgs.Length - 1] = CMD_USEINTERNALBASE;
            }

            return strArgs;
        }

        #region IHasAssociatedOnlineHelpTopic2 Members
        public string GetOnlineHelpKeyword()
        {
            return null;
        }

        public string GetOnlineHelpUrl()
        {
            return string.Empty;
        }

        public virtual IEnumerable<string> GetOnlineHelpUrls()
        {
            return OnlineHelpTopics.GetOriginalCommandOnlineHelpUrls(this.OriginalCommandGuid);
        }
        #endregion
    }
    #endregion

    #region Localizer
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Strings
    {

        private static System.Resources.ResourceManager resourceMan;

        private static System.Globalization.CultureInfo resourceCulture;

        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Strings()
        {
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((resourceMan == null))
                {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("_3S.ElreVia.SafetyIndependence.Strings", typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string CrossRefViewFactoryDescription
        {
            get
            {
                return ResourceManager.GetString("CrossRefViewFactoryDescription", resourceCulture);
            }
        }

        internal static string CrossRefViewFactoryName
        {
            get
            {
                return ResourceManager.GetString("CrossRefViewFactoryName", resourceCulture);
            }
        }

        internal static string SafetyXRefCommandDescription
        {
            get
            {
                return ResourceManager.GetString("SafetyXRefCommandDescription", resourceCulture);
            }
        }

        internal static string SafetyXRefCommandName
        {
            get
            {
                return ResourceManager.GetString("SafetyXRefCommandName", resourceCulture);
            }
        }
    }
    #endregion
}

namespace PELTELOR.ElreVia.SafetyIndependence.SK2
{
    using PELTELOR.ElreVia.Core;
    using PELTELOR.ElreVia.Core.ComponentModel;
    using PELTELOR.ElreVia.Core.Commands;
    using PELTELOR.ElreVia.Core.Components;
    using PELTELOR.ElreVia.Core.LanguageModel;
    using PELTELOR.ElreVia.Core.Objects;
    using PELTELOR.ElreVia.Core.OnlineHelp;
    using PELTELOR.ElreVia.Core.Views;
    using PELTELOR.ElreVia.DeviceObject;
    using PELTELOR.ElreVia.LegacyCrossReferenceView;
    using PELTELOR.ElreVia.Safety;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;

    #region SafetyOverriddenCleanActiveApplicationCommand
    [TypeGuid("{EC2D80CC-0BC1-4452-AF37-2776AB3A9F7E}")]
    internal class SafetyOverriddenCleanActiveApplicationCommand : AbstractSafetyOverriddenCommand
    {
        private static readonly Guid CMDGUID_ORIGINAL = new Guid("{83524479-d23b-4e4c-96f4-3e89898e7277}"); // Clean Active Application

        public SafetyOverriddenCleanActiveApplicationCommand()
        {
            this.CmdGuidOriginal = CMDGUID_ORIGINAL;
        }

        protected override bool UseInjectedCmd()
        {
            return false;
        }

        public override void ExecuteBatch(string[] arguments, ICommand originalCommand)
        {
            originalCommand.ExecuteBatch(arguments);
            this.ExecuteBatchInjected(arguments);
        }

        private void ExecuteBatchInjected(string[] arguments)
        {
            if (arguments == null) { throw new ArgumentNullException("arguments"); }
            Guid guidApplication = BuildCommandHelper.ActiveApplicationGuid;
            foreach (string arg in arguments)
            {
                if (arg.StartsWith(@"--applicationGuid="))
                {
                    guidApplication = Guid.Parse(arg.Substring(18));
                    break;
                }
            }
            BuildCommandHelper.Clean(guidApplication);
        }
    }
    #endregion

    #region BuildCommandHelper
    internal static class BuildCommandHelper
    {
        public static Guid ActiveApplicationGuid
        {
            get
            {
                try
                {
                    IProject project = APEnvironment.Engine.Projects.PrimaryProject;
                    return (project != null) ? project.ActiveApplication : Guid.Empty;
                }
                catch
                {
                    return Guid.Empty;
                }
            }
        }

        public static void Clean(Guid guidApplication)
        {
            APEnvironment.LanguageModelMgr.ForceRebuildAll(guidApplication);
            APEnvironment.LanguageModelMgr.ClearDownloadContext(guidApplication);
        }
    }
    #endregion
    
    #region SafetyOverriddenGotoDefinitionCommand
    [TypeGuid("{32AC1A7C-9314-4067-89A6-F4620E4B603F}")]
    internal class SafetyOverriddenGotoDefinitionCommand : AbstractSafetyOverriddenCommand
    {
        private static readonly Guid CMDGUID_ORIGINAL = new Guid("{D19A9182-FC62-4EA5-BD01-CAD58E092281}");

        public SafetyOverriddenGotoDefinitionCommand()
        {
            this.CmdGuidOriginal = CMDGUID_ORIGINAL;
            this.InjectedCmd = APEnvironment.CreateGotoDefinitionCommand();
        }

        protected override bool UseInjectedCmd()
        {
            return BaseIntegrationHelper.IsSafetyObjectInActiveView();
        }

        public override bool GetEnabled(ICommand originalCommand)
        {
            return this.IsVisible(true, originalCommand); // such a simple architecture provider (= no intelli veri) cannot provide much more enabled checks
        }
        #region IHasAssociatedOnlineHelpTopic2 Members
        public override IEnumerable<string> GetOnlineHelpUrls()
        {
            if (UseInjectedCmd())
            {
                return new List<string> { "ELREVIA_Safety.chm::/sil3_go_to_definition.htm" };
            }
            else
            {
                return base.GetOnlineHelpUrls();
            }
        }
        #endregion
    }
    #endregion
    
    #region AbstractSafetyOverriddenCrossRefCommand
    internal abstract class AbstractSafetyOverriddenCrossRefCommand : AbstractSafetyOverriddenCommand
    {
        public AbstractSafetyOverriddenCrossRefCommand()
        {
        }
        #region IHasAssociatedOnlineHelpTopic2 Members
        public override IEnumerable<string> GetOnlineHelpUrls()
        {
            if (UseInjectedCmd())
            {
                return new List<string> { "ELREVIA_Safety.chm::/sil3_browse_cross_references.htm" };
            }
            else
            {
                return base.GetOnlineHelpUrls();
            }
        }
        #endregion
    }
    #endregion

    #region SafetyOverriddenLegacyCrossRefCommand
    [TypeGuid("{2925740C-20E9-4F74-BBAB-C51ECAD725E5}")]
    internal class SafetyOverriddenLegacyCrossRefCommand : AbstractSafetyOverriddenCrossRefCommand
    {
        private static readonly Guid CMDGUID_ORIGINAL = new Guid("{356E4A32-5638-4565-915A-DE143FE91BFC}");

        public SafetyOverriddenLegacyCrossRefCommand()
        {
            this.CmdGuidOriginal = CMDGUID_ORIGINAL;
            this.InjectedCmd = APEnvironment.CreateLegacyCrossRefCommand();
        }

        protected override bool UseInjectedCmd()
        {
            return true;
        }

        public override string[] CreateBatchArguments(bool bInvokedByContextMenu, IStandardCommand originalCommand)
        {
            return new string[] { SafetyCrossReferenceViewFactory.TypeGuid.ToString(), CMD_USEINTERNALBASE };
        }

        public override void ExecuteBatch(string[] arguments, ICommand originalCommand)
        {
            base.ExecuteBatch(arguments, originalCommand);
        }

        public override string GetDescription(ICommand originalCommand)
        {
            return Strings.SafetyXRefCommandDescription;
        }

        public override string GetName(ICommand originalCommand)
        {
            return Strings.SafetyXRefCommandName;
        }
    }
    #endregion

    #region SafetyOverriddenBrowseCrossReferencesCommand
    [TypeGuid("{FAABDBD2-3937-4C6C-8D14-1A035563D5AF}")]
    internal class SafetyOverriddenBrowseCrossReferencesCommand : AbstractSafetyOverriddenCrossRefCommand
    {
        public SafetyOverriddenBrowseCrossReferencesCommand()
        {
            this.CmdGuidOriginal = new Guid("{2D499D13-AF93-43b4-AFDA-E98349935B51}"); // Browse for cross reference
            this.InjectedCmd = APEnvironment.CreateLegacyBrowseCrossReferencesCommand();
        }

        protected override bool UseInjectedCmd()
        {
            return BaseIntegrationHelper.IsSafetyObjectInActiveView();
        }

        public override string GetName(ICommand originalCommand)
        {
            // default context menu commands are using a different string, so we do not override the names for the context menu
            return originalCommand.Name;
        }

        public override string GetDescription(ICommand originalCommand)
        {
            return originalCommand.Description;
        }

        public override string GetToolTipText(ICommand originalCommand)
        {
            return originalCommand.ToolTipText;
        }

        public override Icon GetSmallIcon(ICommand originalCommand)
        {
            return originalCommand.SmallIcon;
        }

        public override Icon GetLargeIcon(ICommand originalCommand)
        {
            return originalCommand.LargeIcon;
        }

        public override string[] GetBatchCommand(ICommand originalCommand)
        {
            return originalCommand.BatchCommand;
        }

        public override string[] CreateBatchArguments(bool bInvokedByContextMenu, IStandardCommand originalCommand)
        {
            return UseInjectedCmd() ? new string[] { SafetyCrossReferenceViewFactory.TypeGuid.ToString(), CMD_USEINTERNALBASE } : originalCommand.CreateBatchArguments();
        }

        public override bool GetEnabled(ICommand originalCommand)
        {
            bool isInternal;
            IMetaObjectStub metaObjStub = BaseIntegrationHelper.GetSafetyObjectInActiveView(out isInternal);
            return (metaObjStub != null) ? (isInternal || this.InjectedCmd.Enabled) : originalCommand.Enabled; // always enabled individually if any SO in project (cf. IsVisible())
        }

        internal override bool InjectedOrExtendedIsVisible(bool bContextMenu, ICommand originalCommand)
        {
            bool isInternal;
            BaseIntegrationHelper.GetSafetyObjectInActiveView(out isInternal);

            if (isInternal)
            {
                return originalCommand.IsVisible(bContextMenu);
            }
            else
            {
                return this.InjectedCmd.IsVisible(bContextMenu);
            }
        }

        internal override void InjectedOrExtendedExecuteBatch(string[] arguments)
        {
            bool isInternal;
            IMetaObjectStub metaObjStub = BaseIntegrationHelper.GetSafetyObjectInActiveView(out isInternal);

            if (isInternal)
            {
                // Note: In this case (simulating Safety within IA) the Ext. Service cannot be used. Calls are inner calls then. 
                //       Hence the method which handles CrtlShiftK is called directly (versus the other possibility of doing this somewhere through the extern service)
                IView view = APEnvironment.Engine.Frame.OpenView(SafetyCrossReferenceViewFactory.TypeGuid, null);
                IMetaObject metaObj = APEnvironment.ObjectMgr.GetObjectToRead(metaObjStub.ProjectHandle, metaObjStub.ObjectGuid);
                if ((view != null) && (metaObj != null))
                {
                    ReflectionAccess ra = new ReflectionAccess(view);
                    System.Type[] type = { System.Type.GetType("System.String"), metaObj.GetType() };
                    ra.InvokeVoidMethod("ShowCrossReferences", type, new object[] { metaObjStub.Name, metaObj });
                }
            }
            else
            {
                base.InjectedOrExtendedExecuteBatch(arguments);
            }
        }
    }
    #endregion

    #region SafetyOverriddenLegacyBrowseCrossReferencesCommand
    [TypeGuid("{C270A617-1308-4A8D-AFBA-67719E579DF7}")]
    internal class SafetyOverriddenLegacyBrowseCrossReferencesCommand : AbstractSafetyOverriddenCrossRefCommand
    {
        public SafetyOverriddenLegacyBrowseCrossReferencesCommand()
        {
            this.CmdGuidOriginal = new Guid("{94201411-71C8-4A93-A861-A2887DB6BC1E}"); // Safety - Legacy Browse Cross Reference
            this.InjectedCmd = APEnvironment.CreateLegacyBrowseCrossReferencesCommand();
        }

        protected override bool UseInjectedCmd()
        {
            return true;
        }

        public override bool GetEnabled(ICommand originalCommand)
        {
            return false;
        }

        public override bool IsVisible(bool bContextMenu, ICommand originalCommand)
        {
            return false; // otherwise double resulting commands in context menus: original legacy browse(filter) + new legacy xref
        }
    }
    #endregion

    /// <summary>
    /// The class 'SafetyCrossReferenceViewFactory' is the view factory of a 'SafetyCrossReferenceView'.
    /// </summary>
    [TypeGuid("{9522D785-8B1F-45ED-AA0B-341D3659591D}")]
    public class SafetyCrossReferenceViewFactory : IViewFactory
    {
        private IViewFactory _injectedfactory = APEnvironment.CreateLegacyCrossRefViewFactory();

        #region IViewFactory Members

        /// <summary>
        /// Gets the description of the view.
        /// </summary>
        public string Description
        {
            get
            {
                return Strings.CrossRefViewFactoryDescription;
            }
        }

        /// <summary>
        /// Creates the view.
        /// </summary>
        /// <returns>IView object</returns>
        public IView Create()
        {
            IView viewBase = _injectedfactory.Create();
            ILegacyCrossReferenceView legacyXRefViewSafety = viewBase as ILegacyCrossReferenceView; // cast is okay, since we know there is only this inheritance and signature is fixed
            if (legacyXRefViewSafety != null)
            {
                legacyXRefViewSafety.ActivateCustomColor(PELTELOR.ElreVia.Safety.CommonDefinitions.SafetyLightYellow);
                legacyXRefViewSafety.InitializeCustomTexts(Name, Description);
            }
            else
            {
                viewBase = null;
            }
            return viewBase;
        }

        #region public string Name { get; }

        /// <summary>
        /// Gets the name of the view.
        /// </summary>
        /// <remarks>This name is shown in the views listbox.</remarks>
        public string Name
        {
            get
            {
                return Strings.CrossRefViewFactoryName;
            }
        }
        #endregion

        #region public Icon SmallIcon { get; }

        /// <summary>
        /// Gets the icon of the view.
        /// </summary>
        public Icon SmallIcon
        {
            get
            {
                return _injectedfactory.SmallIcon;
            }
        }
        #endregion

        #region public Icon LargeIcon { get; }

        /// <summary>
        /// Gets the large icon of the editor.
        /// </summary>
        public Icon LargeIcon
        {
            get
            {
                return this.SmallIcon;
            }
        }
        #endregion

        #endregion

        #region public static Guid TypeGuid { get; }

        /// <summary>
        /// Gets the type GUID of the editor view factory.
        /// </summary>
        public static Guid TypeGuid
        {
            get
            {
                TypeGuidAttribute attr = (TypeGuidAttribute)(typeof(SafetyCrossReferenceViewFactory).GetCustomAttributes(typeof(TypeGuidAttribute), false)[0]);
                return attr.Guid;
            }
        }
        #endregion
    }

    #region SafetyOverriddenPrintCommand
    [TypeGuid("{6A740847-F6C6-4D26-9027-2DE084A3D995}")]
    internal class SafetyOverriddenPrintCommand : AbstractSafetyOverriddenCommand
    {
        private static readonly Guid CMDGUID_ORIGINAL = new Guid("{7D2665C9-3F4A-4df1-A514-899FB70DF440}");

        public SafetyOverriddenPrintCommand()
        {
            this.CmdGuidOriginal = CMDGUID_ORIGINAL;
            this.InjectedCmd = APEnvironment.CreatePrintCommand();
        }

        protected override bool UseInjectedCmd()
        {
            return BaseIntegrationHelper.IsSafetyObjectInActiveView();
        }
    }

    #endregion

    #region SafetyOverriddenDocumentCommand
    [TypeGuid("{D0420B08-816E-40DA-B645-C3CAF2E98846}")]
    internal class SafetyOverriddenDocumentCommand : AbstractSafetyOverriddenCommand
    {
        private static readonly Guid CMDGUID_ORIGINAL = new Guid("{06AF8574-32BA-4ef2-A9FA-DA024E0A9311}"); // Project - Document

        public SafetyOverriddenDocumentCommand()
        {
            this.CmdGuidOriginal = CMDGUID_ORIGINAL;
            this.InjectedCmd = APEnvironment.CreateDocumentCommand();
        }

        protected override bool UseInjectedCmd()
        {
            return BaseIntegrationHelper.ExistsAnySafetyObjectInProject();
        }

        public override void ExecuteBatch(string[] arguments, ICommand originalCommand)
        {
            IEditorService editorSvc = APEnvironment.EditorService;
            if (!editorSvc.PrepareForPrinting())
            {
                return;
            }
            try
            {
                string[] trimmed = (string[])arguments.Clone();
                SafetyDocumentCommandDeviceEditorFactorySelector.UseInternalBaseFactory = this.ArgumentsForInternalCommand(ref trimmed);
                base.ExecuteBatch(arguments, originalCommand);
            }
            finally
            {
                SafetyDocumentCommandDeviceEditorFactorySelector.UseInternalBaseFactory = false;
            }
        }
    }
    #endregion

    #region SafetyDocumentCommandDeviceEditorFactorySelector
    [TypeGuid("{FDA8BEAC-08E4-40EB-9210-7E52B599F41A}")]
    internal class SafetyDocumentCommandDeviceEditorFactorySelector : PELTELOR.ElreVia.Core.Views.ICustomizedEditorViewFactorySelector
    {
        internal static bool UseInternalBaseFactory { get; set; }

        /// <summary>
        /// Initializes static members of the <see cref="SafetyDocumentCommandDeviceEditorFactorySelector"/> class.
        /// </summary>
        static SafetyDocumentCommandDeviceEditorFactorySelector()
        {
            UseInternalBaseFactory = false;
        }

        #region IEditorViewFactorySelector Members

        /// <summary>
        /// Edits the editor view factory list.
        /// </summary>
        /// <param name="editorViewFactoryGuids">The editor view factory GUID list.</param>
        /// <param name="objectType">Type of the requested editable object.</param>
        /// <param name="embeddedObjectTypes">Types of objects embedded in the requested editable object.</param>
        public void EditEditorViewFactoryList(IList<Guid> editorViewFactoryGuids, System.Type objectType, System.Type[] embeddedObjectTypes)
        {
            if (UseInternalBaseFactory)
            {
                if (SafetyDocumentCommandDeviceEditorFactory.AcceptsType(objectType, embeddedObjectTypes))
                {
                    editorViewFactoryGuids.Clear();
                    editorViewFactoryGuids.Add(SafetyDocumentCommandDeviceEditorFactory.TypeGuid);
                }
            }
            else
            {
                if (editorViewFactoryGuids.Contains(SafetyDocumentCommandDeviceEditorFactory.TypeGuid))
                {
                    editorViewFactoryGuids.Remove(SafetyDocumentCommandDeviceEditorFactory.TypeGuid);
                }
            }
        }

        #endregion
    }
    #endregion
}
