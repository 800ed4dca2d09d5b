/*
 * Collects the sheets selected in Revit, takes the first plan viewport on each, finds where that
 * view's grids cross, and moves viewports so a chosen grid crossing sits at the same sheet
 * position as on a reference sheet. The constructor builds `sheets` and each sheet's crossings in
 * model coordinates. `get_alignment_point` maps those crossings to sheet coordinates through
 * `translate_from_world_2_sheet` and picks the one nearest a chosen corner of the viewport box.
 * `recreate_sheet_list` recomputes these points and marks each sheet against the reference at
 * `selected_sheet_index`. `button_align` moves viewports in one transaction, then calls it again.
 * Both methods read `selected_alignment_index` and `selected_sheet_index`, so set these first.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System;
using System.Collections.ObjectModel;
using System.Collections;
using Autodesk.Revit.UI.Selection;

namespace Align_ViewPorts_By_Grids.Model
{
    // The namespace Align_ViewPorts_By_Grids.View would hide Revit's View here.
    using View = Autodesk.Revit.DB.View;

    /// <summary>
    /// Holds the sheet list and the two selection indexes, and raises PropertyChanged by name after
    /// the lists are rebuilt.
    /// </summary>
    public class AVPBG_Model : INotifyPropertyChanged
    {
        /* ++++++++++++++++++ Properties ++++++++++++++++++ */
        #region Properties

        public bool align_enabled;

        /// <summary>
        /// True when the selection gave no usable sheet, including when the selection object was
        /// null.
        /// </summary>
        public bool nothing_selected;

        #region Sheets
        /// <summary>
        /// Only the constructor adds new entries, and only when a sheet got an alignment point. So
        /// every entry has View, Viewport, Grids and Intersections set, with at least one
        /// intersection.
        /// </summary>
        public ObservableCollection<Sheet2Align> sheets = new ObservableCollection<Sheet2Align>();

        /// <summary>
        /// Index into `sheets` of the reference sheet that the others are compared with and moved
        /// to match.
        /// </summary>
        public int selected_sheet_index;

        /// <summary>
        /// One selected sheet with its first plan viewport, that view's grids, their crossings in
        /// model coordinates, the chosen crossing in sheet coordinates and a status text.
        /// </summary>
        public class Sheet2Align
        {
            public ViewSheet Sheet { get; set; }
            public string SheetNumber         // Revit sheet number
            {
                get { return this.Sheet.SheetNumber; }
            }

            public Viewport Viewport { get; set; }
            public View View { get; set; }
            public string ViewName
            {
                get { return this.View.Name; }
            }
            public IList<XYZ> Intersections { get; set; }
            /// <summary>
            /// Like GridCount and ViewName, this reads the underlying value directly, so it throws
            /// if that value was never set.
            /// </summary>
            public string IntersectionsCount
            {
                get { return this.Intersections.Count.ToString(); }
            }

            public XYZ AlignPoint { get; set; }

            public IList<Grid> Grids { get; set; }
            public string GridCount
            { 
                get { return this.Grids.Count.ToString(); }
            }

            /// <summary>
            /// Set by `recreate_sheet_list` to "OK", "Different" or "Disabled".
            /// </summary>
            public string Status { get; set; }


            public override string ToString()
            {
                return this.SheetNumber;
            }
        }
        #endregion


        #region Combo Sheets

        /// <summary>
        /// Mirrors `sheets` as sheet numbers only, rebuilt by `fill_combo_sheets`;
        /// `recreate_sheet_list` computes points only while it has entries.
        /// </summary>
        public ObservableCollection<ComboSheet> combo_sheets = new ObservableCollection<ComboSheet>();

        /// <summary>
        /// Picks the viewport corner used by `get_alignment_point`: 0 top left, 1 top right, 2
        /// bottom left, 3 bottom right; any other value gives a null point.
        /// </summary>
        public int selected_alignment_index;

        public class ComboSheet
        {
            public string SheetNumber { get; set; }

            public override string ToString()
            {
                return SheetNumber;
            }
        }

        #endregion

        #region GUI Events
        private Document doc;
        private UIDocument uidoc;
        private Autodesk.Revit.ApplicationServices.Application app;
        private View active_view;


        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler OnRequestClose;

        public void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
        #endregion

        #region Constructor
        public AVPBG_Model(ExternalCommandData commandData)
        {

            doc = commandData.Application.ActiveUIDocument.Document;
            app = commandData.Application.Application;
            uidoc = commandData.Application.ActiveUIDocument;
            // Points computed in this constructor use the default field values, so index 0 (top
            // left) is the corner.
            active_view = uidoc.ActiveGraphicalView;

            #region INIT Sheets for Grid MGMT

            Selection selection = uidoc.Selection;
            if (selection != null)
            {
                foreach(ElementId id in selection.GetElementIds())
                {
                    Element e = doc.GetElement(id);
                    if (e is ViewSheet)
                    {
                        Sheet2Align temp_sheet = new Sheet2Align();
                        temp_sheet.Sheet = e as ViewSheet;

                        // Only the first viewport whose view is a ViewPlan is used, because of the
                        // break below. If that view has no grid crossings, the sheet is dropped
                        // even when a later plan viewport has some.
                        foreach (Element el in Utilities.get_elements_of_category_in_view(BuiltInCategory.OST_Viewports, temp_sheet.Sheet, doc))
                        {
                            View v = doc.GetElement((el as Viewport).ViewId) as View;
                            if(v is ViewPlan)
                            {
                                temp_sheet.View = v; //select the view
                                temp_sheet.Viewport = el as Viewport;
                                temp_sheet.Grids = Utilities.get_elements_of_category_in_view(BuiltInCategory.OST_Grids, v, doc).Cast<Grid>().ToList<Grid>();

                                temp_sheet.Intersections = get_intersections(temp_sheet.Grids);

                                if (temp_sheet.Intersections.Count > 0)
                                { // get alignment point
                                    temp_sheet.AlignPoint = get_alignment_point(temp_sheet);
                                }
                                break; //go to next sheet
                            }
                        }
                        // AlignPoint stays null when there was no plan viewport or no crossing, so
                        // such sheets never enter the list.
                        if(temp_sheet.AlignPoint != null)
                        {
                            sheets.Add(temp_sheet);
                        }
                    }
                }
            }
            else
            {
                // Flags that nothing is selected; the sheet count check below sets the flag again
                // in every case.
                TaskDialog.Show("Create Legend", "Selection was null. Which is very strange.");
                nothing_selected = true;
            }

            if(sheets.Count > 0)
            {
                nothing_selected = false;
                fill_combo_sheets();
                align_enabled = true;
                // Recomputes every point with the current corner and gives each sheet its first
                // status.
                recreate_sheet_list();
            }
            else
            {
                nothing_selected = true;
            }

            #endregion ####################################################################################################
           

        }
        #endregion

        /// <summary>
        /// Clears and refills the list so it holds exactly one entry per sheet in the current
        /// order.
        /// </summary>
        private void fill_combo_sheets()
        {
            this.combo_sheets.Clear();
            foreach (Sheet2Align sh in this.sheets)
            {
                ComboSheet comboSheet = new ComboSheet();
                comboSheet.SheetNumber = sh.SheetNumber;
                this.combo_sheets.Add(comboSheet);
            }
            RaisePropertyChanged("ComboSheets");
        }

        /// <summary>
        /// Function for recreation of sheet list, but also new calculations of alignment point
        /// </summary>
        public void recreate_sheet_list()
        {
            // RECEARTE LIST and reselect item
            List<Sheet2Align> items = this.sheets.ToList<Sheet2Align>();
            // The index is kept across the Clear and written back after the same items are added
            // again in the same order.
            int selind = this.selected_sheet_index;
            this.sheets.Clear();
            foreach (Sheet2Align sheet2 in items)
            {
                this.sheets.Add(sheet2);
            }
            this.selected_sheet_index = selind;


            // Empty `combo_sheets` means no sheets were listed, and the indexing into `sheets`
            // below would fail.
            if (this.combo_sheets.Count > 0)
            {
                // The reference's point is recomputed first, so that each sheet is compared with
                // the reference's point for the same corner.
                this.sheets[this.selected_sheet_index].AlignPoint = this.get_alignment_point(this.sheets[this.selected_sheet_index]);
                foreach (Sheet2Align s2a in this.sheets)
                {
                    if (s2a.Intersections.Count > 0 && this.combo_sheets.Count > 0)
                    {
                        s2a.AlignPoint = this.get_alignment_point(s2a);

                        // skontroluj jestli je get_alignment_point pri inej pozicii - ak je, tak prehod na status "Different"
                        if (s2a.AlignPoint.DistanceTo(this.sheets[this.selected_sheet_index].AlignPoint) > this.app.ShortCurveTolerance)
                        {
                            // there is difference in distance, so this sheet viewport is misplaced
                            s2a.Status = "Different";
                        }
                        else
                        {
                            s2a.Status = "OK";
                        }
                    }
                    else
                    {
                        s2a.AlignPoint = null;
                        s2a.Status = "Disabled";
                    }
                }
            }

            this.align_enabled = true;
            RaisePropertyChanged("Sheets");
        }

        /// <summary>
        /// Obtains all intersections betwen each pair of input grids
        /// </summary>
        /// <param name="grids">List with grids</param>
        /// <returns>List of intersecting points</returns>
        private IList<XYZ> get_intersections(IList<Grid> grids)
        {
            // Every ordered pair is tested, so A×B and B×A both run and the duplicate check keeps
            // one point. For example, 3 vertical and 2 horizontal grids make 20 tests but only 6
            // stored crossings, because parallel pairs give no Overlap.
            IList<XYZ> intersections = new List<XYZ>();
            foreach(Grid g1 in grids)
            {
                Curve c1 = g1.Curve;
                foreach (Grid g2 in grids)
                {
                    // Check if we are comparing the same grid
                    if (g1.Id == g2.Id)
                    {
                        continue;
                    }
                    Curve c2 = g2.Curve;
                    IntersectionResultArray ira = new IntersectionResultArray();
                    // With Curve.Intersect, Overlap means the curves meet at points; only the
                    // first result point is kept.
                    SetComparisonResult scr = c1.Intersect(c2, out ira);
                    
                    if (scr == SetComparisonResult.Overlap)
                    {
                        XYZ intersecpoint = ira[0].XYZPoint;

                        // Check for uniqueness
                        bool is_duplicate = false;
                        foreach (XYZ xyz in intersections)
                        {
                            // The duplicate check also merges three or more grids that meet at one
                            // spot into a single entry.
                            if (xyz.IsAlmostEqualTo(intersecpoint))
                            {
                                is_duplicate = true;
                                break;
                            }
                        }
                        if (!is_duplicate)
                        {
                            intersections.Add(intersecpoint);
                        }
                    }
                }

            }

            return intersections;
        }


        /// <summary>
        /// Returns the most outer point of every viewport with intersections of grids
        /// </summary>
        /// <param name="sheet2Align"></param>
        /// <returns></returns>
        public XYZ get_alignment_point(Sheet2Align sheet2Align)
        {
            // Points are compared in sheet coordinates, because moving a viewport changes where
            // model points fall on the sheet.
            IList<XYZ> sheet_intersections = this.translate_from_world_2_sheet(sheet2Align);

            // The box outline is flattened to z = 0 so the corner is compared in the sheet plane.
            Outline outline = sheet2Align.Viewport.GetBoxOutline();

            XYZ bot_left_point = new XYZ(outline.MinimumPoint.X, outline.MinimumPoint.Y, 0);
            XYZ top_right_point = new XYZ(outline.MaximumPoint.X, outline.MaximumPoint.Y, 0);
            switch (this.selected_alignment_index)
            {
                // Top Left
                case 0:
                    XYZ top_left_point = new XYZ(bot_left_point.X, top_right_point.Y, 0);
                    // Sorting descending and then reversing gives ascending distance, so element 0
                    // is the crossing nearest the corner. For a box from (0,0) to (10,6), the top
                    // left is (0,6): (2,5) is about 2.24 away, (8,1) about 9.43, so (2,5) wins. An
                    // empty list throws here, so callers check the count first.
                    return sheet_intersections.OrderByDescending(p => p.DistanceTo(top_left_point)).Reverse().ToList()[0];
                // Top Right
                case 1:
                    return sheet_intersections.OrderByDescending(p => p.DistanceTo(top_right_point)).Reverse().ToList()[0];
                // Bottom Left
                case 2:
                    return sheet_intersections.OrderByDescending(p => p.DistanceTo(bot_left_point)).Reverse().ToList()[0];
                // Bottom Right
                case 3:
                    XYZ bottom_right_point = new XYZ(top_right_point.X, bot_left_point.Y, 0);
                    return sheet_intersections.OrderByDescending(p => p.DistanceTo(bottom_right_point)).Reverse().ToList()[0];
                default:
                    return null;
            }
        }

        
        /// <summary>
        /// Function for translation of points from world coordinates to sheet
        /// </summary>
        /// <param name="sheet2Align">Sheet whose world intersection points need to be translated to sheet coords</param>
        /// <returns>Resulting coordinates</returns>
        private IList<XYZ> translate_from_world_2_sheet(Sheet2Align sheet2Align)
        {
            IList<XYZ> return_points = new List<XYZ>();

            // Create the required transforms to transform points from world to sheet coordinates
            var transform_model_to_proj = sheet2Align.View.GetModelToProjectionTransforms()[0].GetModelToProjectionTransform();
            var transform_proj_to_sheet = sheet2Align.Viewport.GetProjectionToSheetTransform();

            // Translate each intersection point to sheet coordinates
            foreach (XYZ xyz in sheet2Align.Intersections)
            {
                XYZ md = transform_model_to_proj.OfPoint(xyz);
                // Model point to view projection, then projection to sheet, so the result follows
                // the viewport's current position on the sheet.
                XYZ sheet = transform_proj_to_sheet.OfPoint(md);

                // Z is dropped so that later DistanceTo checks measure only the in-sheet offset.
                XYZ proj_sheet = new XYZ(sheet.X, sheet.Y, 0);
                return_points.Add(proj_sheet);
            }

            return return_points;
        }

        public void button_align()
        {
            if (this.sheets.Count > 0)
            {
                // The reference sheet that the other viewports are moved to match.
                Sheet2Align s2ToAlignToSheet = this.sheets[this.selected_sheet_index];

                #region using Transaction
                using (Transaction t = new Transaction(this.doc, "Create Align ViewPorts"))
                {
                    // All moves happen in one transaction, so they are committed together.
                    t.Start();


                    foreach (Sheet2Align s2 in sheets)
                    {
                        // Sheets are not the same
                        if (s2.Sheet.Id != s2ToAlignToSheet.Sheet.Id && s2ToAlignToSheet.Intersections != null &&
                            s2ToAlignToSheet.Intersections.Count > 0)
                        {
                            // Line.CreateBound rejects lines shorter than ShortCurveTolerance,
                            // which this distance check avoids; null points (disabled sheets) are
                            // skipped.
                            if(s2.AlignPoint != null && s2ToAlignToSheet.AlignPoint.DistanceTo(s2.AlignPoint) > this.app.ShortCurveTolerance && !s2ToAlignToSheet.AlignPoint.IsAlmostEqualTo(s2.AlignPoint))
                            {
                                Line l = Line.CreateBound(s2.AlignPoint, s2ToAlignToSheet.AlignPoint);

                                // Varianta pomocou presunu s2ToAlign sheet viewPortu
                                ElementTransformUtils.MoveElement(this.doc, s2.Viewport.Id, l.Direction.Normalize() * s2ToAlignToSheet.AlignPoint.DistanceTo(s2.AlignPoint));
                            }
                        }
                    }
                    
                    t.Commit();
                }
                #endregion #########################

                // Set align enabled to false
                this.align_enabled = false;

                // No need to scan for grids and viewports and stuff and make processing the behaviour, 
                // because this button resets everything, but somebody could argue it's better to do it anyway in less controlled environments
                recreate_sheet_list();

            }
        }

        public void button_close()
        {
            // Raises OnRequestClose with this model as sender and empty arguments.
            OnRequestClose(this, new EventArgs());
        }
    }
}
