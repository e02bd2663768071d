/*
 * Unit tests with no player: the Unit big-number type, the data formulas for baskets, areas and
 * enemies, and SecurePlayerPrefs round trips and tamper handling. Parallel runs are turned off for
 * the whole assembly, since tests here and in the scenario classes share static singletons, prefs
 * and the console. The classes that touch engine objects or prefs reset the engine before each
 * test.
 */
using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The rules every job rests on: big-number arithmetic, the level formulas and the encrypted saves.
public class UnitTests
{
    public UnitTests()
    {
        // Fixing the culture makes numbers format and parse with '.', as in 1.5$1, on any machine
        // locale.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
    }

    [Fact]
    public void ParseNormalizesAndRoundTripsThroughText()
    {
        Unit u = Unit.Parse(1500);
        // Unit text is a mantissa, '$', then a count of thousands: 1500 is 1.5$1, and 2.5$2 below
        // is 2.5 × 1000² = 2500000.
        Assert.Equal("1.5$1", u.StringData());
        Assert.Equal(1500, u.ToRawValue(), 3);
        Assert.Equal(2500000, Unit.Parse("2.5$2").ToRawValue(), 3);
        Assert.Equal(42, Unit.Parse("42").ToRawValue(), 3);
        Assert.Equal(u.StringData(), Unit.Parse(u.StringData()).StringData());
    }

    [Fact]
    public void UnitStringUsesLetterSuffixes()
    {
        Assert.Equal("999", Unit.Parse(999).ToUnitString());
        // Each letter is one more thousand step: a is 1000^1, z is 1000^26 so 2e78 prints 2.00z,
        // and aa follows at 1000^27 = 1e81.
        Assert.Equal("1.50a", Unit.Parse(1500).ToUnitString());
        Assert.Equal("2.00z", Unit.Parse(2e78).ToUnitString());
        Assert.Equal("1.00aa", Unit.Parse(1e81).ToUnitString());
    }

    [Fact]
    public void ArithmeticCarriesAcrossUnits()
    {
        // 999 + 2 = 1001 carries into the next unit and prints as 1.00a.
        Assert.Equal("1.00a", (Unit.Parse(999) + Unit.Parse(2)).ToUnitString());
        Assert.Equal(900, (Unit.Parse(1500) - Unit.Parse(600)).ToRawValue(), 3);
        // Subtraction may go below zero.
        Assert.Equal(-500, (Unit.Parse(1000) - Unit.Parse(1500)).ToRawValue(), 3);
        Assert.Equal(6e6, (Unit.Parse(2000) * Unit.Parse(3000)).ToRawValue(), 3);
        Assert.Equal(3000, (Unit.Parse(2000) * 1.5).ToRawValue(), 3);
        Assert.Equal(4, (Unit.Parse(8000) / Unit.Parse(2000)).ToRawValue(), 3);
        Assert.Equal(250, (Unit.Parse(1000) / 4).ToRawValue(), 3);
        // Five or more units apart, the smaller operand is dropped.
        Assert.Equal("1$6", (Unit.Parse(1e18) + Unit.Parse(5)).StringData());
    }

    [Fact]
    public void ComparisonsOrderByUnitThenValue()
    {
        Assert.True(Unit.Parse(1500) > Unit.Parse(999));
        Assert.True(Unit.Parse(999) < Unit.Parse(1000));
        Assert.True(Unit.Parse(2000) >= Unit.Parse(2000));
        Assert.True(Unit.Parse(1999) <= Unit.Parse(2000));
        Assert.False(Unit.Parse(3000) <= Unit.Parse(2000));
        Assert.True(Unit.Parse(1500) - Unit.Parse(1500) < Unit.one);   // spending it all leaves less than one
    }

    [Fact]
    public void PowMultipliesOncePerStep()
    {
        Assert.Equal(10000, Unit.Pow(10, 4).ToRawValue(), 3);
        // A negative step count multiplies zero times, leaving the starting value of one.
        Assert.Equal(1, Unit.Pow(1.15, -1).ToRawValue(), 6);
    }
}

public class DataTests
{
    [Fact]
    public void BasketCostAndProductGrowPerLevel()
    {
        // Basket cost grows by 1.15 a level (50 to 57.5) and product by 1.14 (10 to 11.4).
        Assert.Equal(50, Data.Instance.GetBasketData(0).Cost.ToRawValue(), 3);
        Assert.Equal(57.5, Data.Instance.GetBasketData(1).Cost.ToRawValue(), 3);
        Assert.Equal(10, Data.Instance.GetBasketData(1).Product.ToRawValue(), 3);
        Assert.Equal(11.4, Data.Instance.GetBasketData(2).Product.ToRawValue(), 3);
        // The hundred-level bonus multiplies by 1.5.
        Assert.Equal(10 * Math.Pow(1.14, 99) * 1.5, Data.Instance.GetBasketData(100).Product.ToRawValue(), 0);
    }

    [Fact]
    public void AreaValuesFollowTheAreaAndLevel()
    {
        // Only areaIndex and the level passed in are set before asking the data for that area.
        Engine.Reset();
        var go = new GameObject("area");
        go.SetActive(false);
        Area area = go.AddComponent<Area>();

        area.areaIndex = 0;
        Data.AreaData first = Data.Instance.GetAreaData(area, 1);
        Assert.Equal(100, first.OpenCost.ToRawValue(), 3);
        Assert.Equal(10, first.Product.ToRawValue(), 3);
        Assert.Equal(116.15, first.LvUpCost.ToRawValue(), 3);
        Assert.Equal(60f, first.StackDelay);

        area.areaIndex = 2;
        Data.AreaData third = Data.Instance.GetAreaData(area, 10);
        Assert.Equal(13700, third.OpenCost.ToRawValue(), 3);
        // Product grows by 1.14 a level from the area's level-1 value, nine steps up to level 10.
        Assert.Equal(1290 * Math.Pow(1.14, 9), third.Product.ToRawValue(), 2);
        Assert.Equal(420f, third.StackDelay);
    }

    [Fact]
    public void EnemyHpGrowsPerStage()
    {
        Assert.Equal(20, Data.Instance.GetAdventureEnemyData(0).Hp.ToRawValue(), 3);
        // Enemy hp grows by 1.14 a stage: 20 to 22.8.
        Assert.Equal(22.8, Data.Instance.GetAdventureEnemyData(1).Hp.ToRawValue(), 3);
    }
}

public class SecurePlayerPrefsTests
{
    public SecurePlayerPrefsTests()
    {
        // Each test gets a reset engine and its own temporary data folder, so prefs written by one
        // test can't reach the next.
        Engine.Reset();
        Engine.DataPath = System.IO.Directory.CreateTempSubdirectory("prefs").FullName;
    }

    [Fact]
    public void ValuesRoundTrip()
    {
        SecurePlayerPrefs.SetString("name", "Momo@1");
        SecurePlayerPrefs.SetLong("initTicks", 638000000000000000L);
        // Entries containing '@' and empty entries must survive the array round trip intact.
        SecurePlayerPrefs.SetStringArray("list", new[] { "a@1", "", "c" });

        Assert.Equal("Momo@1", SecurePlayerPrefs.GetString("name"));
        Assert.Equal(638000000000000000L, SecurePlayerPrefs.GetLong("initTicks", 0));
        Assert.Equal(new[] { "a@1", "", "c" }, SecurePlayerPrefs.GetStringArray("list"));
        Assert.True(SecurePlayerPrefs.HasKey("name"));
        Assert.Equal("none", SecurePlayerPrefs.GetString("missing", "none"));
        // A missing array reads as null, not as an empty array.
        Assert.Null(SecurePlayerPrefs.GetStringArray("missing"));
    }

    [Fact]
    public void TamperedValueReadsAsTheDefault()
    {
        SecurePlayerPrefs.SetLong("gems", 120);
        // Entries are stored under a hash of the key name plus a private salt, read here by
        // reflection, so the test can find and alter the raw stored value.
        string salt = (string)typeof(SecurePlayerPrefs).GetField("_saltForKey", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        string storedKey = SecurePlayerPrefs.MakeHash("gems" + salt);
        byte[] stored = Convert.FromBase64String(PlayerPrefs.GetString(storedKey));
        // Flipping bits in the first stored byte corrupts the value while leaving the key in
        // place.
        stored[0] ^= 0x55;
        PlayerPrefs.SetString(storedKey, Convert.ToBase64String(stored));

        // A corrupted value reads back as the supplied default rather than a wrong number.
        Assert.Equal(-1, SecurePlayerPrefs.GetLong("gems", -1));
    }
}
