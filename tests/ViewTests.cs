/*
 * Exercises the plug-in's hooks on a fresh Plant per test: cross-reference filtering, the Document
 * command, the safety cross-reference view and the safety device editor factory. Plant.Run tells
 * which version of a command ran by comparing execution and view counts before and after the call.
 */
using System;
using System.Drawing;
using System.Linq;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.CrossReferenceView;
using PELTELOR.ElreVia.Hosting;
using PELTELOR.ElreVia.Safety;
using PELTELOR.ElreVia.SafetyIndependence.SK2;
using Xunit;

namespace SafetyIndependence.Tests
{
    public class ViewTests
    {
        [Fact]
        public void CrossReferenceResultsDropTheNodesInsideASafetyApplication()
        {
            Plant p = new Plant();
            // The standard application, its device and an unknown Guid must come through in this
            // order, as Assert.Equal compares the sequences item by item.
            ICrossReferenceNode[] kept = { new CrossReferenceNode(p.H, p.App), new CrossReferenceNode(p.H, p.StandardDevice), new CrossReferenceNode(p.H, Guid.NewGuid()) };
            // The safety application itself, its libman and the device nested under the safety
            // code object are placed first and must all be dropped.
            ICrossReferenceNode[] nodes = new[] { p.SafetyApp, p.SafetyLib, p.Device }.Select(g => (ICrossReferenceNode)new CrossReferenceNode(p.H, g)).Concat(kept).ToArray();
            Assert.Equal(kept, p.Host.CrossReferenceResults(nodes));
        }

        [Fact]
        public void DocumentDocumentsLogicalDevicesThroughTheSafetyFactoryOnlyInTheSafetyRun()
        {
            Plant p = new Plant();
            Guid safetyFactory = SafetyDocumentCommandDeviceEditorFactory.TypeGuid;
            Assert.Equal("safety", p.Run(Host.DocumentCommand));
            DocumentCommand safetyRun = Assert.IsType<DocumentCommand>(p.Host.EditorService.Executed.Single());
            // While the safety application exists, the standard application's device is documented
            // with the safety factory too.
            Assert.Equal(new[] { (p.Device, safetyFactory), (p.StandardDevice, safetyFactory) }, safetyRun.Documented);
            // The host's own choice for a LogicalDevice stays the standard device editor factory.
            Assert.Equal(Host.DeviceEditorFactory, p.Host.ChooseEditorFactory(typeof(LogicalDevice)));

            // Without the safety application the original command runs, documenting only the
            // standard device with the standard factory.
            p.Host.Objects.Remove(p.H, p.SafetyApp);
            Assert.Equal("standard", p.Run(Host.DocumentCommand));
            Assert.Equal(new[] { (p.StandardDevice, Host.DeviceEditorFactory) }, ((DocumentCommand)p.Original(Host.DocumentCommand)).Documented);
        }

        [Fact]
        public void DocumentStopsWhenPrintingIsRefused()
        {
            Plant p = new Plant();
            // With printing refused, no counter that Run compares grows, so it reports none.
            p.Host.EditorService.PrintingRefused = true;
            Assert.Equal("none", p.Run(Host.DocumentCommand));
        }

        [Fact]
        public void SafetyCrossReferenceViewIsTheLegacyViewColouredWithTheSafetyTexts()
        {
            Plant p = new Plant();
            CrossReferenceListView view = Assert.IsType<CrossReferenceListView>(p.Host.Frame.OpenView(SafetyCrossReferenceViewFactory.TypeGuid, null));
            Assert.Equal(CommonDefinitions.SafetyLightYellow, view.CustomColor);
            Assert.Equal("Safety Cross References", view.CustomName);
            Assert.Equal("Lists where the objects of the safety application are used.", view.CustomDescription);

            // Once the legacy id yields a factory whose view is not a CrossReferenceListView, the
            // safety view cannot be built and opening it returns null.
            p.Host.Components.Register(Host.LegacyCrossReferenceViewFactory, typeof(IViewFactory), () => new NavigatorViewFactory());
            Assert.Null(p.Host.Frame.OpenView(SafetyCrossReferenceViewFactory.TypeGuid, null));
        }

        [Fact]
        public void SafetyDeviceEditorFactoryIsTheStandardDeviceEditorFactoryForLogicalDeviceTypes()
        {
            Plant p = new Plant();
            IModelessEditorViewFactory factory = (IModelessEditorViewFactory)p.Host.Components.Create(SafetyDocumentCommandDeviceEditorFactory.TypeGuid);
            IModelessEditorViewFactory standard = (IModelessEditorViewFactory)p.Host.Components.Create(Host.DeviceEditorFactory);
            Assert.Equal(standard.Name, factory.Name);
            Assert.Equal(standard.Description, factory.Description);
            Assert.IsType<EditorView>(factory.Create());
            Assert.True(factory.AcceptsObjectType(typeof(LogicalDevice), new Type[0]));
            // A type derived from LogicalDevice is accepted too, while SafetyCodeObject is refused
            // even when LogicalDevice is passed in the second argument.
            Assert.True(factory.AcceptsObjectType(typeof(SpecialDevice), new Type[0]));
            Assert.False(factory.AcceptsObjectType(typeof(SafetyCodeObject), new[] { typeof(LogicalDevice) }));
        }

        private class SpecialDevice : LogicalDevice { }

        private class NavigatorViewFactory : IViewFactory
        {
            public string Name => "Navigator";
            public string Description => "Another kind of view.";
            public Icon SmallIcon => null;
            public Icon LargeIcon => null;
            public IView Create() => new NavigatorView();
        }
    }
}
