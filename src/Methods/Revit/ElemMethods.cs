using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Rvt2Json.App.Methods.Revit
{
    public static class ElemMethods
    {
        /// <summary>
        /// The elements of the view, element types left out.
        /// </summary>
        public static List<Element> GetAllTheElements(Document doc, View view)
        {
            return new FilteredElementCollector(doc, view.Id).WhereElementIsNotElementType().ToList();
        }
    }
}
