/*
 * Turns a Revit element's parameters into a two-level map: parameter group label, then parameter
 * name and display value. The map is exported as ElemModel records. GetElemModelList pairs the
 * element's UniqueId and a name from getElemNameByType with the map built by GetDictProperties.
 * For a project element, GetDictProperties reads instance and/or type parameters through two
 * helpers that fill one shared dictionary in place. For a family document, it crosses every family
 * type with every family parameter via the FamilyManager. Only parameters whose group label passes
 * checkGroupParamName are kept, and getVal or getValFamParam format the values, adding a unit
 * suffix to some doubles.
 */
using Autodesk.Revit.DB;
using Rvt2Json.App.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rvt2Json.App
{
    public static class Utils
    {
        /// <summary>
        /// isrvt selects the project-element path over the family-document path, and the two flags
        /// pick instance and/or type parameters. The result is keyed by group label, then by
        /// parameter name, and is empty when isrvt is true and both flags are false.
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> GetDictProperties(bool isrvt, bool instancechecked, bool typechecked, Element elem)
        {
            Dictionary<string, Dictionary<string, string>> final = new Dictionary<string, Dictionary<string, string>>();
            var doc = elem.Document;

            if (isrvt)
            {
                // result is handed to the helpers as a name filter, but nothing is added to it, so
                // their name lookup never excludes a parameter.
                var result = new List<Parameter>();

                if (instancechecked && typechecked)
                {
                    var plist = elem.Parameters;
                    // Instance parameters go in first. When a type parameter has the same name in
                    // the same group, the ContainsKey check in the type helper keeps the instance
                    // value.
                    getListIdentityPropertyWhenCheckInstance(result, plist, ref final);

                    var typeId = elem.GetTypeId();
                    // An element with no type reports InvalidElementId and contributes instance
                    // parameters only.
                    if (typeId != ElementId.InvalidElementId)
                    {
                        var etype = doc.GetElement(typeId) as ElementType;
                        var etplist = etype.Parameters;
                        getListIdentityPropertyWhenCheckType(result, etplist, ref final);
                    }
                }

                if (instancechecked && !typechecked)
                {
                    var plist = elem.Parameters;
                    getListIdentityPropertyWhenCheckInstance(result, plist, ref final);
                }

                if (!instancechecked && typechecked)
                {
                    var typeId = elem.GetTypeId();
                    if (typeId != ElementId.InvalidElementId)
                    {
                        var etype = doc.GetElement(typeId) as ElementType;
                        var etplist = etype.Parameters;
                        getListIdentityPropertyWhenCheckType(result, etplist, ref final);
                    }
                }
            }
            else
            {
                List<FamilyParameter> pList = new List<FamilyParameter>();
                FamilyManager famMgr = elem.Document.FamilyManager;
                FamilyTypeSet famTypes = famMgr.Types;
                FamilyParameterSet famParams = famMgr.Parameters;

                // Each parameter yields one entry per family type. The entries are told apart by
                // the type-name prefix in the key, so per-type values sit side by side in the same
                // group.
                foreach (FamilyType ft in famTypes)
                {
                    foreach (FamilyParameter p in famParams)
                    {
                        Dictionary<string, string> dict = new Dictionary<string, string>();

                        // When both flags or neither flag is set, neither filter applies and every
                        // family parameter is read. The project path, by contrast, returns nothing
                        // when both flags are false.
                        if (instancechecked && !typechecked)
                        {
                            if (!p.IsInstance) { continue; }
                        }
                        if (!instancechecked && typechecked)
                        {
                            if (p.IsInstance) { continue; }
                        }
                        // pList is never filled, so this check passes every parameter.
                        if (pList.FirstOrDefault(x => x.Definition.Name == p.Definition.Name) == null)
                        {
                            string nameParamGroup = LabelUtils.GetLabelFor(p.Definition.ParameterGroup);
                            bool isContaint = checkGroupParamName(nameParamGroup);

                            if (isContaint)
                            {
                                // A default KeyValuePair has a null Key, so a null Key here means
                                // the group label is not yet in final.
                                if (final.Where(property => property.Key == nameParamGroup).FirstOrDefault().Key == null)
                                {
                                    // The key is the type name plus a dash, then the parameter
                                    // name, with an extra space for type parameters. For a type
                                    // named 600x900, this gives 600x900-Mark for an instance
                                    // parameter and 600x900- Width for a type parameter. A blank
                                    // type name drops the prefix.
                                    string nameFT = string.IsNullOrWhiteSpace(ft.Name) ? "" : ft.Name + "-";
                                    string nameParam = p.IsInstance ? nameFT + p.Definition.Name : nameFT + " " + p.Definition.Name;
                                    string valParam = getValFamParam(p, ft);

                                    // dict was created for this parameter and is still empty, so
                                    // the check passes and the new group starts with this single
                                    // entry.
                                    if (!dict.ContainsKey(nameParam))
                                    {
                                        dict.Add(nameParam, valParam);
                                        final.Add(nameParamGroup, dict);
                                    }
                                }
                                else
                                {
                                    string nameFT = string.IsNullOrWhiteSpace(ft.Name) ? "" : ft.Name + "-";
                                    string nameParam = p.IsInstance ? nameFT + p.Definition.Name : nameFT + " " + p.Definition.Name;
                                    string valParam = getValFamParam(p, ft);
                                    var group = final.Where(x => x.Key == nameParamGroup).FirstOrDefault();
                                    if (group.Key != null)
                                    {
                                        // A key already present in the group keeps its first
                                        // value, and later ones are dropped.
                                        if (!group.Value.ContainsKey(nameParam))
                                        {
                                            group.Value.Add(nameParam, valParam);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return final;
        }

        /// <summary>
        /// Adds type parameters to listParams in place. For an allowed group, it first makes sure
        /// the group exists, creating it empty if needed, then adds the name and value unless that
        /// name is already present. This leaves instance values added earlier untouched.
        /// </summary>
        private static void getListIdentityPropertyWhenCheckType(List<Parameter> result, ParameterSet etplist, ref Dictionary<string, Dictionary<string, string>> listParams)
        {
            foreach (Parameter et in etplist)
            {
                Dictionary<string, string> dict = new Dictionary<string, string>();

                string nameParamGroup = LabelUtils.GetLabelFor(et.Definition.ParameterGroup);
                bool isContaint = checkGroupParamName(nameParamGroup);

                if (isContaint)
                {
                    if (result.FirstOrDefault(x => x.Definition.Name == et.Definition.Name) == null)
                    {
                        if (listParams.Where(property => property.Key == nameParamGroup).FirstOrDefault().Key == null)
                        {
                            string nameParam = et.Definition.Name ?? "";

                            // dict is fresh and empty, so this always registers it as the new,
                            // empty group. The entry itself is added by the lookup below, which
                            // now finds the group.
                            if (!dict.ContainsKey(nameParam))
                            {
                                listParams.Add(nameParamGroup, dict);
                            }
                        }

                        // A null definition name becomes an empty-string key.
                        string nameTypeParam = et.Definition.Name ?? "";
                        string valTypeParam = getVal(et);
                        var group = listParams.Where(x => x.Key == nameParamGroup).FirstOrDefault();
                        if (group.Key != null)
                        {
                            if (!group.Value.ContainsKey(nameTypeParam))
                            {
                                group.Value.Add(nameTypeParam, valTypeParam);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Instance counterpart of the type helper. A missing group is created with the current
        /// parameter already inside; otherwise the parameter is added unless its name is taken, so
        /// the first value seen for a name wins.
        /// </summary>
        private static void getListIdentityPropertyWhenCheckInstance(List<Parameter> result, ParameterSet plist, ref Dictionary<string, Dictionary<string, string>> listParams)
        {
            foreach (Parameter p in plist)
            {
                Dictionary<string, string> dict = new Dictionary<string, string>();
                if (result.FirstOrDefault(x => x.Definition.Name == p.Definition.Name) == null)
                {
                    string nameParamGroup = LabelUtils.GetLabelFor(p.Definition.ParameterGroup);
                    bool isContaint = checkGroupParamName(nameParamGroup);

                    if (isContaint)
                    {

                        if (listParams.Where(property => property.Key == nameParamGroup).FirstOrDefault().Key == null)
                        {
                            string nameParam = p.Definition.Name;
                            string valParam = getVal(p);
                            dict.Add(nameParam, valParam);
                            listParams.Add(nameParamGroup, dict);
                        }
                        else
                        {
                            string nameParam = p.Definition.Name;
                            string valParam = getVal(p);
                            var group = listParams.Where(x => x.Key == nameParamGroup).FirstOrDefault();
                            if (group.Key != null)
                            {
                                if (!group.Value.ContainsKey(nameParam))
                                {
                                    group.Value.Add(nameParam, valParam);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns a one-element list holding the element's UniqueId as externalId, the label from
        /// getElemNameByType, and the property map from GetDictProperties.
        /// </summary>
        public static List<ElemModel> GetElemModelList(bool isrvt, bool instancechecked, bool typechecked, Element elem)
        {
            List<ElemModel> modelList = new List<ElemModel>();
            string externalId = elem.UniqueId;
            string Name = getElemNameByType(elem, isrvt);

            Dictionary<string, Dictionary<string, string>> elements = GetDictProperties(isrvt, instancechecked, typechecked, elem);

            modelList.Add(new ElemModel() { externalId = externalId, name = Name, elements = elements });

            return modelList;
        }

        /// <summary>
        /// For a project element, builds FamilyName (IntegerId): family Desk with id 4521 gives
        /// Desk (4521). With no type, the name part is empty, giving " (4521)". For a family
        /// element, returns the trimmed element name, and for null returns &lt;null&gt;.
        /// </summary>
        public static string getElemNameByType(Element elem, bool isrvt)
        {
            string result = "<null>";
            if (elem != null)
            {
                if (isrvt)
                {
                    string CatName = elem.Category.Name;
                    string FTName = string.Empty;
                    ElementId tid = elem.GetTypeId();
                    if (tid != ElementId.InvalidElementId)
                    {
                        Element etype = elem.Document.GetElement(tid);
                        if (etype != null)
                        {
                            ElementType et = etype as ElementType;
                            // FamilyName names the family rather than the type, so instances of
                            // different types in one family get the same text part.
                            FTName = et.FamilyName;
                        }
                    }
                    result = string.Format("{0} ({1})", FTName.Trim(), elem.Id.IntegerValue);
                }
                else
                {
                    result = elem.Name.Trim() ?? "";
                }
            }
            return result;
        }

        /// <summary>
        /// Builds a longer label from category, type name, element name and id. Category Doors,
        /// type 900x2100, element name 900x2100 and id 77 give Doors 900x2100 900x2100(77), with no
        /// space before the parenthesis.
        /// </summary>
        public static string GetDescription4Element(Element elem, bool isrvt)
        {
            string result = "<null>";
            if (elem != null)
            {
                if (isrvt)
                {
                    string CatName = elem.Category.Name;
                    string FTName = string.Empty;
                    ElementId tid = elem.GetTypeId();
                    if (tid != ElementId.InvalidElementId)
                    {
                        Element etype = elem.Document.GetElement(tid);
                        if (etype != null)
                        {
                            // Unlike getElemNameByType, this uses the type's own name, not its
                            // family name.
                            FTName = etype.Name;
                        }
                    }
                    result = string.Format("{0} {1} {2}({3})", CatName.Trim(), FTName.Trim(), elem.Name.Trim(), elem.Id.IntegerValue);
                }
                else
                {
                    result = elem.Name.Trim() ?? "";
                }
            }
            return result;
        }

        /// <summary>
        /// Formats a parameter's value as text according to its storage type. The result can still
        /// be null when neither the value nor the fallback yields text.
        /// </summary>
        private static string getVal(Parameter p)
        {
            string val = "";

			switch (p.StorageType)
            {
                case StorageType.None:
                    val = "none";
                    break;

                case StorageType.Integer:
                    // Yes/No values are read as integers, and any nonzero value becomes true.
                    if (p.Definition.ParameterType == ParameterType.YesNo)
                    {
                        if (p.AsInteger() == 0)
                            val = "false";
                        else
                            val = "true";
                    }
                    else
                    {
                        val = p.AsInteger().ToString();
                    }
                    break;

                case StorageType.Double:
                    // These three named parameters skip the unit lookup and get the bare display
                    // string.
                    if (p.Definition.Name != "CWFU" &&
                        p.Definition.Name != "HWFU" &&
                        p.Definition.Name != "WFU")
                    {
                        string needfulText = "";
                        // GetUnitTypeId can throw for a parameter that has no unit. Any exception
                        // is swallowed and leaves the suffix empty, so the value is still written.
                        try
                        {
                            ForgeTypeId ftp = p.GetUnitTypeId();
                            needfulText = getNeedfulUnitText(ftp);
                        }
                        catch (Exception) { }

                        // Concatenating a null display string with the suffix yields the suffix
                        // alone, so this branch never leaves val null.
                        val = p.AsValueString() + needfulText;
                    }
                    else
                        val = p.AsValueString();
                    break;

                case StorageType.String:
                    // AsString can return null for a text parameter with no value, which sends it
                    // to the fallback below.
                    val = p.AsString();
                    break;

                case StorageType.ElementId:
                    val = p.AsValueString() ?? "";
                    break;
            }

            // если значение параметра не найдено → пробуем имя типа или семейства
            if (val == null)
            {
                // val can be null here only from the String branch or the bare-double branch
                // above, and the fallback may itself return null.
                val = TryGetTypeOrFamilyName(p);
            }

            return val;
        }

        /// <summary>
        /// Handles only the built-in type and family parameters, reading that same built-in
        /// parameter from the owning element as a display string. Any other parameter, or a
        /// definition that is not internal, gives null.
        /// </summary>
        private static string TryGetTypeOrFamilyName(Parameter p)
        {
            // Попробуем извлечь имя типа или семейства по BuiltInParameter
            var def = p.Definition as InternalDefinition;
            if (def != null)
            {
                if (def.BuiltInParameter == BuiltInParameter.ELEM_TYPE_PARAM)
                    return p.Element?.get_Parameter(BuiltInParameter.ELEM_TYPE_PARAM)?.AsValueString();

                if (def.BuiltInParameter == BuiltInParameter.ELEM_FAMILY_PARAM)
                    return p.Element?.get_Parameter(BuiltInParameter.ELEM_FAMILY_PARAM)?.AsValueString();
            }
            return null;
        }

        /// <summary>
        /// Family-document counterpart of getVal. Values are read through the given family type, so
        /// the same parameter gives a different value for each type. ElementId parameters stay
        /// empty, and a null from AsString is returned as is, with no fallback.
        /// </summary>
        private static string getValFamParam(FamilyParameter p, FamilyType t)
        {
            string val = "";

            switch (p.StorageType)
            {
                case StorageType.None:
                    val = "none";
                    break;

                case StorageType.Integer:
                    if (p.Definition.ParameterType == ParameterType.YesNo)
                    {
                        if (t.AsInteger(p) == 0)
                            val = "false";
                        else
                            val = "true";
                    }
                    else
                    {
                        val = t.AsInteger(p).ToString();
                    }
                    break;

                case StorageType.Double:
                    if (p.Definition.Name != "CWFU" &&
                        p.Definition.Name != "HWFU" &&
                        p.Definition.Name != "WFU")
                    {
                        string needfulText = "";
                        try
                        {
                            ForgeTypeId ftp = p.GetUnitTypeId();
                            needfulText = getNeedfulUnitText(ftp);
                        }
                        catch (Exception) { }

                        val = t.AsValueString(p) + needfulText;
                    }
                    else
                        val = t.AsValueString(p);
                    break;

                case StorageType.String:
                    val = t.AsString(p);
                    break;

                case StorageType.ElementId:

                    break;
            }

            return val;
        }

        /// <summary>
        /// Maps four unit ids to suffixes appended after display strings. Any other unit, such as
        /// feet or meters, gives an empty suffix.
        /// </summary>
        private static string getNeedfulUnitText(ForgeTypeId forgeTypeId)
        {
            string needfulUnitText = "";
            if (forgeTypeId.Equals(UnitTypeId.Millimeters))
                needfulUnitText = " mm";
            else if (forgeTypeId.Equals(UnitTypeId.Degrees))
                needfulUnitText = " degree";
            else if (forgeTypeId.Equals(UnitTypeId.SquareMeters))
                needfulUnitText = " m²";
            else if (forgeTypeId.Equals(UnitTypeId.CubicMeters))
                needfulUnitText = " m³";
            return needfulUnitText;
        }
        /// <summary>
        /// Keeps a parameter only when its group label exactly matches one of twelve fixed labels,
        /// using an ordinal, case-sensitive comparison. LabelUtils returns labels in the Revit
        /// interface language, so these labels only match when the interface uses the same
        /// language.
        /// </summary>
        private static bool checkGroupParamName(string nameGroupParam)
        {
            bool result = false;
            string[] necessaryGroup = new string[] {
                "Данные",
                "Идентификация",
                "Материалы и отделка",
                "Механизмы",
                "Прочее",
                "Размеры",
                "Стадии",
                "Строительство",
                "Текст",
                "Результаты анализа",
                "Результаты расчета",
                "Геометрия разделения"
            };
            if (necessaryGroup.Contains(nameGroupParam))
                result = true;
            return result;
        }
    }
}
