/*
 * Tests LuckyNumDAL against a fresh SQLite database file for each test. xUnit builds a new class
 * instance per test, so the constructor runs the CDB.sql schema on a new temporary file every
 * time. The helpers add configurations through the DAL and insert numbers with raw SQL. Each
 * assertion then reads back through a new DAL, covering sorting, paging totals, lookup, update,
 * soft and hard delete, order-clause checks and unknown IDs.
 */
using System;
using System.IO;
using System.Linq;
using CEntities;
using IApplication.LuckyNumber;
using LuckyNum;
using Microsoft.Data.Sqlite;
using Xunit;

public class LuckyNumDALTests
{
    /// <summary>
    /// GetTempFileName creates an empty file, which SQLite opens as a new, empty database.
    /// </summary>
    private readonly string connectionString = "Data Source=" + Path.GetTempFileName();

    public LuckyNumDALTests()
    {
        // CDB.sql is read relative to the working directory, so it must be in the test output
        // folder.
        Execute(File.ReadAllText("CDB.sql"));
    }

    private long Execute(string sql, params object[] values)
    {
        using (var connection = new SqliteConnection(connectionString))
        {
            connection.Open();
            var command = new SqliteCommand(sql, connection);
            for (int i = 0; i < values.Length; i++)
            {
                command.Parameters.AddWithValue("@p" + i, values[i]);
            }
            return Convert.ToInt64(command.ExecuteScalar());
        }
    }

    private LuckyNumDAL NewDAL()
    {
        return new LuckyNumDAL(connectionString);
    }

    /// <summary>
    /// Sets only BNumber and reads back the ConfigID that the add writes into the object. The
    /// numbers go straight into L_LuckyNum, since the DAL has no method that inserts them.
    /// </summary>
    private int Add(int bNumber, params int[] numbers)
    {
        var config = new L_LuckyNumConfig { BNumber = bNumber };
        Assert.True(NewDAL().addLuckyNumConfig(config));
        foreach (int number in numbers)
        {
            Execute("INSERT INTO L_LuckyNum (ConfigID, Number) VALUES (@p0, @p1)", config.ConfigID, number);
        }
        return config.ConfigID;
    }

    [Fact]
    public void AddListsTheConfiguration()
    {
        int id = Add(100);
        // Single holds because every test starts with an empty database.
        var listed = Assert.Single(NewDAL().getAllLuckyNumConfig("ConfigID", "asc"));
        Assert.Equal(id, listed.ConfigID);
        Assert.Equal(100, listed.BNumber);
    }

    [Fact]
    public void ListsConfigurationsSorted()
    {
        Add(200);
        Add(100);
        Add(300);
        // Uppercase "DESC" is accepted, so the direction check ignores case.
        var list = NewDAL().getAllLuckyNumConfig("BNumber", "DESC");
        Assert.Equal(new[] { 300, 200, 100 }, list.Select(p => p.BNumber));
    }

    [Fact]
    public void PagesConfigurationsWithTotal()
    {
        Add(400);
        Add(100);
        Add(300);
        Add(200);
        int totalCount;
        // Sorted ascending, the rows are 100, 200, 300, 400. Skipping one and taking two gives 200
        // and 300, while the total still counts all four.
        var page = NewDAL().getPaggingLuckyNumConfig(new PagingParams { Start = 1, Limit = 2, Sort = "BNumber", Dir = "asc" }, out totalCount);
        Assert.Equal(4, totalCount);
        Assert.Equal(new[] { 200, 300 }, page.Select(p => p.BNumber));
    }

    [Fact]
    public void GetsConfigurationByID()
    {
        Add(100);
        int id = Add(200);
        Assert.Equal(200, Assert.Single(NewDAL().getLuckyNumConfig(id)).BNumber);
        Assert.Equal(200, NewDAL().getALuckyNumConfig(id).BNumber);
    }

    [Fact]
    public void UpdateWritesTheListedFields()
    {
        int id = Add(100);
        var update = new L_LuckyNumConfig { SubjectID = 11, ActionID = 12, BNumber = 13, ENumber = 14, StepSize = 15, Direction = 16, Mode = 17 };
        var dal = NewDAL();
        dal.getALuckyNumConfig(id);
        Assert.True(dal.updateLuckyNumConfig(id, update));
        var read = dal.getALuckyNumConfig(id);
        Assert.Equal(new[] { 11, 12, 13, 14, 15, 16, 17 },
            new[] { read.SubjectID, read.ActionID, read.BNumber, read.ENumber, read.StepSize, read.Direction, read.Mode });
    }

    [Fact]
    public void SoftDeleteHidesAndHardDeleteRemoves()
    {
        int id = Add(100);
        Assert.True(NewDAL().deleteLuckyNumConfig(id, true));
        Assert.Empty(NewDAL().getAllLuckyNumConfig("ConfigID", "asc"));
        // A soft delete keeps the row and only sets IsDel to 1.
        Assert.Equal(1, Execute("SELECT IsDel FROM L_LuckyNumConfig WHERE ConfigID = @p0", id));
        Assert.True(NewDAL().deleteLuckyNumConfig(id, false));
        Assert.Equal(0, Execute("SELECT COUNT(*) FROM L_LuckyNumConfig"));
    }

    [Fact]
    public void ListsAConfigurationsNumbersSorted()
    {
        int id = Add(100, 7, 3, 5);
        Add(200, 4);
        // An empty direction sorts ascending. The number 4 belongs to the other configuration and
        // is filtered out.
        var list = NewDAL().getAllLuckyNum(id, "Number", "");
        Assert.Equal(new[] { 3, 5, 7 }, list.Select(p => p.Number));
    }

    [Fact]
    public void PagesAConfigurationsNumbersWithTotal()
    {
        int id = Add(100, 1, 4, 2, 3);
        Add(200, 5, 6);
        int totalCount;
        // Sorted descending, the numbers are 4, 3, 2, 1, so skipping one gives 3 and 2. The total
        // is 4 because the other configuration's 5 and 6 are excluded.
        var page = NewDAL().getPaggingLuckyNum(id, new PagingParams { Start = 1, Limit = 2, Sort = "Number", Dir = "desc" }, out totalCount);
        Assert.Equal(4, totalCount);
        Assert.Equal(new[] { 3, 2 }, page.Select(p => p.Number));
    }

    /// <summary>
    /// The cases are a sort text containing a semicolon, a null sort, and a direction other than
    /// asc, desc or empty.
    /// </summary>
    [Theory]
    [InlineData("ConfigID;x", "")]
    [InlineData(null, "")]
    [InlineData("ConfigID", "up")]
    public void RejectsABadOrderClause(string sort, string dir)
    {
        Assert.Throws<ArgumentException>(() => NewDAL().getAllLuckyNumConfig(sort, dir));
        Assert.Throws<ArgumentException>(() => NewDAL().getAllLuckyNum(1, sort, dir));
    }

    [Fact]
    public void UnknownConfigIDThrowsWithTheID()
    {
        var dal = NewDAL();
        // Update is passed null, so its missing-ID error must come before it uses the object.
        Action[] calls = { () => dal.getLuckyNumConfig(42), () => dal.getALuckyNumConfig(42), () => dal.updateLuckyNumConfig(42, null), () => dal.deleteLuckyNumConfig(42, true) };
        // Assert.Throws<Exception> matches only the exact Exception type, not subclasses, and the
        // message must contain the requested ID.
        Assert.All(calls, call => Assert.Contains("42", Assert.Throws<Exception>(call).Message));
    }

    [Fact]
    public void UpdateKeepsConfigIDAndIsDel()
    {
        int id = Add(100);
        // The ConfigID and IsDel in the update object are not applied, so the configuration is
        // still found under its original ID.
        NewDAL().updateLuckyNumConfig(id, new L_LuckyNumConfig { ConfigID = 42, IsDel = 1 });
        Assert.Equal(id, NewDAL().getALuckyNumConfig(id).ConfigID);
    }
}
