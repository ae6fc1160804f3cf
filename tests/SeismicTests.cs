/*
 * Exercises the seismic toolbar through the items the host creates for it, checking the layers it
 * adds, which layer is active and what the 3D viewer is told. The active layer lives in
 * STController.Instance, which the toolbar creates, and every item reads and changes it. Viewer
 * calls are read from the static ViewerClass.Calls list, so tests clear it before a step whose
 * calls they check. The slice drop-down works through the host's hook, whose items and text the
 * tests read and select.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.SystemUI;
using LandeRex;
using Toolbars;
using ToolbarProxy;
using Xunit;

namespace Tests
{
    /// <summary>The seismic toolbar's jobs, through its items as the host creates them.</summary>
    public class SeismicTests
    {
        [Fact]
        public void ToolbarLoadsItsCommandsAndCreatesTheController()
        {
            var s = TestHost.session();

            Assert.Equal("Seismic", s.Toolbar.Caption);
            // The toolbar holds 21 items, each a command or a menu.
            Assert.Equal(21, s.Items.Count);
            Assert.All(s.Items.Values, o => Assert.True(o is ICommand || o is ESRI.ArcGIS.ADF.BaseClasses.BaseMenu));
            Assert.NotNull(STController.Instance);
            // The controller keeps the toolbar's ActiveSeismic item as its label.
            Assert.Same(s.Items["Toolbars.ActiveSeismic"], STController.Instance.ActiveSeismicLabel);
        }

        [Fact]
        public void DisplaySelectedCubeAddsAGroupOfThreeSlicesWithTheInlineActive()
        {
            var s = TestHost.session();

            TestHost.selectAndDisplay(s, "Cubes");

            var group = (ICompositeLayer)s.layer("Cube1");
            Assert.Equal(new[] { "Inline", "Crossline", "Timeslice" }, Enumerable.Range(0, 3).Select(i => group.get_Layer(i).Name));
            var inline = (SliceLayer)group.get_Layer(0);
            Assert.Same(inline, STController.Instance.ActiveLayer);
            // The inline starts on slice 102, the middle of the listed 100, 102 and 104.
            Assert.Equal(102, inline.SliceNumber);
            Assert.Equal("Red to White to Blue", inline.ColorRamp);
            // Each displayed slice gets a positive Guid, which the viewer calls use to name it.
            Assert.True(inline.Guid > 0);
            Assert.Equal(new[] { "inl 100", "inl 102", "inl 104" }, s.SliceHook.Items.Select(p => p.Value));
        }

        [Fact]
        public void DisplaySelectedLineAddsAnActiveLineLayerWithAZeroCentredRange()
        {
            var s = TestHost.session();

            TestHost.selectAndDisplay(s, "Lines");

            var line = (LineLayer)s.layer("Line1");
            Assert.Same(line, STController.Instance.ActiveLayer);
            // cells -8..5: the longer negative side is cut to the shorter one, and to the SampleMax field
            Assert.True(line.ZeroCenterColorRamp);
            // The zero-centred range is -5..5: -8 is cut to 5's magnitude.
            Assert.Equal(-5, line.SampleMinEffective, 6);
            Assert.Equal(5, line.SampleMaxEffective, 6);
        }

        [Fact]
        public void ActiveSeismicListsCubesAndLinesAndChoosingOneActivatesIt()
        {
            var s = TestHost.session();
            var combo = s.item<ActiveSeismic>("Toolbars.ActiveSeismic").comboBox;

            TestHost.selectAndDisplay(s, "Cubes");
            TestHost.selectAndDisplay(s, "Lines");

            Assert.Equal(new[] { "Cube1", "Line1" }, combo.Items.Cast<object>().Select(o => o.ToString()));
            Assert.Equal("Line1", combo.SelectedItem.ToString());
            combo.SelectedIndex = 0;
            // Choosing the cube in the list activates its inline, the group's first layer.
            Assert.Same(((ICompositeLayer)s.layer("Cube1")).get_Layer(0), STController.Instance.ActiveLayer);
            s.Map.DeleteLayer(s.layer("Line1"));
            // Deleting a layer from the map removes it from the list.
            Assert.Equal(new[] { "Cube1" }, combo.Items.Cast<object>().Select(o => o.ToString()));
        }

        [Fact]
        public void SliceDropDownAndBackwardsMoveTheActiveSlice()
        {
            var s = TestHost.session();
            var combo = s.item<SliceCombo>("Toolbars.SliceCombo");
            // Enter on typed text with no listed slice selected does nothing
            combo.OnEditChange("104");
            // Before any cube is displayed there is no slice to move, so Enter changes nothing.
            combo.OnEnter();
            TestHost.selectAndDisplay(s, "Cubes");
            var inline = (SliceLayer)STController.Instance.ActiveLayer;

            // the host's hook calls the drop-down back on a pick
            s.SliceHook.Select(s.SliceHook.Items.First(p => p.Value == "inl 104").Key);
            Assert.Equal(104, inline.SliceNumber);
            // Moving the slice also sends the viewer a slice position for that layer's Guid.
            Assert.Contains("setSlicePosition " + inline.Guid + " 1", ViewerClass.Calls);

            int redraws = 0;
            s.Map.Display.Invalidated += e => redraws++;
            s.item<ICommand>("Toolbars.Bwd").OnClick();
            // Bwd steps back from 104 to 102, the previous listed slice.
            Assert.Equal(102, inline.SliceNumber);
            Assert.Equal("inl 102", s.SliceHook.Text);
            // The move also invalidates the display so the map redraws.
            Assert.True(redraws > 0);
        }

        [Fact]
        public void SelectToolPicksTheNearestSliceAndDragsIt()
        {
            var s = TestHost.session();
            TestHost.selectAndDisplay(s, "Cubes");
            var group = (ICompositeLayer)s.layer("Cube1");
            var crossline = (SliceLayer)group.get_Layer(1);
            s.Map.Extent = new ESRI.ArcGIS.Geometry.EnvelopeClass { XMin = 0, YMin = 0, XMax = 20, YMax = 20 };
            s.Map.Display.Transformation.DeviceFrame = new System.Drawing.Size(200, 200);
            var tool = s.item<ITool>("Toolbars.SelectSlice");

            // the crossline runs from (0,10) to (20,10) at 10 pixels a map unit: pixel (50,100) is map (5,10)
            tool.OnMouseDown(1, 0, 50, 100);
            // Pressing on the crossline makes it both the active layer and the document's selected
            // item.
            Assert.Same(crossline, STController.Instance.ActiveLayer);
            Assert.Same(crossline, s.Doc.SelectedItem);
            // a slow drag: ten moves of a tenth of a step (100 pixels a step) add up to one step
            ViewerClass.Calls.Clear();
            // y runs 90, 80 … 0: ten moves of 10 pixels, 100 pixels in all, which is one slice
            // step.
            for (int y = 90; y >= 0; y -= 10)
                tool.OnMouseMove(1, 0, 50, y);
            Assert.Equal(12, crossline.SliceNumber);
            Assert.Contains("setSlicePosition " + crossline.Guid + " 1", ViewerClass.Calls);
            tool.OnMouseUp(1, 0, 50, 0);
            // Releasing keeps the slice reached and ends the drag.
            Assert.Equal(12, crossline.SliceNumber);
            Assert.False(crossline.IsMovingSliceInMap);
        }

        [Fact]
        public void SelectFromTableOfContentsActivatesTheSelectedSeismic()
        {
            var s = TestHost.session();
            TestHost.selectAndDisplay(s, "Cubes");
            TestHost.selectAndDisplay(s, "Lines");

            s.Doc.SelectedItem = s.layer("Cube1");
            s.item<ICommand>("Toolbars.SelectFromTOC").OnClick();

            // Selecting a cube group activates its inline.
            Assert.Same(((ICompositeLayer)s.layer("Cube1")).get_Layer(0), STController.Instance.ActiveLayer);
        }

        [Fact]
        public void ActivatingACrosslineWhileTheListShowsAnotherSeismicKeepsTheCrossline()
        {
            var s = TestHost.session();
            TestHost.selectAndDisplay(s, "Cubes");
            TestHost.selectAndDisplay(s, "Lines");
            var crossline = (SliceLayer)((ICompositeLayer)s.layer("Cube1")).get_Layer(1);

            s.Doc.SelectedItem = crossline;
            s.item<ICommand>("Toolbars.SelectFromTOC").OnClick();

            Assert.Same(crossline, STController.Instance.ActiveLayer);
            // The crossline stays active while the list switches to its cube, Cube1.
            Assert.Equal("Cube1", s.item<ActiveSeismic>("Toolbars.ActiveSeismic").comboBox.SelectedItem.ToString());
        }

        [Fact]
        public void ZoomFlipAndTheCommandsMenuReachTheViewer()
        {
            var s = TestHost.session();
            TestHost.selectAndDisplay(s, "Lines");
            var line = (LineLayer)s.layer("Line1");
            ViewerClass.Calls.Clear();

            s.item<ICommand>("Toolbars.ZoomToSeismic").OnClick();
            s.item<ICommand>("Toolbars.FlipCamera").OnClick();

            // Each command sends exactly one call, and zoom names the active line's Guid.
            Assert.Equal(new[] { "zoomToSeismic " + line.Guid, "flipCamera" }, ViewerClass.Calls);
            Assert.Equal(new[] { "Toolbars.ZoomToSeismic", "Toolbars.FlipCamera" },
                s.item<CommandMenu>("Toolbars.CommandMenu").Items.Select(i => i.ID));
        }

        [Fact]
        public void LicenceGatedCommandsAreDisabledAndTheirDialogsAreReachedBehindTheGate()
        {
            var s = TestHost.session();
            TestHost.selectAndDisplay(s, "Cubes");
            string[] gated = { "Toolbars.DisplaySelected", "Toolbars.SelectFromTOC", "Toolbars.SelectSlice", "Toolbars.Bwd",
                "Toolbars.ColorRampCommand", "Toolbars.ZoomToSeismic", "Toolbars.Arbline", "Toolbars.Analyze2D", "Toolbars.Analyze3D" };

            // These commands are disabled here; the message names the command that fails.
            Assert.All(gated, id => Assert.False(s.item<ICommand>(id).Enabled, id));
            string err = TestHost.nativeStderr(() =>
            {
                // The three dialogs are still reached on click, behind the licence check, and
                // report through native standard error.
                s.item<ICommand>("Toolbars.Arbline").OnClick();
                s.item<ICommand>("Toolbars.Analyze2D").OnClick();
                s.item<ICommand>("Toolbars.Analyze3D").OnClick();
            });
            Assert.Contains("arbMx", err);
            Assert.Contains("segy2D", err);
            Assert.Contains("segy3D", err);
        }

        [Fact]
        public void WarmerAndCoolerOnlyLogTheirClick()
        {
            var s = TestHost.session();

            string log = TestHost.log(() =>
            {
                s.item<ICommand>("Toolbars.Warmer").OnClick();
                s.item<ICommand>("Toolbars.Cooler").OnClick();
            });

            // These two commands only log their click.
            Assert.Contains("Warmer.OnClick()", log);
            Assert.Contains("Cooler.OnClick()", log);
        }

        [Fact]
        public void ViewerEventsMoveTheSliceActivateTheLayerAndShowStatus()
        {
            var s = TestHost.session();
            TestHost.selectAndDisplay(s, "Lines");
            TestHost.selectAndDisplay(s, "Cubes");
            var crossline = (SliceLayer)((ICompositeLayer)s.layer("Cube1")).get_Layer(1);
            var viewer = new Communicator();

            // A viewer move to position 1.0 puts the crossline on slice 12, activates it and
            // updates the drop-down text.
            viewer.moveSlice_(crossline.Guid, 1.0);
            Assert.Same(crossline, STController.Instance.ActiveLayer);
            Assert.Equal(12, crossline.SliceNumber);
            Assert.Equal("crl 12", s.SliceHook.Text);

            viewer.setActiveLayer(((LineLayer)s.layer("Line1")).Guid);
            Assert.Same(s.layer("Line1"), STController.Instance.ActiveLayer);

            // The message is split at ';' and the parts go to status bar panes 2 and 4.
            viewer.statusMsg("x=1;y=2");
            Assert.Equal("x=1", s.App.StatusBar.get_Message(2));
            Assert.Equal("y=2", s.App.StatusBar.get_Message(4));
            // An empty message clears pane 2.
            viewer.statusMsg("");
            Assert.Equal("", s.App.StatusBar.get_Message(2));
        }
    }
}
