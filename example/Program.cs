/*
 * Logs an admin in with the two command-line arguments and stops when the login gives id 0, then
 * lists the main categories. It turns each image file of Places into a thumbnail photo through
 * PhotoFactory.Add. It then prints that category's photos, its thumbnails and a search for
 * "sunset", and steps through the photos two to a page before printing them as XML.
 */
using System;
using Elbenor.Biz.Categories;
using Elbenor.Biz.Factory;
using Elbenor.Biz.Photography;
using Elbenor.Data;

// What the photography web site does with the library, as a visitor and an admin.
// Usage: Example <admin user name> <password>
class Program
{
	static void Print(string title, PhotoFileCollection photos)
	{ Console.WriteLine(title);
	  foreach(Photo pic in photos)
	  { Console.WriteLine("  {0} {1} ({2}x{3}) \"{4}\"", pic.Id, pic.ImageUrl, pic.Width, pic.Height, pic.Description); }
	}

	static void Main(string[] args)
	{ int adminId = AdminSingler.Instance.Login(args[0], args[1]);
	  Console.WriteLine("Admin {0}: id {1}", args[0], adminId);
	  if(adminId == 0)
	  { return; }

	  Console.WriteLine("Main categories:");
	  foreach(MainCategory cat in CatSingler.Instance.MainCategories)
	  { Console.WriteLine("  {0} {1}", cat.Id, cat.Name); }

	  //the admin adds the new image files of Places as photos
	  MainCategory places = (MainCategory)CatSingler.Instance.MainCategories[MainCat.Places];
	  foreach(PhotoFile file in places.PhotoFiles)
	  { Photo pic = new Photo();
	    pic.FileName = file.FileName;
	    pic.ImageFolder = file.ImageFolder;
	    pic.Height = file.Height;
	    pic.Width = file.Width;
	    pic.Type = PhotoType.Thumbnail;
	    // The description is the file name without ".png" plus " at sunset", so beach.png gets
	    // "beach at sunset", which holds the word the search below asks for.
	    pic.Description = file.FileName.Replace(".png", "") + " at sunset";
	    PhotoFactory.Add(pic, places);
	    Console.WriteLine("Added {0} as photo {1}", pic.FileName, pic.Id);
	  }

	  Print("Photos of Places:", places.Photos);
	  Print("Thumbnails of Places:", PhotoFactory.GetThumbs(places));
	  Print("Search \"sunset\":", PhotoFactory.GetThumbs(new Search("sunset")));

	  PhotoCollection photos = places.Photos;
	  photos.PageSize = 2;
	  // View() shows the current page and View(PageType.Next) moves one page on, so each page is
	  // printed once.
	  for(int i = 0; i < photos.PageCount; i++)
	  { Console.WriteLine("Page {0}, photos {1}: {2}", photos.CurrentPageText, photos.CurrentRecordText, photos.View().Count);
	    photos.View(PageType.Next);
	  }

	  Console.WriteLine(photos.Xml);
	}
}
