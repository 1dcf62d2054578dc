// A stand-in for the CAD host's API: parameters, their definitions, units and group labels, and
// the family manager of a family document. A value is held as the UI shows it, in its own units.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Autodesk.Revit.DB
{
    public enum StorageType
    {
        None,
        Integer,
        Double,
        String,
        ElementId
    }

    public enum ParameterType
    {
        Invalid,
        Integer,
        Length,
        Text,
        YesNo
    }

    public enum BuiltInParameter
    {
        ELEM_TYPE_PARAM,
        ELEM_FAMILY_PARAM
    }

    /// <summary>
    /// Revit names these members PG_DATA, PG_IDENTITY_DATA and so on.
    /// </summary>
    public enum BuiltInParameterGroup
    {
        Data,
        IdentityData,
        Materials,
        Mechanical,
        Other,
        Dimensions,
        Phasing,
        Construction,
        Text,
        AnalysisResults,
        StructuralAnalysis,
        DivisionGeometry,
        Graphics
    }

    /// <summary>
    /// Group labels as a host running in Russian shows them.
    /// </summary>
    public static class LabelUtils
    {
        private static readonly Dictionary<BuiltInParameterGroup, string> labels = new Dictionary<BuiltInParameterGroup, string>
        {
            { BuiltInParameterGroup.Data, "Данные" },
            { BuiltInParameterGroup.IdentityData, "Идентификация" },
            { BuiltInParameterGroup.Materials, "Материалы и отделка" },
            { BuiltInParameterGroup.Mechanical, "Механизмы" },
            { BuiltInParameterGroup.Other, "Прочее" },
            { BuiltInParameterGroup.Dimensions, "Размеры" },
            { BuiltInParameterGroup.Phasing, "Стадии" },
            { BuiltInParameterGroup.Construction, "Строительство" },
            { BuiltInParameterGroup.Text, "Текст" },
            { BuiltInParameterGroup.AnalysisResults, "Результаты анализа" },
            { BuiltInParameterGroup.StructuralAnalysis, "Результаты расчета" },
            { BuiltInParameterGroup.DivisionGeometry, "Геометрия разделения" },
            { BuiltInParameterGroup.Graphics, "Графика" }
        };

        public static string GetLabelFor(BuiltInParameterGroup group)
        {
            return labels[group];
        }
    }

    public class ForgeTypeId
    {
        private readonly string typeId;

        public ForgeTypeId(string typeId)
        {
            this.typeId = typeId;
        }

        public override bool Equals(object obj)
        {
            return obj is ForgeTypeId other && other.typeId == typeId;
        }

        public override int GetHashCode()
        {
            return typeId.GetHashCode();
        }
    }

    public static class UnitTypeId
    {
        public static readonly ForgeTypeId Millimeters = new ForgeTypeId("millimeters");
        public static readonly ForgeTypeId Degrees = new ForgeTypeId("degrees");
        public static readonly ForgeTypeId SquareMeters = new ForgeTypeId("squareMeters");
        public static readonly ForgeTypeId CubicMeters = new ForgeTypeId("cubicMeters");
    }

    public class Definition
    {
        public Definition(string name, BuiltInParameterGroup parameterGroup, ParameterType parameterType)
        {
            Name = name;
            ParameterGroup = parameterGroup;
            ParameterType = parameterType;
        }

        public string Name { get; }

        public BuiltInParameterGroup ParameterGroup { get; }

        public ParameterType ParameterType { get; }
    }

    public class InternalDefinition : Definition
    {
        public InternalDefinition(string name, BuiltInParameterGroup parameterGroup, ParameterType parameterType, BuiltInParameter builtInParameter)
            : base(name, parameterGroup, parameterType)
        {
            BuiltInParameter = builtInParameter;
        }

        public BuiltInParameter BuiltInParameter { get; }
    }

    public class Parameter
    {
        private readonly object value;
        private readonly ForgeTypeId unit;

        public Parameter(Definition definition, StorageType storageType, object value, ForgeTypeId unit = null)
        {
            Definition = definition;
            StorageType = storageType;
            this.value = value;
            this.unit = unit;
        }

        public Definition Definition { get; }

        public StorageType StorageType { get; }

        public Element Element { get; internal set; }

        public int AsInteger()
        {
            return StorageType == StorageType.Integer ? (int)value : 0;
        }

        public string AsString()
        {
            return StorageType == StorageType.String ? (string)value : null;
        }

        public string AsValueString()
        {
            return ValueText.Of(StorageType, value, Element?.Document);
        }

        public ForgeTypeId GetUnitTypeId()
        {
            return unit ?? throw new InvalidOperationException(Definition.Name + ": значение без единиц");
        }
    }

    public class ParameterSet : IEnumerable<Parameter>
    {
        private readonly List<Parameter> parameters = new List<Parameter>();
        private readonly Element owner;

        internal ParameterSet(Element owner)
        {
            this.owner = owner;
        }

        public void Insert(Parameter parameter)
        {
            parameter.Element = owner;
            parameters.Add(parameter);
        }

        public IEnumerator<Parameter> GetEnumerator()
        {
            return parameters.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    internal static class ValueText
    {
        /// <summary>
        /// The value as the UI shows it, with no unit text; an ElementId value gives the name of
        /// the element it points to.
        /// </summary>
        internal static string Of(StorageType storageType, object value, Document doc)
        {
            switch (storageType)
            {
                case StorageType.Integer:
                case StorageType.Double:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
                case StorageType.String:
                    return (string)value;
                case StorageType.ElementId:
                    return doc?.GetElement((ElementId)value)?.Name;
                default:
                    return null;
            }
        }
    }

    public class FamilyManager
    {
        public FamilyTypeSet Types { get; } = new FamilyTypeSet();

        public FamilyParameterSet Parameters { get; } = new FamilyParameterSet();
    }

    public class FamilyTypeSet : List<FamilyType>
    {
    }

    public class FamilyParameterSet : List<FamilyParameter>
    {
    }

    public class FamilyParameter
    {
        private readonly ForgeTypeId unit;

        public FamilyParameter(Definition definition, StorageType storageType, bool isInstance, ForgeTypeId unit = null)
        {
            Definition = definition;
            StorageType = storageType;
            IsInstance = isInstance;
            this.unit = unit;
        }

        public Definition Definition { get; }

        public StorageType StorageType { get; }

        public bool IsInstance { get; }

        public ForgeTypeId GetUnitTypeId()
        {
            return unit ?? throw new InvalidOperationException(Definition.Name + ": значение без единиц");
        }
    }

    /// <summary>
    /// A family type holds a value for each family parameter.
    /// </summary>
    public class FamilyType
    {
        private readonly Dictionary<FamilyParameter, object> values = new Dictionary<FamilyParameter, object>();

        public FamilyType(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public void Set(FamilyParameter parameter, object value)
        {
            values[parameter] = value;
        }

        /// <summary>
        /// Revit's FamilyType.AsInteger returns a nullable int that is null when there is no
        /// integer value. This stub returns a plain int, gives 0 for other storage types, and
        /// throws KeyNotFoundException for a parameter that was never Set.
        /// </summary>
        public int AsInteger(FamilyParameter parameter)
        {
            return parameter.StorageType == StorageType.Integer ? (int)values[parameter] : 0;
        }

        public string AsString(FamilyParameter parameter)
        {
            return parameter.StorageType == StorageType.String ? (string)values[parameter] : null;
        }

        public string AsValueString(FamilyParameter parameter)
        {
            return ValueText.Of(parameter.StorageType, values[parameter], null);
        }
    }
}
