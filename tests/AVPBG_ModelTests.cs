using System.Collections.Generic;
using System.Linq;
using Align_ViewPorts_By_Grids.Model;
using Align_ViewPorts_By_Grids.ViewModel;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;

namespace Align_ViewPorts_By_Grids.Tests
{
    /// <summary>
    /// Drives the model through the view model, as the window's bindings do, on a document built
    /// through the Revit stand-in.
    /// </summary>
    public class AVPBG_ModelTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so the document and the selected ids start
        /// empty every time.
        /// </summary>
        private readonly Document doc = new Document();
        private readonly List<ElementId> selected = new List<ElementId>();

        // Grids A and B run along y, 1 and 2 along x; they cross at (0,20), (0,80), (50,20) and (50,80).
        private Grid CrossingGrids()
        {
            // Only grid A is returned, so that a test can put a non-sheet element into the
            // selection.
            Grid a = new Grid(doc, "A", Line.CreateBound(new XYZ(0, 0, 0), new XYZ(0, 100, 0)));
            new Grid(doc, "B", Line.CreateBound(new XYZ(50, 0, 0), new XYZ(50, 100, 0)));
            new Grid(doc, "1", Line.CreateBound(new XYZ(-10, 20, 0), new XYZ(60, 20, 0)));
            new Grid(doc, "2", Line.CreateBound(new XYZ(-10, 80, 0), new XYZ(60, 80, 0)));
            return a;
        }

        // A selected sheet whose plan, at 1:100, has the model origin at (x, y) on the sheet and a
        // box from (x - 0.1, y - 0.1) to (x + 0.7, y + 0.9); so its top left crossing is at
        // (x, y + 0.8), its bottom right one at (x + 0.5, y + 0.2).
        private Viewport PlanSheet(string number, double x, double y)
        {
            return SelectedSheet(number, new ViewPlan(doc, "Plan " + number), x, y);
        }

        // A selected sheet that shows only a section.
        private void SectionSheet(string number)
        {
            SelectedSheet(number, new ViewSection(doc, "Section " + number), 0, 0);
        }

        private Viewport SelectedSheet(string number, Autodesk.Revit.DB.View view, double x, double y)
        {
            ViewSheet sheet = new ViewSheet(doc, number);
            // A scale of 0.01 maps model feet to sheet feet at 1:100, and the origin puts model
            // (0,0) at (x, y); for example, the crossing (50,20) with x = y = 0.2 lands at (0.7,
            // 0.4).
            Transform toSheet = Transform.Identity.ScaleBasis(0.01);
            toSheet.Origin = new XYZ(x, y, 0);
            // Only the sheet goes into the selection, never the view or the viewport, so those are
            // reached from the sheet.
            selected.Add(sheet.Id);
            return new Viewport(doc, sheet.Id, view.Id,
                                new Outline(new XYZ(x - 0.1, y - 0.1, 0), new XYZ(x + 0.7, y + 0.9, 0)), toSheet);
        }

        // Joins the view model and the model as AVPBG_Application.Execute does.
        private AVPBG_ViewModel Open()
        {
            UIDocument uidoc = new UIDocument(doc);
            // The ids must be in the selection before the model is made, since nothing after Open
            // sets them again.
            uidoc.Selection.SetElementIds(selected);
            AVPBG_ViewModel vm = new AVPBG_ViewModel();
            vm.AVPBG_Model = new AVPBG_Model(new ExternalCommandData(new UIApplication(uidoc)));
            // Without this subscription, the view model would not hear the model's
            // PropertyChanged.
            vm.AVPBG_Model.PropertyChanged += vm.Model_PropertyChanged;
            return vm;
        }

        private static void AssertPoint(double x, double y, XYZ point)
        {
            // Precision 9 rounds both values to nine decimals, which absorbs results such as 0.2 +
            // 0.8 that miss 1.0 in the last binary digit.
            Assert.Equal(x, point.X, 9);
            Assert.Equal(y, point.Y, 9);
        }

        [Fact]
        public void ReadsTheSelectedSheetsWithPlanViewportsAndCrossings()
        {
            Grid a = CrossingGrids();
            PlanSheet("A101", 0.2, 0.2);
            SectionSheet("A102");
            PlanSheet("A103", 0.3, 0.25);
            // A grid id in the selection is not a sheet and must not add an entry.
            selected.Add(a.Id);

            AVPBG_ViewModel vm = Open();

            // A102 shows only a section, so it is left out of both lists.
            Assert.Equal(new[] { "A101", "A103" }, vm.ComboSheets.Select(s => s.SheetNumber));
            Assert.Equal(new[] { "A101", "A103" }, vm.Sheets.Select(s => s.SheetNumber));
            // The counts are strings; each plan sees all four grids, and two grids crossing two
            // give four crossings.
            Assert.All(vm.Sheets, s => Assert.Equal("4", s.GridCount));
            Assert.All(vm.Sheets, s => Assert.Equal("4", s.IntersectionsCount));
            // With no corner chosen, each point is the top left crossing (0,80): A101 at (0.2,
            // 0.2) gives (0.2, 1.0), and A103 at (0.3, 0.25) gives (0.3, 1.05).
            AssertPoint(0.2, 1.0, vm.Sheets[0].AlignPoint);
            AssertPoint(0.3, 1.05, vm.Sheets[1].AlignPoint);
            // With no reference chosen, the first sheet is the reference, so only it is OK.
            Assert.Equal(new[] { "OK", "Different" }, vm.Sheets.Select(s => s.Status));
            Assert.False(vm.AVPBG_Model.nothing_selected);
            Assert.True(vm.AlignEnabled);
        }
        [Fact]
        public void NothingUsableSelectedLeavesTheListEmptyAndAlignDisabled()
        {
            // Parallel grids: the plan has no crossing.
            Grid a = new Grid(doc, "A", Line.CreateBound(new XYZ(0, 0, 0), new XYZ(0, 100, 0)));
            new Grid(doc, "B", Line.CreateBound(new XYZ(50, 0, 0), new XYZ(50, 100, 0)));
            PlanSheet("A101", 0.2, 0.2);
            SectionSheet("A102");
            selected.Add(a.Id);

            AVPBG_ViewModel vm = Open();
            // Align on an empty list must return without throwing.
            vm.ButtonAlign.Execute(null);

            Assert.True(vm.AVPBG_Model.nothing_selected);
            Assert.Empty(vm.Sheets);
            Assert.Empty(vm.ComboSheets);
            Assert.False(vm.AlignEnabled);
        }

        [Fact]
        public void StatusesFollowTheReferenceSheet()
        {
            CrossingGrids();
            PlanSheet("A101", 0.2, 0.2);
            PlanSheet("A102", 0.3, 0.25);
            AVPBG_ViewModel vm = Open();

            // Making A102 the reference turns the two statuses round.
            vm.SelectedSheetIndex = 1;

            Assert.Equal(new[] { "Different", "OK" }, vm.Sheets.Select(s => s.Status));
        }

        [Fact]
        public void CornerChangeRecomputesEveryPointAndStatusAgainstTheReference()
        {
            CrossingGrids();
            PlanSheet("A101", 0.2, 0.2);
            PlanSheet("A102", 0.2, 0.2);
            PlanSheet("A103", 0.3, 0.25);
            AVPBG_ViewModel vm = Open();
            vm.SelectedSheetIndex = 1;

            // Index 3 picks the bottom right crossing (50,20): (0.2 + 0.5, 0.2 + 0.2) = (0.7, 0.4)
            // for both A101 and A102, and (0.8, 0.45) for A103; A101 sits exactly where the
            // reference A102 does, so it is OK too.
            vm.SelectedAlignmentIndex = 3;

            AssertPoint(0.7, 0.4, vm.Sheets[0].AlignPoint);
            AssertPoint(0.7, 0.4, vm.Sheets[1].AlignPoint);
            AssertPoint(0.8, 0.45, vm.Sheets[2].AlignPoint);
            Assert.Equal(new[] { "OK", "OK", "Different" }, vm.Sheets.Select(s => s.Status));
        }

        [Fact]
        public void AlignMovesEveryOtherViewportOntoTheReference()
        {
            CrossingGrids();
            Viewport reference = PlanSheet("A101", 0.2, 0.2);
            Viewport second = PlanSheet("A102", 0.3, 0.25);
            Viewport third = PlanSheet("A103", 0.25, 0.1);
            AVPBG_ViewModel vm = Open();

            // The reference A101 stays put; A102 moves by (-0.1, -0.05) and A103 by (-0.05, 0.1),
            // so each top left crossing lands on (0.2, 1.0).
            vm.ButtonAlign.Execute(null);

            // Box minimum (0.1, 0.1) is where the reference started, so it was not moved; A102's
            // was (0.2, 0.15) before.
            AssertPoint(0.1, 0.1, reference.GetBoxOutline().MinimumPoint);
            AssertPoint(0.1, 0.1, second.GetBoxOutline().MinimumPoint);
            // A103's box maximum was (0.95, 1.0); shifted by (-0.05, 0.1), it becomes (0.9, 1.1).
            AssertPoint(0.9, 1.1, third.GetBoxOutline().MaximumPoint);
            // Align must leave no transaction open on the document.
            Assert.False(doc.IsModifiable);
            // Points and statuses are read again after the move, so all of them now match the
            // reference.
            Assert.All(vm.Sheets, s => AssertPoint(0.2, 1.0, s.AlignPoint));
            Assert.Equal(new[] { "OK", "OK", "OK" }, vm.Sheets.Select(s => s.Status));
        }

        [Fact]
        public void CloseRaisesOnRequestClose()
        {
            CrossingGrids();
            PlanSheet("A101", 0.2, 0.2);
            AVPBG_ViewModel vm = Open();
            bool closed = false;
            vm.AVPBG_Model.OnRequestClose += (s, e) => closed = true;

            // No window exists here, so closing is observed only through the event.
            vm.ButtonClose.Execute(null);

            Assert.True(closed);
        }
    }
}
