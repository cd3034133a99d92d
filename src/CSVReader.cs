using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Reads a CSV TextAsset: the first row is a header, fields may be quoted (commas, line breaks and
/// doubled quotes inside). Each data row with a non-empty first cell becomes a new T filled by
/// loadTable(grid, row) on the column-major grid[column, row], keyed by its id.
/// </summary>
public class CSVReader<T> where T : baseTable, new()
{
    public Dictionary<int, T> loadTable(TextAsset csvFile)
    {
        List<List<string>> rows = Parse(csvFile.text);
        int columns = 0;
        foreach (List<string> r in rows)
            columns = System.Math.Max(columns, r.Count);

        string[,] grid = new string[columns, rows.Count];
        for (int row = 0; row < rows.Count; ++row)
            for (int col = 0; col < rows[row].Count; ++col)
                grid[col, row] = rows[row][col];

        Dictionary<int, T> table = new Dictionary<int, T>();
        for (int row = 1; row < rows.Count; ++row)
        {
            if (string.IsNullOrEmpty(grid[0, row]))
                continue;
            T item = new T();
            item.loadTable(grid, row);
            table[item.id] = item;
        }
        return table;
    }

    private static List<List<string>> Parse(string text)
    {
        List<List<string>> rows = new List<List<string>>();
        List<string> row = new List<string>();
        StringBuilder field = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i < text.Length; ++i)
        {
            char c = text[i];
            if (quoted)
            {
                if (c != '"')
                    field.Append(c);
                else if (i + 1 < text.Length && text[i + 1] == '"')
                    field.Append(text[++i]);
                else
                    quoted = false;
            }
            else if (c == '"')
                quoted = true;
            else if (c == ',')
            {
                row.Add(field.ToString().Trim());
                field.Length = 0;
            }
            else if (c == '\n')
            {
                row.Add(field.ToString().Trim());
                field.Length = 0;
                rows.Add(row);
                row = new List<string>();
            }
            else if (c != '\r')
                field.Append(c);
        }
        if (field.Length > 0 || row.Count > 0)
        {
            row.Add(field.ToString().Trim());
            rows.Add(row);
        }
        return rows;
    }
}
