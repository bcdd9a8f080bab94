/*
 * Base of every config table: holds the rows of one data file and the lookups built over them.
 * The file is tab-separated text: lines that are blank or start with '#' are skipped, the first
 * other line names the columns (public field names of TRecord), each further line is one row.
 * Cells are converted to the field's type (int, short, byte, float, bool, string, enums); columns
 * that name no field are left out. After loading, the subclass builds its indexes in RebuildIndex.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

public abstract class SGConfigDataTable<TRecord> : ISGConfigDataTable where TRecord : class, new()
{
    /// <summary>
    /// Holds one entry per data line, in file order, including rows where some cells failed to
    /// parse.
    /// </summary>
    public List<TRecord> Records = new List<TRecord>();
    public bool isLoaded = false;

    // field name -> Dictionary<TKey, TRecord>
    private Dictionary<string, object> indexes = new Dictionary<string, object>();

    /// <summary>
    /// Clear runs first, so a missing asset leaves an empty table with isLoaded false. Indexes are
    /// built only after every row is parsed.
    /// </summary>
    public void LoadFromAssetPath(string path)
    {
        Clear();
        TextAsset asset = Resources.Load<TextAsset>(path);
        if (asset == null)
        {
            Debug.LogError("Cannot load config table: " + path);
            return;
        }
        ParseText(asset.text, path);
        RebuildIndex();
        isLoaded = true;
    }

    /// <summary>
    /// The subclass calls RebuildIndexByField once for each key field it wants to look up by.
    /// </summary>
    protected abstract void RebuildIndex();

    /// <summary>
    /// A field value whose type differs from TKey is converted with the invariant culture, so a
    /// short field holding 7 gives the int key 7 when TKey is int. Null values are skipped. When
    /// two records share a key, the first one keeps it. A value that cannot be converted throws out
    /// of this method.
    /// </summary>
    public void RebuildIndexByField<TKey>(string fieldName)
    {
        FieldInfo field = typeof(TRecord).GetField(fieldName, BindingFlags.Public | BindingFlags.Instance);
        if (field == null)
        {
            Debug.LogError(typeof(TRecord).Name + " has no field " + fieldName);
            return;
        }
        Dictionary<TKey, TRecord> index = new Dictionary<TKey, TRecord>();
        for (int i = 0; i < Records.Count; i++)
        {
            object value = field.GetValue(Records[i]);
            if (value == null)
            {
                continue;
            }
            TKey key = value is TKey ? (TKey)value : (TKey)Convert.ChangeType(value, typeof(TKey), CultureInfo.InvariantCulture);
            if (!index.ContainsKey(key))
            {
                index.Add(key, Records[i]);
            }
        }
        indexes[fieldName] = index;
    }

    /// <summary>
    /// Returns null when the key is null, when the field has no index, when TKey differs from the
    /// type the index was built with (the cast fails), or when the key is absent.
    /// </summary>
    public TRecord GetRecordByIndex<TKey>(string fieldName, TKey key)
    {
        object found;
        if (key == null || !indexes.TryGetValue(fieldName, out found))
        {
            return null;
        }
        Dictionary<TKey, TRecord> index = found as Dictionary<TKey, TRecord>;
        TRecord record;
        if (index != null && index.TryGetValue(key, out record))
        {
            return record;
        }
        return null;
    }

    public void Clear()
    {
        Records.Clear();
        indexes.Clear();
        isLoaded = false;
    }

    private void ParseText(string text, string path)
    {
        // Splitting on '\n' and then trimming '\r' handles both line-ending styles.
        string[] lines = text.Split('\n');
        FieldInfo[] columns = null;
        for (int n = 0; n < lines.Length; n++)
        {
            string line = lines[n].TrimEnd('\r');
            // Only a '#' in the first column marks a comment, because StartsWith checks the
            // untrimmed line.
            if (line.Trim().Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            string[] cells = line.Split('\t');
            // The first kept line is the header. A column whose trimmed name matches no public
            // field gets a null entry and is skipped in every row.
            if (columns == null)
            {
                columns = new FieldInfo[cells.Length];
                for (int i = 0; i < cells.Length; i++)
                {
                    columns[i] = typeof(TRecord).GetField(cells[i].Trim(), BindingFlags.Public | BindingFlags.Instance);
                }
                continue;
            }
            TRecord record = new TRecord();
            for (int i = 0; i < columns.Length; i++)
            {
                if (columns[i] == null)
                {
                    continue;
                }
                // A row shorter than the header gives its missing cells the empty string.
                string cell = i < cells.Length ? cells[i] : string.Empty;
                try
                {
                    SetField(record, columns[i], cell);
                }
                catch (Exception e)
                {
                    // The reported line number is 1-based and counts blank and comment lines. The
                    // field keeps its default value, and the row is still added.
                    Debug.LogErrorFormat("{0} line {1}: bad value '{2}' for {3} ({4})", path, n + 1, cell, columns[i].Name, e.Message);
                }
            }
            Records.Add(record);
        }
    }

    private static void SetField(TRecord record, FieldInfo field, string cell)
    {
        Type type = field.FieldType;
        if (type == typeof(string))
        {
            // Strings are stored untrimmed and may be empty.
            field.SetValue(record, cell);
            return;
        }
        cell = cell.Trim();
        // An empty non-string cell leaves the field's default value, for example 0 or false.
        if (cell.Length == 0)
        {
            return;
        }
        if (type == typeof(bool))
        {
            field.SetValue(record, bool.Parse(cell));
        }
        else if (type.IsEnum)
        {
            // Enum names are matched ignoring case. A number string is also accepted by
            // Enum.Parse.
            field.SetValue(record, Enum.Parse(type, cell, true));
        }
        else
        {
            // With the invariant culture, decimals must use '.' as the separator.
            field.SetValue(record, Convert.ChangeType(cell, type, CultureInfo.InvariantCulture));
        }
    }
}
