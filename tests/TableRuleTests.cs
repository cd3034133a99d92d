/*
 * Checks two table rules: that the CSV reader turns a text asset into a dictionary keyed by the id
 * column, and that GlobalDefine's tile distance agrees with the simulation's own neighbour lookup.
 * The private GetLinkedCoordinate method and the nested Direction enum are reached by reflection,
 * so the expected neighbours come straight from SimulationManager. The assembly attribute makes
 * xUnit run test classes one at a time, because these tests reset and reuse shared state such as
 * Host.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class TableRuleTests
{
    [Fact]
    public void CsvReaderSkipsHeaderKeepsQuotedCommasAndKeysById()
    {
        // The header row, a quoted field holding a comma and doubled quotes, a CRLF line end, a
        // row with an empty id and a last row with no trailing newline are all covered here.
        string csv = "id,Chinese,English,ChineseSimplified,Japanese,Korean\n"
                   + "7,a,\"Hello, \"\"you\"\"\",c,d,e\r\n"
                   + ",x,skipped,x,x,x\n"
                   + "3,f,Plain,h,i,j";
        Dictionary<int, LocalizationText> table = new CSVReader<LocalizationText>().loadTable(new TextAsset(csv));

        // Only ids 3 and 7 should remain, so the empty-id row is dropped; the SortedSet makes key
        // order irrelevant.
        Assert.Equal(new[] { 3, 7 }, new SortedSet<int>(table.Keys));
        // Columns map to languages by header position, so English is the third field, unquoted and
        // unescaped.
        Assert.Equal("Hello, \"you\"", table[7].textDic[SystemLanguage.English]);
        Assert.Equal("Plain", table[3].textDic[SystemLanguage.English]);
        Assert.Equal("j", table[3].textDic[SystemLanguage.Korean]);
    }

    [Fact]
    public void DistanceOneIsExactlyTheSimulationsSixLinkedTiles()
    {
        Host.Reset();
        GlobalDefine define = new GameObject("GlobalDefine").AddComponent<GlobalDefine>();
        SimulationManager sim = new GameObject("SimulationManager").AddComponent<SimulationManager>();
        MethodInfo linked = typeof(SimulationManager).GetMethod("GetLinkedCoordinate", BindingFlags.NonPublic | BindingFlags.Instance);
        System.Type direction = typeof(SimulationManager).GetNestedType("Direction", BindingFlags.NonPublic);

        // Two adjacent columns are tried, so one even x and one odd x are covered.
        foreach (int x in new[] { 4, 5 })
        {
            SortedSet<string> expected = new SortedSet<string>();
            foreach (object dir in System.Enum.GetValues(direction))
            {
                List<int> c = (List<int>)linked.Invoke(sim, new[] { x, 5, dir });
                expected.Add(c[0] + "," + c[1]);
            }
            SortedSet<string> near = new SortedSet<string>();
            // A 7-by-7 window around the centre is large enough to hold every tile at distance 1,
            // so the two sets can be compared exactly.
            for (int tx = x - 3; tx <= x + 3; tx++)
                for (int ty = 2; ty <= 8; ty++)
                    if (define.DistanceOfTile(tx, ty, x, 5) == 1)
                        near.Add(tx + "," + ty);
            Assert.Equal(expected, near);
        }
        Assert.Equal(0, define.DistanceOfTile(9, 4, 9, 4));
        // Example expectation: from (9,4) to (17,3) the distance is 8.
        Assert.Equal(8, define.DistanceOfTile(9, 4, 17, 3));
    }
}
