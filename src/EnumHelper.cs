/*
 * Reflection helpers for enums: reading a Description attribute, listing all values or names, and
 * drawing random ShapeType or ShapeColor values, optionally excluding one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using UnityEngine;
using Debug = UnityEngine.Debug;

public static class EnumHelper
{
    public static String GetEnumDescription(Enum value)
    {
        FieldInfo fi = value.GetType().GetField(value.ToString());

        DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);

        // Falls back to the member name when the field has no DescriptionAttribute.
        if (attributes != null && attributes.Length > 0)
            return attributes[0].Description;
        else
            return value.ToString();
    }

    public static IEnumerable<T> EnumToList<T>()
    {
        Type enumType = typeof(T);

        // Can't use generic type constraints on value types,
        // so have to do check like this
        if (enumType.BaseType != typeof(Enum))
            throw new ArgumentException("T must be of type System.Enum");

        Array enumValArray = Enum.GetValues(enumType);

        List<T> enumValList = new List<T>(enumValArray.Length);

        // The foreach casts each boxed value to int, so this works only for enums with an int
        // underlying type; Parse then turns the number string back into T.
        foreach (int val in enumValArray)
        {
            enumValList.Add((T)Enum.Parse(enumType, val.ToString()));
        }

        return enumValList;
    }

    public static string[] EnumToArray<T>()
    {
        Type enumType = typeof(T);

        return Enum.GetNames(enumType);
    }

    public static ShapeType GetRandomShapeEnum()
    {
        Array values = Enum.GetValues(typeof(ShapeType));

        // Random.Range with ints excludes the upper bound, so indices run from 0 to Length - 1.
        return (ShapeType)values.GetValue(UnityEngine.Random.Range(0, values.Length));
    }

    public static ShapeType GetRandomShapeEnum(ShapeType shapeToDiscard)
    {
        Array values = Enum.GetValues(typeof(ShapeType));

        ShapeType randomType;
        // Redraws until the value differs from the excluded one, so the enum needs at least two
        // members for the loop to end.
        do
        {
            randomType = (ShapeType)values.GetValue(UnityEngine.Random.Range(0, values.Length));
        }
        while (randomType == shapeToDiscard);

        return randomType;
    }

    public static ShapeColor GetRandomShapeColorEnum(ShapeColor colorToDiscard)
    {
        Array values = Enum.GetValues(typeof(ShapeColor));

        ShapeColor randomColor;
        do
        {
            randomColor = (ShapeColor)values.GetValue(UnityEngine.Random.Range(0, values.Length));
        }
        while (randomColor == colorToDiscard);

        return randomColor;
    }
}
