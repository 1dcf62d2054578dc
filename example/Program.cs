// Does the host's part where the host is absent: reads the add-in's manifest, starts the add-in
// with the host's API stand-in, and presses its button "Экспорт в JSON" on a small project.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Rvt2Json.Example
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            // With no argument, the manifest is looked for next to the executable; a relative path
            // given as an argument is resolved against the working directory.
            string manifest = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Rvt2Json.addin");
            // Takes the first AddIn element whose Type is "Application", ignoring any other
            // entries; First throws InvalidOperationException when there is none.
            XElement addIn = XDocument.Load(manifest).Root.Elements("AddIn").First(a => (string)a.Attribute("Type") == "Application");
            // The Assembly path is combined with the manifest's folder; Path.Combine returns an
            // absolute Assembly path unchanged.
            Assembly assembly = Assembly.LoadFrom(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(manifest)), (string)addIn.Element("Assembly")));
            // CreateInstance returns null for a class name it cannot find, and OnStartup below
            // would then throw NullReferenceException.
            IExternalApplication app = (IExternalApplication)assembly.CreateInstance((string)addIn.Element("FullClassName"));

            UIControlledApplication host = new UIControlledApplication();
            // OnStartup must run before the lookup below, since it is what creates the tab and its
            // panels; GetRibbonPanels throws ArgumentException for a tab that was never created.
            app.OnStartup(host);
            // Only push buttons inside pulldown buttons are searched, across every panel of the
            // tab; a push button placed straight on a panel is not found, and First throws if
            // nothing matches.
            PushButton button = host.GetRibbonPanels("Ромашка").SelectMany(p => p.GetItems()).OfType<PulldownButton>()
                .SelectMany(b => b.GetItems()).First(b => b.ItemText == "Экспорт в JSON");
            Console.WriteLine("Кнопка: " + button.ItemText);

            // The command is created from the button's own assembly and class name, not from the
            // manifest.
            IExternalCommand command = (IExternalCommand)Assembly.LoadFrom(button.AssemblyName).CreateInstance(button.ClassName);
            // Only the active UI document is set; everything else in the command data is left
            // empty.
            ExternalCommandData data = new ExternalCommandData
            {
                Application = new UIApplication { ActiveUIDocument = new UIDocument { Document = BuildProject() } }
            };
            // Passed by ref so the command can write an error text back, which is printed next to
            // the result.
            string message = "";
            Result result = command.Execute(data, ref message, new ElementSet());
            Console.WriteLine("Результат: " + result + "; сообщение: " + message);
            // OnShutdown gets the same host object that OnStartup filled.
            app.OnShutdown(host);
        }

        // A project with a 3D view active: two walls of one family and a window, with instance
        // and type parameters; the group "Графика" is one that the export leaves out.
        private static Document BuildProject()
        {
            Document doc = new Document { Title = "Дом" };
            doc.Application.Username = "Иванов";
            // Project information and the view are added first, so they get ids 1 and 2; the types
            // then get 3 and 4, the walls 5 and 6, and the window 7.
            doc.ProjectInformation = doc.Add(new ProjectInfo());
            // ProjectInfo and the view have no Category, so the stub collector leaves them out;
            // the export sees only the two walls and the window.
            doc.ActiveView = doc.Add(new View3D { Name = "{3D}" });
            // Category ids are separate from element ids, so category 1 here is not element 1.
            Category walls = new Category(1, "Стены");
            Category windows = new Category(2, "Окна");

            ElementType wallType = doc.Add(new ElementType { Name = "Стена 200", FamilyName = "Базовая стена", Category = walls });
            // Type parameters sit on the ElementType; a wall reaches them only through its TypeId.
            wallType.Parameters.Insert(new Parameter(new Definition("Толщина", BuiltInParameterGroup.Construction, ParameterType.Length), StorageType.Double, 200.0, UnitTypeId.Millimeters));
            ElementType windowType = doc.Add(new ElementType { Name = "900x1200", FamilyName = "Окно одностворчатое", Category = windows });
            windowType.Parameters.Insert(new Parameter(new Definition("Ширина", BuiltInParameterGroup.Dimensions, ParameterType.Length), StorageType.Double, 900.0, UnitTypeId.Millimeters));

            foreach (double length in new[] { 5000.0, 3200.0 })
            {
                Element wall = doc.Add(new Element { Name = "Стена 200", Category = walls, TypeId = wallType.Id });
                wall.Parameters.Insert(new Parameter(new Definition("Длина", BuiltInParameterGroup.Dimensions, ParameterType.Length), StorageType.Double, length, UnitTypeId.Millimeters));
                // A YesNo value is stored as an Integer, where 1 means yes.
                wall.Parameters.Insert(new Parameter(new Definition("Видимость", BuiltInParameterGroup.Graphics, ParameterType.YesNo), StorageType.Integer, 1));
            }
            Element window = doc.Add(new Element { Name = "900x1200", Category = windows, TypeId = windowType.Id });
            // A String parameter with no unit, so GetUnitTypeId on it would throw.
            window.Parameters.Insert(new Parameter(new Definition("Комментарии", BuiltInParameterGroup.IdentityData, ParameterType.Text), StorageType.String, "Кухня"));
            return doc;
        }
    }
}
