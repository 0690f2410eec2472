/*
 * Unit tests for the paging, XML and lookup rules of the library's collections and for how Search
 * splits its text, none of which touch the database. Files builds a PhotoFileCollection of files
 * named 1.png up to count, and Names joins the file names of one page. Test parallelization is
 * turned off for the whole assembly, so these tests and the database tests run one at a time.
 */
using System;
using Elbenor.Biz.Categories;
using Elbenor.Biz.Photography;
using Elbenor.Data;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class CollectionTests
{
	static PhotoFileCollection Files(int count)
	{
		var files = new PhotoFileCollection();
		for (int i = 1; i <= count; i++)
			files.Add(new PhotoFile { FileName = i + ".png" });
		return files;
	}

	static string Names(System.Collections.ArrayList view)
	{
		var names = "";
		foreach (PhotoFile file in view)
			names += file.FileName + " ";
		return names.Trim();
	}

	[Fact]
	public void PagesWrapAroundAtBothEnds()
	{
		var files = Files(5);
		files.PageSize = 2;
		Assert.Equal("1.png 2.png", Names(files.View()));
		Assert.Equal("1 to 2", files.CurrentRecordText);
		Assert.Equal("1 of 3", files.CurrentPageText);
		// Five files at two per page make three pages (1–2, 3–4 and 5). Next from the last page
		// wraps to the first, and Previous from the first wraps to the last.
		Assert.Equal("3.png 4.png", Names(files.View(PageType.Next)));
		Assert.Equal("5.png", Names(files.View(PageType.Next)));
		Assert.Equal("5 to 5", files.CurrentRecordText);
		Assert.Equal("1.png 2.png", Names(files.View(PageType.Next)));
		Assert.Equal("5.png", Names(files.View(PageType.Previous)));
		Assert.Equal("3 of 3", files.CurrentPageText);
	}

	[Fact]
	public void APageSizeOverTheCountOrAnEmptyCollectionIsOnePage()
	{
		var files = Files(3);
		// Page 2 is set before a page size of 10 leaves only one page, and Page is expected to
		// fall back to 1.
		files.Page = 2;
		files.PageSize = 10;
		Assert.Equal(1, files.Page);
		Assert.Equal("1.png 2.png 3.png", Names(files.View()));
		Assert.Equal("1 of 1", files.CurrentPageText);
		var empty = Files(0);
		Assert.Empty(empty.View(PageType.Next));
		Assert.Equal("0 to 0", empty.CurrentRecordText);
	}

	[Fact]
	public void CollectionsOfFilesAndOfPhotosAreWrittenAsXml()
	{
		var files = Files(1);
		files[0].Height = 30;
		Assert.Contains("file=\"1.png\" height=\"30\"", files.Xml);
		var photos = new PhotoCollection();
		photos.Add(new Photo { Id = 7, FileName = "a.png", Description = "café in Zürich" });
		Assert.Contains("id=\"7\"", photos.Xml);
		Assert.Contains("description=\"café in Zürich\"", photos.Xml);
	}

	[Fact]
	public void SearchTakesUpToThreeWordsAndOrOrAnd()
	{
		var search = new Search("sunset and beach");
		Assert.False(search.Or);
		Assert.Equal(new[] { "sunset", "beach", null }, new[] { search.WordOne, search.WordTwo, search.WordThree });
		search.Text = "red or blue";
		Assert.True(search.Or);
		Assert.Equal(new[] { "red", "blue", null }, new[] { search.WordOne, search.WordTwo, search.WordThree });
		// The lone "x" is dropped and only the first three other words are kept. With neither
		// "and" nor "or" in the text, Or is expected to be true.
		search.Text = "landscape forest x sea sky";
		Assert.True(search.Or);
		Assert.Equal(new[] { "landscape", "forest", "sea" }, new[] { search.WordOne, search.WordTwo, search.WordThree });
	}

	[Fact]
	public void CategoriesAreFoundByPositionMainCatAndLowercaseName()
	{
		var cats = new CategoryCollection();
		foreach (MainCat cat in Enum.GetValues(typeof(MainCat)))
			cats.Add(new MainCategory { Id = (int)cat, Name = cat.ToString() });
		Assert.Equal("People", cats[0].Name);
		Assert.Equal(2, cats[MainCat.Places].Id);
		Assert.Equal(3, cats["things"].Id);
		Assert.True(cats.Exists("places"));
		// Lookup by name uses the lowercase name, so "Places" is not found and cats["Things"]
		// throws. Index 3, past the three categories, throws ArgumentOutOfRangeException.
		Assert.False(cats.Exists("Places"));
		Assert.Throws<ArgumentOutOfRangeException>(() => cats[3]);
		Assert.Throws<ArgumentException>(() => cats["Things"]);
		cats.Remove(cats[MainCat.People]);
		Assert.False(cats.Exists("people"));
		Assert.Equal(3, cats["things"].Id);
	}
}
