// Stand-in for Revit's API (RevitAPI.dll): Revit is the host, a CAD system that is not on this
// machine. It holds only the types and members that the add-in calls, working plainly on a small
// in-memory document; the constructors of the elements are the host's part, used by the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum BuiltInCategory { INVALID = -1, OST_Grids, OST_Viewports, OST_Lines }

    public enum SetComparisonResult { Disjoint, Overlap }

    public enum GraphicsStyleType { Projection }

    public class ElementId
    {
        public static readonly ElementId InvalidElementId = new ElementId(-1);

        public ElementId(int id) { IntegerValue = id; }

        public int IntegerValue { get; }

        public override bool Equals(object obj) => obj is ElementId other && other.IntegerValue == IntegerValue;
        public override int GetHashCode() => IntegerValue;
        public static bool operator ==(ElementId a, ElementId b) => Equals(a, b);
        public static bool operator !=(ElementId a, ElementId b) => !Equals(a, b);
    }

    public class Document
    {
        private readonly List<Element> elements = new List<Element>();

        public Document() { Settings = new Settings(this); }

        public Autodesk.Revit.ApplicationServices.Application Application { get; } = new Autodesk.Revit.ApplicationServices.Application();
        public Settings Settings { get; }
        public bool IsModifiable { get; internal set; }

        public Element GetElement(ElementId id) => elements.Find(e => e.Id == id);

        // Every value is kept current as it changes, so nothing is left to regenerate.
        public void Regenerate() { }

        internal IEnumerable<Element> Elements => elements;

        internal ElementId Add(Element element)
        {
            elements.Add(element);
            return new ElementId(elements.Count);
        }

        internal void CheckModifiable()
        {
            if (!IsModifiable)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document is modified outside of a transaction.");
        }
    }

    public abstract class Element
    {
        protected Element(Document document)
        {
            Id = document.Add(this);
        }

        public ElementId Id { get; }
        public string Name { get; set; }
        // The view that owns a view-specific element, such as a sheet its viewports.
        public ElementId OwnerViewId { get; protected set; } = ElementId.InvalidElementId;

        internal virtual BuiltInCategory BuiltInCategory => BuiltInCategory.INVALID;

        /// <summary>
        /// Revit's MoveElement also moves grids and most other model elements; in this stub the
        /// base throws and only Viewport overrides it.
        /// </summary>
        internal virtual void Move(XYZ translation)
        {
            throw new Autodesk.Revit.Exceptions.ArgumentException("Only viewports can be moved here.");
        }
    }

    public abstract class ElementType : Element
    {
        protected ElementType(Document document) : base(document) { }
    }

    public class Grid : Element
    {
        public Grid(Document document, string name, Curve curve) : base(document)
        {
            Name = name;
            Curve = curve;
        }

        public Curve Curve { get; }

        internal override BuiltInCategory BuiltInCategory => BuiltInCategory.OST_Grids;
    }

    public abstract class View : Element
    {
        private readonly Transform modelToProjection;

        protected View(Document document, string name, Transform modelToProjection) : base(document)
        {
            Name = name;
            this.modelToProjection = modelToProjection ?? Transform.Identity;
        }

        /// <summary>
        /// Always a list of one here; Revit returns one entry per region when a plan's crop region
        /// is split.
        /// </summary>
        public IList<TransformWithBoundary> GetModelToProjectionTransforms()
        {
            return new List<TransformWithBoundary> { new TransformWithBoundary(modelToProjection) };
        }
    }

    public class ViewPlan : View
    {
        public ViewPlan(Document document, string name, Transform modelToProjection = null) : base(document, name, modelToProjection) { }
    }

    public class ViewSection : View
    {
        public ViewSection(Document document, string name) : base(document, name, null) { }
    }

    public class ViewSheet : View
    {
        /// <summary>
        /// The sheet's Name is set to its number here; in Revit a sheet's name and number are
        /// separate values.
        /// </summary>
        public ViewSheet(Document document, string sheetNumber) : base(document, sheetNumber, null)
        {
            SheetNumber = sheetNumber;
        }

        public string SheetNumber { get; }
    }

    public class Viewport : Element
    {
        private Outline box;
        private readonly Transform projectionToSheet;

        /// <summary>
        /// Places the view on the sheet: box is the viewport's outline on the sheet, and
        /// projectionToSheet takes the view's projection to sheet coordinates.
        /// </summary>
        public Viewport(Document document, ElementId sheetId, ElementId viewId, Outline box, Transform projectionToSheet) : base(document)
        {
            OwnerViewId = sheetId;
            ViewId = viewId;
            this.box = box;
            this.projectionToSheet = projectionToSheet;
        }

        public ElementId ViewId { get; }

        public Outline GetBoxOutline() => box;

        public Transform GetProjectionToSheetTransform() => projectionToSheet;

        internal override BuiltInCategory BuiltInCategory => BuiltInCategory.OST_Viewports;

        internal override void Move(XYZ translation)
        {
            box = new Outline(box.MinimumPoint + translation, box.MaximumPoint + translation);
            projectionToSheet.Origin = projectionToSheet.Origin + translation;
        }
    }

    public class XYZ
    {
        public XYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static XYZ BasisZ => new XYZ(0, 0, 1);

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public double GetLength() => Math.Sqrt(X * X + Y * Y + Z * Z);
        public double DistanceTo(XYZ source) => (this - source).GetLength();
        public bool IsAlmostEqualTo(XYZ source) => DistanceTo(source) <= 1e-9;
        public XYZ Normalize() => this * (1 / GetLength());
        public XYZ Negate() => this * -1;

        public static XYZ operator +(XYZ a, XYZ b) => new XYZ(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static XYZ operator -(XYZ a, XYZ b) => new XYZ(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static XYZ operator *(XYZ a, double value) => new XYZ(a.X * value, a.Y * value, a.Z * value);
    }

    public abstract class Curve
    {
        protected Curve(XYZ start, XYZ end)
        {
            Start = start;
            End = end;
        }

        internal XYZ Start { get; }
        internal XYZ End { get; }

        /// <summary>
        /// Two bound straight curves of a plan overlap in one point when they cross in XY; any
        /// other pair, parallel ones too, is disjoint.
        /// </summary>
        public SetComparisonResult Intersect(Curve curve, out IntersectionResultArray resultArray)
        {
            resultArray = new IntersectionResultArray();
            // Only X and Y enter the test, so lines at different heights still cross here, unlike
            // Revit, which intersects in three dimensions; the point found takes its Z from this
            // curve.
            XYZ d = End - Start, e = curve.End - curve.Start, w = curve.Start - Start;
            double cross = d.X * e.Y - d.Y * e.X;
            if (Math.Abs(cross) < 1e-9)
                return SetComparisonResult.Disjoint;
            double t = (w.X * e.Y - w.Y * e.X) / cross, s = (w.X * d.Y - w.Y * d.X) / cross;
            if (t < -1e-9 || t > 1 + 1e-9 || s < -1e-9 || s > 1 + 1e-9)
                return SetComparisonResult.Disjoint;
            resultArray.Results.Add(new IntersectionResult(Start + d * t));
            return SetComparisonResult.Overlap;
        }
    }

    public class Line : Curve
    {
        private Line(XYZ start, XYZ end) : base(start, end) { }

        public XYZ Direction => (End - Start).Normalize();

        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2)
        {
            if (endpoint1.DistanceTo(endpoint2) < Autodesk.Revit.ApplicationServices.Application.ShortCurve)
                throw new Autodesk.Revit.Exceptions.ArgumentException("The curve is too short.");
            return new Line(endpoint1, endpoint2);
        }
    }

    public class IntersectionResult
    {
        internal IntersectionResult(XYZ point) { XYZPoint = point; }

        public XYZ XYZPoint { get; }
    }

    public class IntersectionResultArray
    {
        internal readonly List<IntersectionResult> Results = new List<IntersectionResult>();

        public IntersectionResult this[int index] => Results[index];
    }

    public class Transform
    {
        private Transform() { }

        public static Transform Identity => new Transform { BasisX = new XYZ(1, 0, 0), BasisY = new XYZ(0, 1, 0), BasisZ = XYZ.BasisZ, Origin = new XYZ(0, 0, 0) };

        public XYZ BasisX { get; private set; }
        public XYZ BasisY { get; private set; }
        public XYZ BasisZ { get; private set; }
        public XYZ Origin { get; set; }

        public Transform ScaleBasis(double scale)
        {
            return new Transform { BasisX = BasisX * scale, BasisY = BasisY * scale, BasisZ = BasisZ * scale, Origin = Origin };
        }

        public XYZ OfPoint(XYZ point) => Origin + BasisX * point.X + BasisY * point.Y + BasisZ * point.Z;
    }

    public class TransformWithBoundary
    {
        private readonly Transform transform;

        internal TransformWithBoundary(Transform transform) { this.transform = transform; }

        public Transform GetModelToProjectionTransform() => transform;
    }

    public class Outline
    {
        public Outline(XYZ minimumPoint, XYZ maximumPoint)
        {
            MinimumPoint = minimumPoint;
            MaximumPoint = maximumPoint;
        }

        public XYZ MinimumPoint { get; }
        public XYZ MaximumPoint { get; }
    }

    public abstract class ElementFilter
    {
        internal abstract bool PassesFilter(Element element);
    }

    public class ElementCategoryFilter : ElementFilter
    {
        private readonly BuiltInCategory category;

        public ElementCategoryFilter(BuiltInCategory category) { this.category = category; }

        internal override bool PassesFilter(Element element) => element.BuiltInCategory == category;
    }

    public class FilteredElementCollector
    {
        private IEnumerable<Element> elements;

        public FilteredElementCollector(Document document) { elements = document.Elements; }

        /// <summary>
        /// What a view shows: the elements it owns (a sheet its viewports) and, unless it is a
        /// sheet, every model element.
        /// </summary>
        public FilteredElementCollector(Document document, ElementId viewId) : this(document)
        {
            bool sheet = document.GetElement(viewId) is ViewSheet;
            // No visibility is checked: a plan or section here collects every unowned model
            // element wherever it lies, while Revit's view collector keeps only what the view
            // draws.
            Where(e => e.OwnerViewId == viewId ||
                       (!sheet && e.OwnerViewId == ElementId.InvalidElementId && !(e is View) && !(e is ElementType)));
        }

        public FilteredElementCollector WherePasses(ElementFilter filter) => Where(filter.PassesFilter);
        public FilteredElementCollector OfClass(Type type) => Where(type.IsInstanceOfType);
        public FilteredElementCollector WhereElementIsElementType() => Where(e => e is ElementType);
        public FilteredElementCollector WhereElementIsNotElementType() => Where(e => !(e is ElementType));
        public IList<Element> ToElements() => elements.ToList();

        private FilteredElementCollector Where(Func<Element, bool> passes)
        {
            elements = elements.Where(passes);
            return this;
        }
    }

    public class Transaction : IDisposable
    {
        private readonly Document document;
        private bool started;

        // The name is what Revit shows in its undo list; the stand-in keeps no undo list.
        public Transaction(Document document, string name = null) { this.document = document; }

        /// <summary>
        /// Start and Commit return nothing here, whereas Revit's both return a TransactionStatus;
        /// the name passed to Start is ignored.
        /// </summary>
        public void Start(string name = null)
        {
            if (document.IsModifiable)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("Another transaction is open.");
            document.IsModifiable = started = true;
        }

        public void Commit()
        {
            document.CheckModifiable();
            document.IsModifiable = started = false;
        }

        // Ends a transaction that was not committed; the stand-in does not roll its changes back.
        public void Dispose()
        {
            if (started)
                document.IsModifiable = started = false;
        }
    }

    public static class ElementTransformUtils
    {
        public static void MoveElement(Document document, ElementId elementId, XYZ translation)
        {
            document.CheckModifiable();
            document.GetElement(elementId).Move(translation);
        }
    }

    public class Settings
    {
        internal Settings(Document document) { Categories = new Categories(document); }

        public Categories Categories { get; }
    }

    public class Categories
    {
        private readonly Document document;
        private readonly Dictionary<BuiltInCategory, Category> builtIn = new Dictionary<BuiltInCategory, Category>();

        internal Categories(Document document) { this.document = document; }

        public Category get_Item(BuiltInCategory category)
        {
            if (!builtIn.TryGetValue(category, out Category found))
                builtIn[category] = found = new Category(category.ToString().Substring("OST_".Length));
            return found;
        }

        public Category NewSubcategory(Category parentCategory, string name)
        {
            document.CheckModifiable();
            Category subcategory = new Category(name);
            // A name the parent already holds makes the SortedDictionary throw
            // System.ArgumentException, not the Revit exception type; Revit also refuses
            // subcategories under categories that cannot take them, which this stub never checks.
            parentCategory.SubCategories.Map.Add(name, subcategory);
            return subcategory;
        }
    }

    public class Category
    {
        private readonly Dictionary<GraphicsStyleType, int> lineWeights = new Dictionary<GraphicsStyleType, int>();

        internal Category(string name) { Name = name; }

        public string Name { get; }
        public CategoryNameMap SubCategories { get; } = new CategoryNameMap();
        public Color LineColor { get; set; }

        /// <summary>
        /// A new GraphicsStyle each call, which is no element of the document and has no id; in
        /// Revit a graphics style is an element.
        /// </summary>
        public GraphicsStyle GetGraphicsStyle(GraphicsStyleType type) => new GraphicsStyle(this, type);

        /// <summary>
        /// No range is checked and the weight cannot be read back here; Revit accepts only weights
        /// from 1 to 16.
        /// </summary>
        public void SetLineWeight(int lineWeight, GraphicsStyleType type) { lineWeights[type] = lineWeight; }
    }

    public class CategoryNameMap : IEnumerable
    {
        internal readonly SortedDictionary<string, Category> Map = new SortedDictionary<string, Category>();

        public IEnumerator GetEnumerator() => Map.Values.GetEnumerator();
    }

    public class GraphicsStyle
    {
        internal GraphicsStyle(Category category, GraphicsStyleType type)
        {
            GraphicsStyleCategory = category;
            GraphicsStyleType = type;
        }

        public Category GraphicsStyleCategory { get; }
        public GraphicsStyleType GraphicsStyleType { get; }
    }

    public class Color
    {
        public Color(byte red, byte green, byte blue)
        {
            Red = red;
            Green = green;
            Blue = blue;
        }

        public byte Red { get; }
        public byte Green { get; }
        public byte Blue { get; }
    }

    public abstract class Face { }

    public class PlanarFace : Face
    {
        internal PlanarFace(XYZ faceNormal) { FaceNormal = faceNormal; }

        public XYZ FaceNormal { get; }
    }

    public class FaceArray : IEnumerable
    {
        internal readonly List<Face> Faces = new List<Face>();

        public IEnumerator GetEnumerator() => Faces.GetEnumerator();
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        // 1/32 inch in feet, Revit's internal length unit.
        internal const double ShortCurve = 1.0 / 384;

        internal Application() { }

        public double ShortCurveTolerance => ShortCurve;
    }
}

namespace Autodesk.Revit.Attributes
{
    /// <summary>
    /// Only Manual is declared; Revit also has ReadOnly.
    /// </summary>
    public enum TransactionMode { Manual }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode) { Mode = mode; }

        public TransactionMode Mode { get; }
    }
}

namespace Autodesk.Revit.Exceptions
{
    public class InvalidOperationException : System.InvalidOperationException
    {
        public InvalidOperationException(string message) : base(message) { }
    }

    public class ArgumentException : System.ArgumentException
    {
        public ArgumentException(string message) : base(message) { }
    }
}
