// Stand-in for the host IDE: the API of its other plug-ins (devices, library manager, cross
// references, navigator, safety), with only the members that the plug-in calls.
using System;
using System.Drawing;
using PELTELOR.ElreVia.Core.Commands;

namespace PELTELOR.ElreVia.DeviceObject
{
    public interface ILogicalDevice
    {
    }
}

namespace PELTELOR.ElreVia.LibManObject
{
    public interface ILibManObject
    {
    }
}

namespace PELTELOR.ElreVia.CrossReferenceView
{
    public interface ICrossReferenceNode
    {
        int ProjectHandle { get; }
        Guid ObjectGuid { get; }
    }

    public interface ICrossReferenceViewFilterProvider
    {
        bool IsNodeToRemove(ICrossReferenceNode node);
    }
}

namespace PELTELOR.ElreVia.NavigatorControl
{
    public interface ISVNode
    {
        Guid ObjectGuid { get; }
    }

    public interface INavigatorControl
    {
        ISVNode[] SelectedSVNodes { get; }
    }
}

namespace PELTELOR.ElreVia.LegacyCrossReferenceView
{
    public interface ILegacyCrossReferenceView
    {
        void ActivateCustomColor(Color color);
        void InitializeCustomTexts(string stName, string stDescription);
    }
}

namespace PELTELOR.ElreVia.Safety
{
    public interface ISafetyCodeObject
    {
    }

    /// <summary>
    /// A safety application is a safety code object.
    /// </summary>
    public interface ISafetyApplicationObject : ISafetyCodeObject
    {
    }

    public interface IEditorService
    {
        bool CommandIsVisible(bool bContextMenu, ICommand command);
        void CommandExecuteBatch(string[] arguments, ICommand command);
        bool PrepareForPrinting();
    }

    public static class CommonDefinitions
    {
        public static readonly Color SafetyLightYellow = Color.FromArgb(255, 255, 210);
    }
}
