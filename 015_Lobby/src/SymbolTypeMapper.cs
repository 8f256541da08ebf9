/*
 * Builds lookup tables once, in the static constructor, between SymbolType values, their enum
 * names, and the Animator hashes of those names. The Map methods are try-style lookups, and the
 * Get methods index the dictionaries directly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SymbolTypeMapper
{
    private static readonly Dictionary<string, SymbolType> stringToTypeDictionary;
    private static readonly Dictionary<SymbolType, string> typeToStringDictionary;
    private static readonly Dictionary<SymbolType, int> typeToHashDicitionary;

    static SymbolTypeMapper()
    {
        var names = Enum.GetNames(typeof(SymbolType));

        int capacity = names.Length;
        stringToTypeDictionary = new(capacity);
        typeToStringDictionary = new(capacity);
        typeToHashDicitionary = new(capacity);

        for (int i = 0; i < names.Length; i++)
        {
            // The cast pairs the i-th name with value i. Enum.GetNames orders names by value, so
            // this matches only when the enum's values run 0, 1, 2 and so on.
            SymbolType currentType = (SymbolType)i;
            string s = names.GetValue(i).ToString();

            stringToTypeDictionary.Add(s, currentType);
            typeToStringDictionary.Add(currentType, s);
            // Animator.StringToHash of the name, so the result can be used as an Animator
            // parameter or state id.
            typeToHashDicitionary.Add(currentType, Animator.StringToHash(s));
        }
    }

    /// <summary>
    /// Returns false and leaves type unchanged when the name is not a SymbolType name.
    /// </summary>
    public static bool MapNameToType(string name, ref SymbolType type)
    {
        if (stringToTypeDictionary.ContainsKey(name))
        {
            type = stringToTypeDictionary[name];
            return true;
        }

        return false;
    }

    public static bool MapTypeToName(SymbolType type, ref string name)
    {
        if (typeToStringDictionary.ContainsKey(type))
        {
            name = typeToStringDictionary[type];
            return true;
        }

        return false;
    }

    public static bool MapTypeToHash(SymbolType type, ref int hash)
    {
        if (typeToHashDicitionary.ContainsKey(type))
        {
            hash = typeToHashDicitionary[type];
            return true;
        }

        return false;
    }

    /// <summary>
    /// Throws KeyNotFoundException for an unmapped value, unlike the Map methods.
    /// </summary>
    public static string GetNameFromType(SymbolType type)
    {
        return typeToStringDictionary[type];
    }

    public static SymbolType GetTypeFromName(string name)
    {
        return stringToTypeDictionary[name];
    }

    public static int GetHashFromType(SymbolType type)
    {
        return typeToHashDicitionary[type];
    }
}
