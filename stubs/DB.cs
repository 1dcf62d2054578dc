// A stand-in for the CAD host's API: the document, its elements and the element collector.
// Elements are put into a document with Document.Add, which gives them their ids.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        public string Username { get; set; }
    }
}

namespace Autodesk.Revit.DB
{
    public class ElementSet
    {
    }

    public class ElementId
    {
        public static readonly ElementId InvalidElementId = new ElementId(-1);

        public ElementId(int id)
        {
            IntegerValue = id;
        }

        public int IntegerValue { get; }

        public override bool Equals(object obj)
        {
            return obj is ElementId other && other.IntegerValue == IntegerValue;
        }

        public override int GetHashCode()
        {
            return IntegerValue;
        }

        public static bool operator ==(ElementId a, ElementId b)
        {
            return Equals(a, b);
        }

        public static bool operator !=(ElementId a, ElementId b)
        {
            return !Equals(a, b);
        }
    }

    public class Document
    {
        private readonly List<Element> elements = new List<Element>();

        public string PathName { get; set; } = "";

        public string Title { get; set; }

        public Application Application { get; } = new Application();

        public Family OwnerFamily { get; set; }

        public View ActiveView { get; set; }

        public ProjectInfo ProjectInformation { get; set; }

        public FamilyManager FamilyManager { get; set; }

        internal IEnumerable<Element> Elements => elements;

        public T Add<T>(T element) where T : Element
        {
            element.Id = new ElementId(elements.Count + 1);
            element.Document = this;
            elements.Add(element);
            return element;
        }

        public Element GetElement(ElementId id)
        {
            return elements.FirstOrDefault(e => e.Id == id);
        }
    }

    public class Element
    {
        public Element()
        {
            Parameters = new ParameterSet(this);
        }

        public ElementId Id { get; internal set; }

        /// <summary>
        /// Each object gets a new random GUID here, while Revit's UniqueId is a GUID followed by a
        /// dash and the element id in eight hex digits, kept across sessions.
        /// </summary>
        public string UniqueId { get; } = Guid.NewGuid().ToString();

        public string Name { get; set; } = "";

        public Category Category { get; set; }

        public Document Document { get; internal set; }

        public ParameterSet Parameters { get; }

        public ElementId TypeId { get; set; } = ElementId.InvalidElementId;

        public ElementId GetTypeId()
        {
            return TypeId;
        }

        public Parameter get_Parameter(BuiltInParameter parameterId)
        {
            return Parameters.FirstOrDefault(p => (p.Definition as InternalDefinition)?.BuiltInParameter == parameterId);
        }
    }

    public class ElementType : Element
    {
        public string FamilyName { get; set; }
    }

    public class View : Element
    {
    }

    public class View3D : View
    {
    }

    public class Family : Element
    {
    }

    public class ProjectInfo : Element
    {
    }

    public class Category
    {
        public Category(int id, string name)
        {
            Id = new ElementId(id);
            Name = name;
        }

        public string Name { get; }

        public ElementId Id { get; }

        public static Category GetCategory(Document doc, ElementId categoryId)
        {
            // Only finds a category that some element in the document carries, so an unused
            // category gives null here; Revit looks it up in the document's own category list.
            return doc.Elements.Select(e => e.Category).FirstOrDefault(c => c != null && c.Id == categoryId);
        }
    }

    /// <summary>
    /// Collects the elements shown in a view: in this stand-in every element with a category is
    /// shown in every view.
    /// </summary>
    public class FilteredElementCollector : IEnumerable<Element>
    {
        private readonly IEnumerable<Element> elements;

        public FilteredElementCollector(Document document, ElementId viewId)
        {
            elements = document.Elements.Where(e => e.Category != null);
        }

        private FilteredElementCollector(IEnumerable<Element> elements)
        {
            this.elements = elements;
        }

        public FilteredElementCollector WhereElementIsNotElementType()
        {
            return new FilteredElementCollector(elements.Where(e => !(e is ElementType)));
        }

        public IEnumerator<Element> GetEnumerator()
        {
            return elements.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
