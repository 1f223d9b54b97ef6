using System.Collections.Generic;
using System.Globalization;
using System.Text;

/// <summary>
/// Reads comma-separated text; a quoted cell may hold commas and doubled quotes.
/// </summary>
public class CSVReader
{
    /// <summary>
    /// The grid is [column, line], one index larger than the text on each axis, with empty strings
    /// where a line is short. With skipEmptyLines, blank lines are left out.
    /// </summary>
    public static string[,] SplitCsvGrid(string csvText, bool skipEmptyLines = false)
    {
        List<List<string>> lines = new List<List<string>>();
        int width = 0;
        foreach (string line in csvText.Replace("\r", string.Empty).Split('\n'))
        {
            if (skipEmptyLines && line.Trim() == string.Empty)
            {
                continue;
            }
            List<string> cells = SplitCsvLine(line);
            lines.Add(cells);
            if (cells.Count > width)
            {
                width = cells.Count;
            }
        }

        string[,] grid = new string[width + 1, lines.Count + 1];
        for (int y = 0; y <= lines.Count; y++)
        {
            for (int x = 0; x <= width; x++)
            {
                grid[x, y] = y < lines.Count && x < lines[y].Count ? lines[y][x] : string.Empty;
            }
        }
        return grid;
    }

    static List<string> SplitCsvLine(string line)
    {
        List<string> cells = new List<string>();
        StringBuilder cell = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i < line.Length; i++)
        {
            char c = line[i];
            if (quoted)
            {
                if (c == '"' && i + 1 < line.Length && line[i + 1] == '"')
                {
                    cell.Append('"');
                    i++;
                }
                else if (c == '"')
                {
                    quoted = false;
                }
                else
                {
                    cell.Append(c);
                }
            }
            else if (c == '"')
            {
                quoted = true;
            }
            else if (c == ',')
            {
                cells.Add(cell.ToString());
                cell.Length = 0;
            }
            else
            {
                cell.Append(c);
            }
        }
        cells.Add(cell.ToString());
        return cells;
    }

    /// <summary>
    /// The songs of a config with the header path,name,type,diamonds,bmp,startTime, by path in file
    /// order. Lines without a path are skipped, and text with fewer columns gives no songs.
    /// </summary>
    public static Dictionary<string, Item> GetConfig(string csvText)
    {
        Dictionary<string, Item> songs = new Dictionary<string, Item>();
        string[,] grid = SplitCsvGrid(csvText, true);
        if (grid.GetUpperBound(0) < 6)
        {
            return songs;
        }
        for (int y = 1; y < grid.GetUpperBound(1); y++)
        {
            string path = grid[0, y].Trim();
            if (path == string.Empty)
            {
                continue;
            }
            Item item = new Item();
            item.path = path;
            item.name = grid[1, y];
            item.type = grid[2, y].Trim();
            int.TryParse(grid[3, y], NumberStyles.Integer, CultureInfo.InvariantCulture, out item.diamonds);
            float.TryParse(grid[4, y], NumberStyles.Float, CultureInfo.InvariantCulture, out item.bmp);
            float.TryParse(grid[5, y], NumberStyles.Float, CultureInfo.InvariantCulture, out item.startTime);
            songs[path] = item;
        }
        return songs;
    }
}
