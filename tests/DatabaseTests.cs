/*
 * Integration tests that drive the library against a live database and against image folders made
 * under the application's base directory. Folder creates a folder under images and returns its
 * full path, and Image writes a 4x3 bitmap into a category's lowercase folder. Add writes such an
 * image and stores it as a photo of that category through PhotoFactory.Add, which is expected to
 * set the photo's Id. The tests share one database and one set of folders and reuse file names,
 * and they run one after another because parallelization is off for the assembly.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using Elbenor.Biz.Categories;
using Elbenor.Biz.Factory;
using Elbenor.Biz.Photography;
using Elbenor.Data;
using Xunit;

// The library through the SQL Server stand-in and MariaDB, with image files under the base directory.
public class DatabaseTests
{
	static string Folder(string name)
	{ return Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "images", name)).FullName; }

	static string Image(MainCat cat, string file)
	{
		// The 4 by 3 size matches the Height 3 and Width 4 that Add stores and the tests read
		// back.
		using (var image = new Bitmap(4, 3))
			image.Save(Path.Combine(Folder(cat.ToString().ToLower()), file));
		return file;
	}

	static MainCategory Cat(MainCat cat)
	{ return CatFactory.GetMainCatById((int)cat); }

	static Photo Add(MainCat cat, string file, PhotoType type, string description)
	{
		var pic = new Photo { FileName = Image(cat, file), Type = type, Description = description, Height = 3, Width = 4 };
		PhotoFactory.Add(pic, Cat(cat));
		return pic;
	}

	static int[] Ids(PhotoFileCollection photos)
	{ return photos.Cast<Photo>().Select(p => p.Id).ToArray(); }

	[Fact]
	public void LoginGivesTheAdminsIdForTheRightNameAndPassword()
	{
		// The mysql client makes sure the admin row exists and prints its admin_id. The -N option
		// leaves out the column header, so the output is just the id for int.Parse.
		var mysql = Process.Start(new ProcessStartInfo("mysql", "-uelbenor -pelbenor -N elbenor -e \"INSERT IGNORE INTO admins (user_name, pass) "
			+ "VALUES ('ada', 'lovelace'); SELECT admin_id FROM admins WHERE user_name = 'ada'\"") { RedirectStandardOutput = true, UseShellExecute = false });
		int id = int.Parse(mysql.StandardOutput.ReadToEnd());
		Assert.Equal(id, AdminSingler.Instance.Login("ada", "lovelace"));
		Assert.Equal(0, AdminSingler.Instance.Login("ada", "wrong"));
		Assert.Equal(0, AdminSingler.Instance.Login("bob", "lovelace"));
	}

	[Fact]
	public void TheMainCategoriesAreListed()
	{
		CategoryCollection cats = CatSingler.Instance.MainCategories;
		Assert.Equal(new[] { "People", "Places", "Things" }, cats.Cast<Category>().Select(c => c.Name));
		Assert.Equal(2, cats[MainCat.Places].Id);
		Assert.True(cats.Exists("things"));
		Assert.Equal("Places", Cat(MainCat.Places).Name);
		Assert.Throws<ArgumentException>(() => CatFactory.GetMainCatById(99));
	}

	[Fact]
	public void ACategoryIsAddedWithItsRolloverImagesAndRemoved()
	{
		Photo on = Add(MainCat.Things, "on.png", PhotoType.Thumbnail, "on"), off = Add(MainCat.Things, "off.png", PhotoType.Thumbnail, "off");
		var gardens = new MainCategory { Name = "Gardens", OnImage = on, OffImage = off };
		gardens.Add();
		var added = (MainCategory)CatFactory.GetMainCats()["gardens"];
		Assert.Equal(new[] { gardens.Id, on.Id, off.Id }, new[] { added.Id, added.OnImage.Id, added.OffImage.Id });
		gardens.Remove();
		Assert.False(CatFactory.GetMainCats().Exists("gardens"));
	}

	[Fact]
	public void APhotoIsAddedUpdatedAndRemoved()
	{
		MainCategory people = Cat(MainCat.People);
		Image(MainCat.People, "new.png");
		Assert.Contains("new.png", people.PhotoFiles.Cast<PhotoFile>().Select(f => f.FileName));
		var pic = new Photo { FileName = "new.png", Type = PhotoType.Full, Description = "red barn", Height = 3, Width = 4 };
		PhotoFactory.Add(pic, people);
		Assert.Contains(pic.Id, Ids(people.Photos));
		Photo thumb = Add(MainCat.People, "thumb.png", PhotoType.Thumbnail, "barn");

		pic.Name = "Barn";
		pic.Description = "old barn";
		pic.ParentPic = thumb.Id;
		pic.Order = 5;
		pic.SetDisplay = new SetFacade { WindowHeight = 600, WindowWidth = 800 };
		PhotoFactory.Update(pic);
		Photo got = PhotoFactory.GetPic(pic.Id);
		// ImageFolder is expected to come back as "people", the lowercase category folder,
		// although pic never set it.
		Assert.Equal(new object[] { "new.png", PhotoType.Full, "people", "Barn", "old barn", 3, 4, thumb.Id, 5, 600, 800 },
			new object[] { got.FileName, got.Type, got.ImageFolder, got.Name, got.Description, got.Height, got.Width, got.ParentPic, got.Order, got.SetDisplay.WindowHeight, got.SetDisplay.WindowWidth });
		// Updating with SetDisplay null is expected to clear the stored window size, so GetPic
		// gives null.
		pic.SetDisplay = null;
		PhotoFactory.Update(pic);
		Assert.Null(PhotoFactory.GetPic(pic.Id).SetDisplay);

		PhotoFactory.Remove(pic);
		Assert.Throws<ArgumentException>(() => PhotoFactory.GetPic(pic.Id));
	}

	[Fact]
	public void RandomPhotosComeFromTheirCategory()
	{
		// Each main category first gets a Full photo, so every category has one to pick at random.
		foreach (MainCat cat in Enum.GetValues(typeof(MainCat)))
			Add(cat, "random.png", PhotoType.Full, "random");
		Assert.Equal("places", PhotoFactory.GetRandomPic(Cat(MainCat.Places)).ImageFolder);
		Assert.NotEqual(0, PhotoFactory.GetRandomPic().Id);
	}

	[Fact]
	public void ThumbnailsAndHomePhotosWhoseFilesExist()
	{
		Photo thumb = Add(MainCat.Things, "thumb.png", PhotoType.Thumbnail, "t"), full = Add(MainCat.Things, "full.png", PhotoType.Full, "f");
		Photo gone = Add(MainCat.Things, "gone.png", PhotoType.Thumbnail, "g");
		// The photo gone.png keeps its stored row but loses its file, and GetThumbs is expected to
		// leave it out along with the Full photo.
		File.Delete(Path.Combine(Folder("things"), "gone.png"));
		int[] thumbs = Ids(PhotoFactory.GetThumbs(Cat(MainCat.Things)));
		Assert.Contains(thumb.Id, thumbs);
		Assert.DoesNotContain(full.Id, thumbs);
		Assert.DoesNotContain(gone.Id, thumbs);

		// Once thumb is full's parent, GetPics(thumb) is expected to give only full, and ShowHome
		// puts full, but not thumb, among the home photos.
		full.ParentPic = thumb.Id;
		full.ShowHome = true;
		PhotoFactory.Update(full);
		Assert.Equal(new[] { full.Id }, Ids(PhotoFactory.GetPics(thumb)));
		int[] home = Ids(PhotoFactory.GetHomePics());
		Assert.Contains(full.Id, home);
		Assert.DoesNotContain(thumb.Id, home);
	}

	[Fact]
	public void AFolderHoldsStoredPhotosNewImagesAndNoOtherFiles()
	{
		Photo kept = Add(MainCat.Places, "kept.png", PhotoType.Full, "k"), gone = Add(MainCat.Places, "lost.png", PhotoType.Full, "l");
		File.Delete(Path.Combine(Folder("places"), "lost.png"));
		Image(MainCat.Places, "fresh.png");
		string junk = Guid.NewGuid() + ".txt";
		File.WriteAllText(Path.Combine(Folder("places"), junk), "no image");
		Folder("trash");
		MainCategory places = Cat(MainCat.Places);
		// GetPics is called for its effects on places. Photos is then expected to hold only stored
		// photos whose files exist, and PhotoFiles only new images with their size read. The text
		// file is expected to move to trash under a name that starts "pla_" and ends with its old
		// name.
		PhotoFactory.GetPics(places);
		Assert.Contains(kept.Id, Ids(places.Photos));
		Assert.DoesNotContain(gone.Id, Ids(places.Photos));
		PhotoFile fresh = places.PhotoFiles.Cast<PhotoFile>().Single(f => f.FileName == "fresh.png");
		Assert.Equal(new[] { 3, 4 }, new[] { fresh.Height, fresh.Width });
		Assert.DoesNotContain("kept.png", places.PhotoFiles.Cast<PhotoFile>().Select(f => f.FileName));
		Assert.False(File.Exists(Path.Combine(Folder("places"), junk)));
		Assert.Single(Directory.GetFiles(Folder("trash"), "pla_*_" + junk));
		Assert.Throws<ArgumentException>(() => PhotoFactory.GetPics(new MainCategory { Name = "Nowhere" }));
	}

	[Fact]
	public void SearchFindsThumbnailsByAnyOrAllWords()
	{
		Photo beach = Add(MainCat.Places, "beach.png", PhotoType.Thumbnail, "sunset beach");
		Photo hill = Add(MainCat.Places, "hill.png", PhotoType.Thumbnail, "sunset hill");
		// Both photos contain "sunset": one word finds both, "and" needs every word so only beach
		// matches, and "or" takes either. Contains is used because photos from other tests match
		// too.
		Assert.Equal(new[] { true, true }, new[] { beach.Id, hill.Id }.Select(Ids(PhotoFactory.GetThumbs(new Search("sunset"))).Contains));
		Assert.Equal(new[] { true, false }, new[] { beach.Id, hill.Id }.Select(Ids(PhotoFactory.GetThumbs(new Search("beach and sunset"))).Contains));
		Assert.Equal(new[] { true, true }, new[] { beach.Id, hill.Id }.Select(Ids(PhotoFactory.GetThumbs(new Search("beach or hill"))).Contains));
	}
}
