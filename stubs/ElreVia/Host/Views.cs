// Stand-in for the host IDE: the frame with its active view, the navigator, editors, the legacy
// cross reference view and the factories that make them.
using System;
using System.Collections.Generic;
using System.Drawing;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.CrossReferenceView;
using PELTELOR.ElreVia.DeviceObject;
using PELTELOR.ElreVia.LegacyCrossReferenceView;
using PELTELOR.ElreVia.NavigatorControl;

namespace PELTELOR.ElreVia.Hosting
{
    public class Frame : IFrame
    {
        private readonly ComponentManager _components;

        public Frame(ComponentManager components) { _components = components; }

        public IView ActiveView { get; set; }
        public IEditorView EditorViewInFront { get; set; }
        public List<IView> OpenedViews { get; } = new List<IView>();

        /// <summary>
        /// Makes the view through the view factory registered under factoryGuid and activates it.
        /// </summary>
        public IView OpenView(Guid factoryGuid, string stInstance)
        {
            IView view = ((IViewFactory)_components.Create(factoryGuid)).Create();
            if (view != null)
            {
                OpenedViews.Add(view);
                ActiveView = view;
            }
            return view;
        }

        public void ShowEditorInFront(int nProjectHandle, Guid objectGuid)
        {
            ActiveView = EditorViewInFront = new EditorView { Editor = new Editor(nProjectHandle, objectGuid) };
        }
    }

    public class NavigatorView : INavigatorControl, IView
    {
        public NavigatorView(params Guid[] selectedObjectGuids)
        {
            SelectedSVNodes = Array.ConvertAll(selectedObjectGuids, g => (ISVNode)new SVNode(g));
        }

        public ISVNode[] SelectedSVNodes { get; }
    }

    public record SVNode(Guid ObjectGuid) : ISVNode;
    public record Editor(int ProjectHandle, Guid ObjectGuid) : IEditor;
    public record CrossReferenceNode(int ProjectHandle, Guid ObjectGuid) : ICrossReferenceNode;

    public class EditorView : IEditorView
    {
        public IEditor Editor { get; set; }
    }

    public class CrossReferenceListView : IView, ILegacyCrossReferenceView
    {
        public Color? CustomColor { get; private set; }
        public string CustomName { get; private set; }
        public string CustomDescription { get; private set; }
        public List<(string Name, IMetaObject MetaObject)> Shown { get; } = new List<(string, IMetaObject)>();

        public void ActivateCustomColor(Color color)
        {
            CustomColor = color;
        }

        public void InitializeCustomTexts(string stName, string stDescription)
        {
            CustomName = stName;
            CustomDescription = stDescription;
        }

        public void ShowCrossReferences(string stName, IMetaObject metaObject)
        {
            Shown.Add((stName, metaObject));
        }
    }

    public class LegacyCrossReferenceViewFactory : IViewFactory
    {
        public string Name => "Cross references";
        public string Description => "Lists where an object is used.";
        public Icon SmallIcon => null;
        public Icon LargeIcon => null;

        public IView Create()
        {
            return new CrossReferenceListView();
        }
    }

    public class DeviceEditorFactory : IModelessEditorViewFactory
    {
        public string Name => "Device editor";
        public string Description => "Edits a logical device.";
        public Icon SmallIcon => null;
        public Icon LargeIcon => null;

        public IEditorView Create()
        {
            return new EditorView();
        }

        public bool AcceptsObjectType(Type objectType, Type[] embeddedObjectTypes)
        {
            return typeof(ILogicalDevice).IsAssignableFrom(objectType);
        }
    }
}
