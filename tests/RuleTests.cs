using UnityEngine;
using Unshamed.Guide;
using Xunit;

namespace Tests;

// The rules that the guide's jobs rest on.
public class RuleTests
{
	public RuleTests() => Host.Log();

	[Fact]
	public void NumbersAreWholeGroupedOrOneDecimalOrRounded()
	{
		// 1234.996 and 150.6 round to whole numbers, the first with a group separator; 12.34 keeps
		// one decimal.
		Assert.Equal("1,235", Requirements.Number(1234.996f));
		Assert.Equal("12.3", Requirements.Number(12.34f));
		Assert.Equal("151", Requirements.Number(150.6f));
	}

	[Fact]
	public void LabelsNameKnownStatsAndLocalizeOnlyKnownKeys()
	{
		Assert.Equal("Trees cut down", Requirements.Label("Tree"));
		Assert.Equal("Pickable Harvest", Requirements.Label("PickableHarvest"));
		Assert.Equal("Stew", Requirements.Label("$item_stew"));
		Assert.Equal("$item_missing", Requirements.Label("$item_missing"));
		Assert.Equal("12", Requirements.Label("12"));
	}

	[Fact]
	public void DifficultyTextSaysOrHarderOnlyWithEnemyTriggers()
	{
		Achievement hard = new() { m_difficultyRequirement = DifficultyRequirement.Hard };
		Assert.Equal("Hard combat difficulty only", Requirements.DifficultyText(hard));
		hard.m_enemyStatsTriggers.Add(new() { m_stat = "Troll" });
		Assert.Equal("Hard combat difficulty or harder", Requirements.DifficultyText(hard));
		Assert.Equal("Easy combat difficulty only", Requirements.DifficultyText(new() { m_difficultyRequirement = DifficultyRequirement.Easy }));
	}

	[Fact]
	public void TagScoreIsCappedAndMustGoOverTheNeed()
	{
		Achievement village = new() { m_id = "BuildVillage", m_statTrigger = [new() { m_stat = PlayerStatType.Piece_tagVillage, m_amountAboveEquals = 10 }] };
		Piece.m_tagStats = [0, 10];
		// At 10 the score only equals the need, which is not enough; 30 is capped at 11.5 and goes
		// over.
		Assert.Contains("<color=#A39884>10, needs over 10</color>", Extras.For(village, true));
		Piece.m_tagStats = [0, 30];
		Assert.Contains("<color=#74D966>11.5, needs over 10</color>", Extras.For(village, true));
	}

	[Fact]
	public void ExploreCountsStrictlyPastTheLineInEachDirection()
	{
		Host.Game();
		// The lines sit 10,350 m out on each axis: at z 10,350 north is reached but not passed,
		// south is 10,350 + 10,350 away and west 11,000 + 10,350.
		Player.m_localPlayer.transform.position = new Vector3(11000, 0, 10350);
		string rows = Extras.For(new Achievement { m_id = "ExploreNSEW" }, false);
		Assert.Contains("North: 0 m to go", rows);
		Assert.Contains("South: 20,700 m to go", rows);
		Assert.Contains("East: past the line", rows);
		Assert.Contains("West: 21,350 m to go", rows);
	}

	[Fact]
	public void ColumnsPairShortNamesAndGiveWideOnesARow()
	{
		string wide = "<b>A name wider than twenty-four</b>";
		// A wide name takes a row of its own in rich text and joins the list in plain text.
		Assert.Equal($"<size=92%><color=#D9CFBF>a<pos=50%>b\n{wide}\nc</color></size>", Fmt.Columns(["a", "b", wide, "c"], true));
		Assert.Equal("  a, A name wider than twenty-four", Fmt.Columns(["a", wide], false));
	}

	[Fact]
	public void LocFallsBackToTheSpacedOutName()
	{
		Assert.Equal("Stew", Fmt.Loc("$item_stew", "Stew_old"));
		Assert.Equal("Tree Birch old", Fmt.Loc("$tree_missing", "TreeBirch_old"));
		Assert.Equal("Tree Birch", Fmt.Loc("", "TreeBirch"));
	}
}
