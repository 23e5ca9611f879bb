/*
 * Checks the game's core rules by calling the loader and statistics instances directly after Play
 * starts a fresh run on cleared saved values, then comparing their results with the shown text and
 * the saved strings.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the game rests on: the tables the loader reads, the description wrapping, the hints
/// and combining.
/// </summary>
public class RuleTests {

	[Fact]
	public void LoaderSkipsHeaderBadIdEmptyNameAndElementRowsNotOfFourColumns() {
		Play.Start();
		ResourceLoader loader = null;
		Engine.Build(() => {
			loader = new GameObject("loader").AddComponent<ResourceLoader>();
			// Only row 5 is well formed: the header, the non-numeric id, the empty name, the
			// three-column row and the five-column row must all be dropped.
			loader.TextElements = new TextAsset("id\tname\timage\tdescription\n5\tA\ta\td\nx\tB\tb\td\n6\t\tc\td\n7\tC\tc\n8\tD\td\tdesc\textra");
			loader.TextGroups = new TextAsset(string.Empty);
			loader.TextEpisodes = new TextAsset(string.Empty);
			loader.TextMarket = new TextAsset(string.Empty);
		});
		Assert.Equal("A", loader.MakeElementById(5).el_name);
		foreach (int id in new int[] { 6, 7, 8 }) {
			Assert.Throws<KeyNotFoundException>(() => loader.MakeElementById(id));
		}
	}

	[Fact]
	public void DescWrapsAtFirstSpaceAfterLimitAndAtNewlines() {
		Play.Start();
		Play.Menu("START");
		Statistics.Instance.Desc("0123456789 0123456789 0123456789 abc def");
		// The break comes after the space that follows the limit, so no word is cut.
		Assert.Equal("0123456789 0123456789 0123456789 \nabc def", Play.Text("text_DescText"));
		Statistics.Instance.Desc("ab\ncd");
		// An existing newline comes out doubled.
		Assert.Equal("ab\n\ncd", Play.Text("text_DescText"));
		string word = new string('x', 40);
		Statistics.Instance.Desc(word);
		// A word longer than the limit with no space stays whole.
		Assert.Equal(word, Play.Text("text_DescText"));
	}

	[Fact]
	public void GetTipGroupsGivesLastHintAgainForFreeOnceNoPairIsLeft() {
		Play.Resume("Quest_prisonbreak", 2, "114 112 ");
		int[] els = new int[2];
		Assert.Equal(new int[] { 12, 11 }, ResourceLoader.Instance.GetTipGroups(ref els));
		Assert.Equal(new int[] { 112, 111 }, els);
		Assert.Equal(2, Statistics.Instance.Mana);
		// Finding 113 leaves no uncombined pair, so the hint repeats without spending mana.
		ResourceLoader.Instance.NewElement(113);
		Assert.Equal(new int[] { 12, 11 }, ResourceLoader.Instance.GetTipGroups(ref els));
		Assert.Equal(2, Statistics.Instance.Mana);
	}

	[Fact]
	public void CombineFindsRecipeInBothOrdersAndRecordsOnlyNewResults() {
		Play.Resume("Quest_prisonbreak", 2, "114 112 ");
		Button bars = ResourceLoader.Instance.MakeElementById(111);
		Button file = ResourceLoader.Instance.MakeElementById(112);
		Assert.Equal(new List<int> { 113 }, ResourceLoader.Instance.Combine(bars, file));
		Assert.Equal(new List<int> { 113 }, ResourceLoader.Instance.Combine(file, bars));
		// Combining an element with itself has no recipe and gives null.
		Assert.Null(ResourceLoader.Instance.Combine(bars, bars));
		// Both orders made 113, yet the history holds it once.
		Assert.Equal("111 112 113;", PlayerPrefs.GetString("HISTORYQuest_prisonbreak"));
	}
}
