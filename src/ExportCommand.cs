/*
 * Exports the elements of the active 3D view to a JSON file. ExportCommand checks the view and
 * records an element count for the options window. It then asks for export options and a target
 * path. It hands the dialog, view, document, flags and a freshly fetched element list to a
 * progress window. JsonContext is a Revit export context whose traversal callbacks only let the
 * walk proceed; its Finish queries the view's elements itself, groups them by category and then by
 * family name, and serializes the result to the file named at construction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Newtonsoft.Json;
using Rvt2Json.App.Methods.Revit;
using Rvt2Json.App.Models;
using Rvt2Json.App.UI.View;

namespace Rvt2Json.App
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class ExportCommand : IExternalCommand
    {

        public Result Execute(ExternalCommandData commandData,
            ref string message, ElementSet elements)
        {
            UIDocument uiDoc = commandData.Application.ActiveUIDocument;
            Document doc = uiDoc.Document;
            // An unsaved document has an empty PathName, so its Title is used; otherwise the name
            // comes from the file, e.g. a path ending in House.rvt gives House.
            string projectTitle = string.IsNullOrEmpty(doc.PathName) ? doc.Title : Path.GetFileNameWithoutExtension(doc.PathName);
           
            string uniqfilename = ProgressBarForm.ClearFileName(projectTitle, doc.Application.Username);
            // isRvt is true when the document has no owner family; it is passed along with the
            // option flags to the progress window.
            bool isRvt = doc.OwnerFamily == null;
            View view = doc.ActiveView;

            // Only a 3D view is accepted; any other view shows a warning asking to switch to a 3D
            // view and returns Cancelled.
            if (view is View3D)
            {
                // The static count is set before the options window is created; the element list
                // is queried again after both dialogs, so the count and the exported list come
                // from separate queries.
                ConfigWnd.ElemCountAll = ElemMethods.GetAllTheElements(doc, view).Count;
                ConfigWnd wnd = new ConfigWnd();
                wnd.ShowDialog();
                // DialogResult is a nullable bool; null or false, like cancelling the save dialog
                // below, ends the command without exporting yet still returns Succeeded.
                if (wnd.DialogResult == true)
                {
                    bool instChecked = wnd.InstanceChecked;
                    bool typeChecked = wnd.TypeChecked;

                    // The default name is the string built from the title and the user name plus
                    // .json; AddExtension appends .json when the user leaves it off.
                    System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog()
                    {
                        Filter = "Json Файл(*.json)|*.json",
                        FilterIndex = 1,
                        RestoreDirectory = true,
                        FileName = uniqfilename + ".json",
                        AddExtension = true
                    };

                    if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        List<Element> elems = ElemMethods.GetAllTheElements(doc, view);
                        // The dialog object itself, not only its path, is handed over together
                        // with the view, document, flags and elements.
                        ProgressBarForm progressWnd = new ProgressBarForm(dialog, view, doc, isRvt, instChecked, typeChecked,  
                            elems);
                        progressWnd.ShowDialog();
                    }
                }
            }
            else
            {
                TaskDialog.Show("Предупреждение", "Переключись на 3D Вид");
                return Result.Cancelled;
            }
            
            return Result.Succeeded;
        }
    }
    
    /// <summary>
    /// All output is produced in Finish; the filename and the isrvt, instancechecked and
    /// typechecked flags are fixed at construction and forwarded to Utils.GetElemModelList for each
    /// element.
    /// </summary>
    internal class JsonContext : IExportContext
    {

        private Document doc;
        private readonly string filename;
        private readonly bool isrvt;
        private readonly bool instancechecked;
        private readonly bool typechecked;
        /// <summary>
        /// container holds the object graph serialized in Finish; currentobject is the root
        /// assigned to it there.
        /// </summary>
        JsonThreeModel container;
        ObjModel currentobject;
        public JsonContext(Document doc, string filename, bool isrvt,bool instancechecked,bool typechecked)
        {

            this.doc = doc;
            this.filename = filename;
            this.isrvt = isrvt;
            this.instancechecked = instancechecked;
            this.typechecked = typechecked;
            container = new JsonThreeModel();
        }

        public bool Start()
        {
            // Start rebuilds the container, discarding the one made in the constructor, and names
            // its root after the active view; Finish later replaces this root with another.
            container = new JsonThreeModel();
            container.obj = new ObjModel()
            {
                externalId = doc.ActiveView.UniqueId,
                name = "BIM " + doc.Title
            };
            return true;
        }

        public void Finish()
        {
            // Any exception in grouping, serialization or writing is shown in a message box with
            // its stack trace; since the file is written last, a failure before that leaves no
            // file.
            try
            {
                // The elements are queried here rather than collected from the traversal
                // callbacks, which record nothing.
                var catElems = ElemMethods.GetAllTheElements(doc, doc.ActiveView);
                List<CategoryModel> cats = new List<CategoryModel>();
                for (int i = 0; i < catElems.Count; i++)
                    {
                        Element elem = catElems[i];
                        // Elements without a category, or whose category cannot be resolved, are
                        // skipped.
                        if (elem.Category != null)
                        {
                            Category elCategory = Category.GetCategory(doc, elem.Category.Id);
                            if (elCategory != null) {
                            string categoryName = elCategory.Name;
                            CategoryModel existingCategory = cats.Where(x => x.category == categoryName).FirstOrDefault();
                            ElementId elemTypeId = elem.GetTypeId();
                            // A category name not yet seen starts a new CategoryModel holding one
                            // TypeModel named after the element type's family. An element without
                            // a valid type id falls to the else branch, where it is skipped too.
                            if (existingCategory == null && elemTypeId != ElementId.InvalidElementId)
                            {
                                ElementType type = doc.GetElement(elemTypeId) as ElementType;
                                string name = type.FamilyName;

                                List<TypeModel> typeModelList = new List<TypeModel>();
                                typeModelList.Add(new TypeModel
                                {
                                    name = name,
                                    elements = Utils.GetElemModelList(isrvt, instancechecked, typechecked, elem)                                   
                                });

                                CategoryModel categoryModel = new CategoryModel
                                {
                                    category = categoryName,
                                    types = typeModelList,
                                };
                                cats.Add(categoryModel);
                            }
                            else
                            {
                                // For a known category, elements are grouped by family name within
                                // it. Example: families A (Walls), B (Doors), C (Walls) give
                                // [Walls{A}], then [Walls, Doors{B}]; then C is added to the Walls
                                // list, the first category holding a type named C (Walls) is
                                // removed and a new Walls entry is appended, giving [Doors,
                                // Walls{A, C}].
                                List<TypeModel> exTypeModelList = existingCategory?.types;

                                if (exTypeModelList != null && elemTypeId != ElementId.InvalidElementId)
                                {
                                    ElementType type = doc.GetElement(elemTypeId) as ElementType;
                                    string typeName = type.FamilyName;
                                    TypeModel existtypeModel = exTypeModelList.Where(x => x.name == typeName).FirstOrDefault();
                                    List<ElemModel> elementModelList = Utils.GetElemModelList(isrvt, instancechecked, typechecked, elem);
                                    // An element of a family already listed joins that entry; a
                                    // new family gets an entry of its own.
                                    if (existtypeModel != null)
                                    {
                                        existtypeModel.elements.AddRange(elementModelList);
                                    }
                                    else
                                    {
                                        exTypeModelList.Add(new TypeModel
                                        {
                                            name = typeName,
                                            elements = elementModelList

                                        });
                                        CategoryModel removingmodel = (from category in cats from typeModel in category.types where typeModel.name == typeName select category).FirstOrDefault();
                                        if (removingmodel != null) cats.Remove(removingmodel);
                                        // The replacement CategoryModel reuses exTypeModelList, so
                                        // the moved category keeps all its earlier types.
                                        CategoryModel categoryModel = new CategoryModel
                                        {
                                            category = categoryName,
                                            types = exTypeModelList,
                                        };
                                        cats.Add(categoryModel);
                                    }
                                }
                            }
                            }
                        }
                    }

                // The root is keyed by the project information element's UniqueId and named with
                // the plain document title, without the prefix used in Start.
                currentobject = new ObjModel
                {
                    externalId = doc.ProjectInformation.UniqueId,
                    name = doc.Title
                };

                container.obj = currentobject;
                container.obj.cats = cats;
              
                // Serialization ignores reference loops, writes no indentation and omits
                // null-valued properties, so unset fields do not appear in the file.
                JsonSerializerSettings jsSettings = new JsonSerializerSettings
                {

                    ReferenceLoopHandling = ReferenceLoopHandling.Ignore, 
                    Formatting = Formatting.None,
                    NullValueHandling = NullValueHandling.Ignore
                };
                string json = JsonConvert.SerializeObject(container, jsSettings);
                // WriteAllText creates the chosen file or overwrites an existing one.
                File.WriteAllText(filename, json);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message + ex.StackTrace);
            }
        }
        public RenderNodeAction OnViewBegin(ViewNode node)
        {
            // Sets the level of detail for the traversal; no callback here collects geometry, so
            // it does not change the JSON written by Finish.
            node.LevelOfDetail = 5;
            return RenderNodeAction.Proceed;
        }

        public bool IsCanceled()
        {
            
            // Always false, so the export cannot be stopped through this context.
            return false;
        }

        public RenderNodeAction OnElementBegin(ElementId elementId)
        {
            // The remaining callbacks either return Proceed, so traversal continues into every
            // element, face, instance and link, or do nothing.
            return RenderNodeAction.Proceed;
        }

        public void OnElementEnd(ElementId elementId)
        {

        }
        public RenderNodeAction OnFaceBegin(FaceNode node)
        {
            return RenderNodeAction.Proceed;
        }

        public void OnFaceEnd(FaceNode node)
        {
        }

        public RenderNodeAction OnInstanceBegin(InstanceNode node)
        {
            return RenderNodeAction.Proceed;
        }

        public void OnInstanceEnd(InstanceNode node)
        {
            
        }

        public void OnLight(LightNode node)
        {
        }

        public RenderNodeAction OnLinkBegin(LinkNode node)
        {
            return RenderNodeAction.Proceed;
        }

        public void OnLinkEnd(LinkNode node)
        {
        }

        public void OnMaterial(MaterialNode node)
        {

        }

        public void OnPolymesh(PolymeshTopology node)
        {
        }

        public void OnRPC(RPCNode node)
        {
        }

        public void OnViewEnd(ElementId elementId)
        {
            
        }
    }
}
