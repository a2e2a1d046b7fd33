using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml;
using UnityEngine;

/// <summary>
/// Every item of the game by ID, read from the XML text asset at Resources path "Data/Items"
/// (src/Data/Items.xml). An Usable or Equipable element's attributes fill the item's fields of the
/// same name (Vector3 written "x,y,z", inventoryIcon a Resources path of a Sprite); its child
/// elements fill the socket fields, and a "stats" child fills the CharacterStats by property name
/// (damage ranges written "min-max"). The asset is parsed once and again only if it is replaced.
/// </summary>
public static class ItemDatabase
{
    public const string ResourcePath = "Data/Items";

    /// <summary>
    /// The empty hand: the equipable a class wears when it has no weapon.
    /// </summary>
    public const int FistsItemID = 0;

    /// <summary>
    /// Gold coins: a usable that the inventory turns into its Gold count.
    /// </summary>
    public const int GoldItemID = 100;

    private static TextAsset s_source;
    private static Dictionary<int, UsableItem> s_usables = new Dictionary<int, UsableItem>();
    private static Dictionary<int, EquipableItem> s_equipables = new Dictionary<int, EquipableItem>();

    /// <summary>
    /// The usable with that ID, or null when there is none.
    /// </summary>
    public static UsableItem GetUsable(int id)
    {
        Load();
        UsableItem item;
        return s_usables.TryGetValue(id, out item) ? item : null;
    }

    /// <summary>
    /// The equipable with that ID, or null when there is none.
    /// </summary>
    public static EquipableItem GetEquipable(int id)
    {
        Load();
        EquipableItem item;
        return s_equipables.TryGetValue(id, out item) ? item : null;
    }

    private static void Load()
    {
        TextAsset asset = Resources.Load<TextAsset>(ResourcePath);
        if (asset == s_source)
            return;

        s_source = asset;
        s_usables.Clear();
        s_equipables.Clear();

        if (asset == null)
        {
            Debug.LogError("The item database is missing: no text asset at Resources path " + ResourcePath);
            return;
        }

        XmlDocument document = new XmlDocument();
        document.XmlResolver = null;
        document.LoadXml(asset.text);

        foreach (XmlNode node in document.DocumentElement.SelectNodes("Usable"))
        {
            UsableItem item = new UsableItem();
            Fill(item, node);
            s_usables[item.id] = item;
        }

        foreach (XmlNode node in document.DocumentElement.SelectNodes("Equipable"))
        {
            EquipableItem item = new EquipableItem();
            Fill(item, node);
            s_equipables[item.id] = item;
        }
    }

    private static void Fill(object target, XmlNode node)
    {
        Type type = target.GetType();

        foreach (XmlAttribute attribute in node.Attributes)
        {
            FieldInfo field = type.GetField(attribute.Name, BindingFlags.Public | BindingFlags.Instance);
            if (field == null)
                throw new FormatException("Item data: " + type.Name + " has no field " + attribute.Name);
            field.SetValue(target, Parse(attribute.Value, field.FieldType));
        }

        foreach (XmlNode child in node.ChildNodes)
        {
            if (child.NodeType != XmlNodeType.Element)
                continue;

            FieldInfo field = type.GetField(child.Name, BindingFlags.Public | BindingFlags.Instance);
            if (field == null)
                throw new FormatException("Item data: " + type.Name + " has no field " + child.Name);

            if (field.FieldType == typeof(CharacterStats))
            {
                field.SetValue(target, ParseStats(child));
            }
            else
            {
                object value = Activator.CreateInstance(field.FieldType);
                Fill(value, child);
                field.SetValue(target, value);
            }
        }
    }

    private static CharacterStats ParseStats(XmlNode node)
    {
        CharacterStats stats = new CharacterStats();
        foreach (XmlAttribute attribute in node.Attributes)
        {
            PropertyInfo property = typeof(CharacterStats).GetProperty(attribute.Name);
            if (property == null || !property.CanWrite)
                throw new FormatException("Item data: CharacterStats has no stat " + attribute.Name);
            property.SetValue(stats, Parse(attribute.Value, property.PropertyType));
        }
        return stats;
    }

    private static object Parse(string text, Type type)
    {
        CultureInfo culture = CultureInfo.InvariantCulture;

        if (type == typeof(string))
            return text;
        if (type == typeof(int))
            return int.Parse(text, culture);
        if (type == typeof(float))
            return float.Parse(text, culture);
        if (type == typeof(bool))
            return bool.Parse(text);
        if (type.IsEnum)
            return Enum.Parse(type, text);
        if (type == typeof(Vector3))
        {
            string[] parts = text.Split(',');
            return new Vector3(float.Parse(parts[0], culture), float.Parse(parts[1], culture), float.Parse(parts[2], culture));
        }
        if (type == typeof(DamageRange))
        {
            string[] parts = text.Split('-');
            return new DamageRange { min = int.Parse(parts[0], culture), max = int.Parse(parts[1], culture) };
        }
        if (type == typeof(Sprite))
            return Resources.Load<Sprite>(text);

        throw new FormatException("Item data: can't read a " + type.Name);
    }
}
