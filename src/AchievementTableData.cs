/// <summary>
/// Row of the achievement CSV: id (an AchievementCounter), Title (a localization id), then the five
/// level targets. Target[1] == 0 marks an achievement not reported to Play Games.
/// </summary>
public class AchievementTableData : baseTable
{
    public int Title { get; private set; }
    public int[] Target { get; private set; }

    public override void loadTable(string[,] grid, int row)
    {
        id = int.Parse(grid[0, row]);
        Title = int.Parse(grid[1, row]);
        Target = new int[5];
        for (int i = 0; i < 5; ++i)
        {
            Target[i] = int.Parse(grid[i + 2, row]);
        }
    }
}
