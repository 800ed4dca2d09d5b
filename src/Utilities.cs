using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Align_ViewPorts_By_Grids
{
    class Utilities
    {
        //Get elements by category 
        public static IList<Element> getElements_of_category(BuiltInCategory kategori, Document doc)
        {
            // Each call builds a new collector over the whole document; there is no caching
            // between calls.
            ElementCategoryFilter filter = new ElementCategoryFilter(kategori);
            return new FilteredElementCollector(doc).WherePasses(filter).WhereElementIsNotElementType().ToElements();
        }

        //Get element types by category
        public static IList<Element> getElementTypes_of_category(BuiltInCategory kategori, Document doc)
        {
            ElementCategoryFilter filter = new ElementCategoryFilter(kategori);
            return new FilteredElementCollector(doc).WherePasses(filter).WhereElementIsElementType().ToElements();
        }

        //Get elements by category in view
        public static IList<Element> get_elements_of_category_in_view(BuiltInCategory kategori, Autodesk.Revit.DB.View view, Document doc)
        {
            // Create a category filter for the category we want to include
            ElementCategoryFilter filter = new ElementCategoryFilter(kategori);
            // Use the category filter when creating the FilteredElementCollector to retrieve the desired elements
            return new FilteredElementCollector(doc, view.Id).WherePasses(filter).WhereElementIsNotElementType().ToElements();
        }

        //Get elements by class 
        public static IList<Element> get_elements_of_class(Type elementClass, Document doc)
        {
            // OfClass accepts only types the collector can filter natively, and some API classes
            // cause it to throw.
            return new FilteredElementCollector(doc).OfClass(elementClass).WhereElementIsNotElementType().ToElements();
        }

        /// <summary>
        /// Retrieves the GraphicsStyle associated with a Line Style name.
        /// </summary>
        /// <param name="style_name">The name of the Line Style.</param>
        /// <param name="doc">The Revit document containing the Line Style.</param>
        /// <returns>The GraphicsStyle corresponding to the specified Line Style name.</returns>
        public static GraphicsStyle get_line_style_by_name(string style_name, Document doc)
        {
            // Get the Lines category from the Revit document
            Category linesCategory = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Lines);

            // Get the subcategories of the Lines category
            CategoryNameMap subcategoryMap = linesCategory.SubCategories;

            // If several subcategories share the name, the last match wins, because the loop does
            // not stop on a hit.
            GraphicsStyle style_to_return = null;
            // Iterate over the subcategories to find the one with the specified name
            foreach (Category subcategory in subcategoryMap)
            {
                if (subcategory.Name == style_name)
                {
                    // Get the GraphicsStyle associated with the Line Style
                    style_to_return = subcategory.GetGraphicsStyle(GraphicsStyleType.Projection);
                }
            }
            //if no style found return null
            return style_to_return;
        }

        /// <summary>
        /// Does nothing when a line style of that name already exists, so repeat calls are
        /// harmless.
        /// </summary>
        public static void CreateLineStyle(string linestylename, Document doc)
        {
            if (get_line_style_by_name(linestylename, doc) == null)
            {
                // This opens its own transaction, so it must not be called while another
                // transaction is already open on doc.
                using (Transaction tx1 = new Transaction(doc))
                {
                    tx1.Start("Create LineStyle " + linestylename);
                    Categories cats = doc.Settings.Categories;
                    Category parent_category = cats.get_Item(BuiltInCategory.OST_Lines);
                    Category subcategory = cats.NewSubcategory(parent_category, linestylename);
                    // Regenerate runs before the line weight and colour are set on the new
                    // subcategory.
                    doc.Regenerate();
                    // Weight 1 is the thinnest pen; the colour below is black.
                    subcategory.SetLineWeight(1, GraphicsStyleType.Projection);
                    subcategory.LineColor = new Autodesk.Revit.DB.Color(0, 0, 0);
                    tx1.Commit();
                }
            }
        }

        /// <summary>
        /// Keeps every planar face whose normal is not straight up or straight down, so sloped
        /// faces count as vertical too.
        /// </summary>
        public static IList<PlanarFace> get_vertical_planefaces(FaceArray faces)
        {
            IList<PlanarFace> shapes = new List<PlanarFace>();

            foreach (Face f in faces)
            {
                if (f is PlanarFace)
                {
                    PlanarFace pf = f as PlanarFace;
                    if (pf != null)
                    {
                        // IsAlmostEqualTo uses the API tolerance, so normals that are nearly
                        // vertical are treated as horizontal faces and left out.
                        if (!pf.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ) &&
                           !pf.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ.Negate()))
                            shapes.Add(pf);
                    }
                }
            }

            return shapes;
        }

        /// <summary>
        /// Returns the first face pointing up, or null when none does; faces pointing down are
        /// ignored.
        /// </summary>
        public static PlanarFace get_top_planeface(FaceArray faces)
        {
            PlanarFace return_this = null;
            foreach (Face f in faces)
            {
                if (f is PlanarFace)
                {
                    PlanarFace pf = f as PlanarFace;
                    if (pf != null)
                    {
                        if (pf.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ))
                            return pf;
                    }
                }
            }

            return return_this;
        }

        /// <summary>
        /// Returns true when the view is not a plan, which means the caller should stop; it shows
        /// the dialog itself.
        /// </summary>
        public static System.Boolean check_plan_view(Autodesk.Revit.DB.View active_view)
        {
            System.Boolean result = false;
            if (active_view is Autodesk.Revit.DB.ViewPlan)
            { result = false; }
            else
            {
                result = true;
                TaskDialog.Show("Failure", "Please use this command in a Plan View!");
            }
            return result;
        }

        /// <summary>
        /// Uses the same inverted meaning as check_plan_view: true signals a wrong view type.
        /// </summary>
        public static System.Boolean check_section_view(Autodesk.Revit.DB.View active_view)
        {
            System.Boolean result = false;
            if (active_view is Autodesk.Revit.DB.ViewSection)
            { result = false; }
            else
            {
                result = true;
                TaskDialog.Show("Failure", "Please use this command in a Section View!");
            }
            return result;
        }
    }
}
