/*
 * Hands editor creation, name, description and icons to a device editor factory obtained from
 * APEnvironment. Acceptance is decided separately: a type qualifies if it is assignable to a fresh
 * logical device's runtime type.
 */
using System;
using System.Drawing;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.DeviceObject;
using PELTELOR.ElreVia.LibManObject;
using PELTELOR.ElreVia.Core;

namespace PELTELOR.ElreVia.SafetyIndependence.SK2
{
    [TypeGuid("{BD4A3343-2333-43F4-A633-57E6E0E31ED8}")]
    public class SafetyDocumentCommandDeviceEditorFactory : IModelessEditorViewFactory
    {
        public SafetyDocumentCommandDeviceEditorFactory() { }

        /// <summary>
        /// Set per instance before the constructor body runs; every instance member except
        /// AcceptsObjectType forwards to it.
        /// </summary>
        private IModelessEditorViewFactory _injectedfactory = APEnvironment.CreateDeviceEditorFactory();

        #region IEditorViewFactory Members

        public IEditorView Create()
        {
            InjectionTracer.WriteLine(_injectedfactory);
            return _injectedfactory.Create();
        }

        public string Name
        {
            get { return ((IEditorViewFactory)_injectedfactory).Name; }
        }

        public string Description
        {
            get { return ((IEditorViewFactory)_injectedfactory).Description; }
        }

        public Icon SmallIcon
        {
            get { return ((IEditorViewFactory)_injectedfactory).SmallIcon; }
        }

        public Icon LargeIcon
        {
            get { return ((IEditorViewFactory)_injectedfactory).LargeIcon; }
        }

        #endregion

        #region IModelessEditorViewFactory Members

        public bool AcceptsObjectType(Type objectType, Type[] embeddedObjectTypes)
        {
            return AcceptsType(objectType, embeddedObjectTypes);
        }
        #endregion


        public static bool AcceptsType(Type objectType, Type[] embeddedObjectTypes)
        {
            // Creates a new logical device on each call and accepts objectType when it is that
            // device's type or derives from it; embeddedObjectTypes is ignored.
            return APEnvironment.CreateLogicalDevice().GetType().IsAssignableFrom(objectType);
        }

        public static Guid TypeGuid 
        {
            // Indexing [0] relies on the TypeGuid attribute declared on this class.
            get { return ((TypeGuidAttribute)(typeof(SafetyDocumentCommandDeviceEditorFactory).GetCustomAttributes(typeof(TypeGuidAttribute), false)[0])).Guid;}
        }
    }
}
