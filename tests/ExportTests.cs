/*
 * Tests the export helpers in Utils and ProgressBarForm against the stub document model. Each test
 * builds its elements in the instance's own Document through Document.Add, so ids count up from 1.
 * The tests then check the resulting dictionaries and names exactly. Going by the expected values,
 * the first flag of the Utils calls selects project (true) or family document (false), and the
 * next two select instance and type parameters.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Rvt2Json.App;
using Rvt2Json.App.Models;
using Rvt2Json.App.UI.View;
using Xunit;

namespace Rvt2Json.Tests
{
    public class ExportTests
    {
        private static readonly Category walls = new Category(1, "Стены");
        private static readonly ForgeTypeId mm = UnitTypeId.Millimeters;
        /// <summary>
        /// xUnit makes a new class instance for each test, so every test starts with an empty
        /// document.
        /// </summary>
        private readonly Document doc = new Document { Title = "Дом" };

        /// <summary>
        /// The ParameterType defaults to Invalid and there is no unit, so a value built without
        /// both gets no unit suffix.
        /// </summary>
        private static Parameter Param(string name, BuiltInParameterGroup group, StorageType storage, object value, ParameterType type = ParameterType.Invalid, ForgeTypeId unit = null)
        {
            return new Parameter(new Definition(name, group, type), storage, value, unit);
        }

        // A wall of family "Базовая стена" whose type holds the given parameters.
        private Element Wall(params Parameter[] typeParameters)
        {
            // Each call adds a new type and then its element, so the first call in a test gives
            // ids 1 and 2.
            ElementType type = doc.Add(new ElementType { Name = "Стена 200", FamilyName = "Базовая стена", Category = walls });
            foreach (Parameter p in typeParameters)
                type.Parameters.Insert(p);
            return doc.Add(new Element { Name = "Стена 200", Category = walls, TypeId = type.Id });
        }

        [Fact]
        public void ExportsAProjectElementWithItsParametersByGroup()
        {
            Element wall = Wall(
                Param("Толщина", BuiltInParameterGroup.Dimensions, StorageType.Double, 200.0, ParameterType.Length, mm),
                Param("Комментарии", BuiltInParameterGroup.IdentityData, StorageType.String, "тип"),
                Param("Цвет", BuiltInParameterGroup.Graphics, StorageType.String, "серый"));
            wall.Parameters.Insert(Param("Длина", BuiltInParameterGroup.Dimensions, StorageType.Double, 5000.0, ParameterType.Length, mm));
            wall.Parameters.Insert(Param("Комментарии", BuiltInParameterGroup.IdentityData, StorageType.String, "экземпляр"));

            ElemModel record = Assert.Single(Utils.GetElemModelList(true, true, true, wall));

            Assert.Equal(wall.UniqueId, record.externalId);
            Assert.Equal("Базовая стена (" + wall.Id.IntegerValue + ")", record.name);
            // The Graphics group (Цвет) is dropped, and the instance value "экземпляр" is the one
            // kept where type and instance share a key. Length values in millimetres get " mm"
            // appended, so 5000.0 shows as "5000 mm".
            Assert.Equal(new Dictionary<string, Dictionary<string, string>>
            {
                ["Размеры"] = new Dictionary<string, string> { ["Длина"] = "5000 mm", ["Толщина"] = "200 mm" },
                ["Идентификация"] = new Dictionary<string, string> { ["Комментарии"] = "экземпляр" }
            }, record.elements);
        }

        [Fact]
        public void FlagsChooseInstanceOrTypeParameters()
        {
            Element wall = Wall(Param("Толщина", BuiltInParameterGroup.Dimensions, StorageType.Double, 200.0, ParameterType.Length, mm));
            wall.Parameters.Insert(Param("Длина", BuiltInParameterGroup.Dimensions, StorageType.Double, 5000.0, ParameterType.Length, mm));
            Element untyped = doc.Add(new Element { Category = walls });
            untyped.Parameters.Insert(Param("Длина", BuiltInParameterGroup.Dimensions, StorageType.Double, 10.0, ParameterType.Length, mm));

            // (true, true, false) keeps only the wall's own Длина, and (true, false, true) keeps
            // only its type's Толщина.
            Assert.Equal(new[] { "Длина" }, Utils.GetDictProperties(true, true, false, wall)["Размеры"].Keys);
            Assert.Equal(new[] { "Толщина" }, Utils.GetDictProperties(true, false, true, wall)["Размеры"].Keys);
            // With both flags off, the result has no group keys at all.
            Assert.Empty(Utils.GetDictProperties(true, false, false, wall));
            // An element without a type keeps its instance parameters, but asking only for type
            // parameters gives it nothing.
            Assert.Equal(new[] { "Длина" }, Utils.GetDictProperties(true, true, true, untyped)["Размеры"].Keys);
            Assert.Empty(Utils.GetDictProperties(true, false, true, untyped));
        }

        [Fact]
        public void ValuesAreWrittenAsTheUiShowsThem()
        {
            // This element has no category or type and serves only as the target of the ElementId
            // parameter.
            Element level = doc.Add(new Element { Name = "Уровень 1" });
            Element wall = Wall();
            // A YesNo integer is written as "true" or "false", not as 1 or 0.
            wall.Parameters.Insert(Param("Несущая", BuiltInParameterGroup.Data, StorageType.Integer, 1, ParameterType.YesNo));
            wall.Parameters.Insert(Param("Скрыта", BuiltInParameterGroup.Data, StorageType.Integer, 0, ParameterType.YesNo));
            wall.Parameters.Insert(Param("Этажей", BuiltInParameterGroup.Data, StorageType.Integer, 3, ParameterType.Integer));
            wall.Parameters.Insert(Param("Длина", BuiltInParameterGroup.Data, StorageType.Double, 5000.0, ParameterType.Length, mm));
            // A Length in metres gives a bare "2.5", so the " mm" suffix needs both a Length type
            // and the millimetre unit.
            wall.Parameters.Insert(Param("Отметка", BuiltInParameterGroup.Data, StorageType.Double, 2.5, ParameterType.Length, new ForgeTypeId("meters")));
            // A millimetre unit with ParameterType.Invalid also gives a bare "1.5".
            wall.Parameters.Insert(Param("WFU", BuiltInParameterGroup.Data, StorageType.Double, 1.5, ParameterType.Invalid, mm));
            // An ElementId value is written as the name of the element it points to.
            wall.Parameters.Insert(Param("Уровень", BuiltInParameterGroup.Data, StorageType.ElementId, level.Id));

            Assert.Equal(new Dictionary<string, string>
            {
                ["Несущая"] = "true", ["Скрыта"] = "false", ["Этажей"] = "3", ["Длина"] = "5000 mm",
                ["Отметка"] = "2.5", ["WFU"] = "1.5", ["Уровень"] = "Уровень 1"
            }, Utils.GetDictProperties(true, true, false, wall)["Данные"]);
        }

        [Fact]
        public void FamilyDocumentKeysEachTypesParametersByTypeName()
        {
            // Setting FamilyManager makes this a family document: values come from its
            // FamilyTypes, not from the element's own parameters.
            Document family = new Document { Title = "Окно", FamilyManager = new FamilyManager() };
            FamilyParameter width = new FamilyParameter(new Definition("Ширина", BuiltInParameterGroup.Dimensions, ParameterType.Length), StorageType.Double, true, mm);
            FamilyParameter height = new FamilyParameter(new Definition("Высота", BuiltInParameterGroup.Dimensions, ParameterType.Length), StorageType.Double, false, mm);
            FamilyParameter material = new FamilyParameter(new Definition("Материал", BuiltInParameterGroup.Materials, ParameterType.Invalid), StorageType.ElementId, false);
            family.FamilyManager.Parameters.AddRange(new[] { width, height, material });
            foreach (string name in new[] { "600x900", "900x1200" })
            {
                FamilyType type = new FamilyType(name);
                // "600x900" splits into a width of 600 and a height of 900.
                type.Set(width, double.Parse(name.Split('x')[0]));
                type.Set(height, double.Parse(name.Split('x')[1]));
                type.Set(material, new ElementId(1));
                family.FamilyManager.Types.Add(type);
            }
            Element elem = family.Add(new Element { Name = "Окно" });

            // Keys are the type name, a dash and the parameter name. A type parameter (IsInstance
            // false) has a space after the dash, so "600x900- Высота" sits beside
            // "600x900-Ширина". The Material ElementId gets no document in the stub's
            // FamilyType.AsValueString, which yields null, and the export writes "".
            Assert.Equal(new Dictionary<string, Dictionary<string, string>>
            {
                ["Размеры"] = new Dictionary<string, string>
                {
                    ["600x900-Ширина"] = "600 mm", ["600x900- Высота"] = "900 mm",
                    ["900x1200-Ширина"] = "900 mm", ["900x1200- Высота"] = "1200 mm"
                },
                ["Материалы и отделка"] = new Dictionary<string, string> { ["600x900- Материал"] = "", ["900x1200- Материал"] = "" }
            }, Utils.GetDictProperties(false, true, true, elem));
            // Instance only gives just the Ширина keys; the next line, with types only, gives just
            // Высота.
            Assert.Equal(new[] { "600x900-Ширина", "900x1200-Ширина" }, Utils.GetDictProperties(false, true, false, elem)["Размеры"].Keys);
            Assert.Equal(new[] { "600x900- Высота", "900x1200- Высота" }, Utils.GetDictProperties(false, false, true, elem)["Размеры"].Keys);
        }

        [Fact]
        public void NamesInAProjectAndInAFamilyDocument()
        {
            Element wall = Wall();
            Element untyped = doc.Add(new Element { Name = "Линия ", Category = walls });

            // In a project, the name is the type's family name followed by " (id)"; an element
            // without a type gives an empty family name, so only " (id)" is left.
            Assert.Equal("Базовая стена (" + wall.Id.IntegerValue + ")", Utils.getElemNameByType(wall, true));
            Assert.Equal(" (" + untyped.Id.IntegerValue + ")", Utils.getElemNameByType(untyped, true));
            // The description is the category, type name and element name joined by spaces, then
            // "(id)". The empty type name leaves two spaces, and the trailing space of "Линия " is
            // trimmed.
            Assert.Equal("Стены Стена 200 Стена 200(" + wall.Id.IntegerValue + ")", Utils.GetDescription4Element(wall, true));
            Assert.Equal("Стены  Линия(" + untyped.Id.IntegerValue + ")", Utils.GetDescription4Element(untyped, true));
            // In a family document, both helpers give just the trimmed element name.
            Assert.Equal("Линия", Utils.getElemNameByType(untyped, false));
            Assert.Equal("Линия", Utils.GetDescription4Element(untyped, false));
            // A null element gives "<null>" rather than throwing.
            Assert.Equal("<null>", Utils.getElemNameByType(null, true));
        }

        [Fact]
        public void ClearFileNameDropsWhatAFileNameCannotHold()
        {
            // ':', '/', '<', '?', '>', '\', '*', '|' and '"' are dropped, while ordinary spaces
            // stay.
            Assert.Equal("Дом этап 12_DOMAINИванов", ProgressBarForm.ClearFileName("Дом: этап 1/2<?>", "DOMAIN\\Иванов*|\""));
        }
    }
}
