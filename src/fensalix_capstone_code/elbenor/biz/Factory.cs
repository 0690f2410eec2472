using System;
using System.Data.SqlClient;
using System.IO;
using System.Collections;
using System.Drawing;
using Elbenor.Data;
using Elbenor.Biz.Categories;
using Elbenor.Biz.Photography;

namespace Elbenor.Biz.Factory
{
	public class AdminSingler
	{
		#region Singleton Pattern
		private static AdminSingler singInstance;

		static AdminSingler(){}

		private AdminSingler() {}


		public static AdminSingler Instance
		{
			get
			{
				if (singInstance == null)
				{ singInstance = new AdminSingler(); }

				return singInstance;
			}
		}
		#endregion

		
		public int Login(string userName, string pass)
		{ return (int)SqlHelper.ExecuteScalar("pr_login", userName, pass); }
	}


	public class CatSingler
	{
		#region CatSingler Singleton Pattern
		private static CatSingler singInstance;

		static CatSingler()
		{ Instance.MainCategories = CatFactory.GetMainCats(); }
		
		private CatSingler() {}

		
		public static CatSingler Instance
		{
			get
			{
				if (singInstance == null)
				{ singInstance = new CatSingler(); }

				return singInstance;
			}
		}
		#endregion


		#region CatSingler Attributes
		private CategoryCollection mainCats;


		public CategoryCollection MainCategories
		{
			get { return mainCats; }
			set { mainCats = value; }
		}
		#endregion
	}


	public class CatFactory
	{
		private CatFactory() {}
		
		#region Helpers
		private static void HydrateCat(Category cat, SqlDataReader dr)
		{ cat.Id = dr.GetInt32(0);
		  cat.Name = dr.GetString(1); 
		}


		private static void HydrateCat(SubCategory subCat, SqlDataReader dr)
		{ if (subCat.Parent == null)
		  { subCat.Parent = GetMainCatById(dr.GetInt32(2)); }
		  HydrateCat((Category)subCat, dr);
		}


		private static void HydrateCat(MainCategory mainCat, SqlDataReader dr)
		{ if(dr.GetValue(2).GetType() != typeof(DBNull))
		  { mainCat.OnImage = PhotoFactory.GetPic(dr.GetInt32(2)); }
		  if(dr.GetValue(3).GetType() != typeof(DBNull))
		  { mainCat.OffImage = PhotoFactory.GetPic(dr.GetInt32(3)); }
		  HydrateCat((Category)mainCat, dr);
		}
		#endregion


		public static CategoryCollection GetMainCats()
		{ CategoryCollection mainCats = new CategoryCollection();
		  SqlDataReader dr = SqlHelper.ExecuteReader("pr_cats_main_get"); 
		  MainCategory mainCat;
			
		  while (dr.Read())
		  { mainCat = new MainCategory();
		    HydrateCat(mainCat, dr);
		    mainCats.Add(mainCat);
		  }

		  dr.Close();
		  return mainCats;
		}


		public static MainCategory GetMainCatById(int catId)
		{ MainCategory mainCat = new MainCategory();
		  SqlDataReader dr = SqlHelper.ExecuteReader("pr_cat_main_get", catId);

		  if (!dr.Read())
		  { throw new ArgumentException(String.Format("No main category exists with an ID of {0}", catId.ToString()), "catId");}

		  HydrateCat(mainCat, dr);

		  dr.Close();
		  return mainCat;
		}


		public static void AddCategory(MainCategory mainCat)
		{ SqlParameter[] param = SqlHelper.GetParams("pr_cat_main_add");

		  param[0].Value = mainCat.Name;
		  if(mainCat.OnImage != null)
		  { param[1].Value = mainCat.OnImage.Id; }
		  if(mainCat.OffImage != null)
		  { param[2].Value = mainCat.OffImage.Id; }
		  
		  mainCat.Id = (int)SqlHelper.ExecuteScalar("pr_cat_main_add", param);
		}


		public static void RemoveCategory(MainCategory mainCat)
		{ SqlHelper.ExecuteNonQuery("pr_cat_main_remove", mainCat.Id); }
	}
	
	
	public class PhotoFactory
	{
		private PhotoFactory() {}

		#region Helpers
		private static void HydratePhoto(Photo pic, SqlDataReader dr)
		{ pic.Id = dr.GetInt32(0);
		  pic.Type = (PhotoType)Enum.Parse(typeof(PhotoType), dr.GetInt32(2).ToString());
		  pic.FileName = dr.GetString(1);
		  pic.ImageFolder = Enum.GetName(typeof(MainCat), dr.GetInt32(3)).ToLower();

		  //error checking for database Null values
		  if(dr.GetValue(4).GetType() != typeof(DBNull))
		  { pic.Name = dr.GetString(4); }
		  if(dr.GetValue(5).GetType() != typeof(DBNull))
		  { pic.Description = dr.GetString(5); }
		  if(dr.GetValue(6).GetType() != typeof(DBNull))
		  { pic.Height = dr.GetInt32(6); }
		  if(dr.GetValue(7).GetType() != typeof(DBNull))
		  { pic.Width = dr.GetInt32(7); }
		  if(dr.FieldCount > 8 && dr.GetValue(8).GetType() != typeof(DBNull))
		  { pic.ParentPic = dr.GetInt32(8); }
		  if(dr.FieldCount > 9)
		  { pic.ShowHome = dr.GetBoolean(9); }
		  if(dr.FieldCount > 10)
		  { pic.Order = dr.GetInt32(10); }
		  if(dr.FieldCount > 11 && dr.GetValue(11).GetType() != typeof(DBNull))
		  { pic.SetDisplay = new SetFacade();
			pic.SetDisplay.WindowHeight = dr.GetInt32(13);
		    pic.SetDisplay.WindowWidth = dr.GetInt32(12);
		  }
		}
		#endregion

		#region Modification
		public static void Add(Photo pic, MainCategory mainCat)
		{ pic.Id = 
		    Convert.ToInt32(SqlHelper.ExecuteScalar(
				"pr_pic_add",
				pic.FileName,
				(int)pic.Type,
				pic.FileName,
			    pic.Description,
				pic.Height,
				pic.Width,
			    mainCat.Id,
			    pic.Order));

		  mainCat.Photos.Add(pic);

		  string[] descs = pic.Description.Split(' ');
		  foreach(string desc in descs)
		  { SqlHelper.ExecuteNonQuery(
				                   "pr_pic_keyword_add",
								   pic.Id,
								   desc);
		  }
		}


	   	public static void Update(Photo pic)
		{ SqlHelper.ExecuteNonQuery(
				                   "pr_pic_update",
				                   pic.Id,
				                   pic.FileName,
				                   (int)pic.Type,
				                   pic.Name,
				                   pic.Description,
				                   pic.Height,
				                   pic.Width,
				                   pic.ShowHome,
				                   pic.Order );

		  if (pic.ParentPic > 0)
		  { SqlHelper.ExecuteNonQuery(
				                   "pr_pic_rel_add",
				                   pic.Id,
				                   pic.ParentPic ); }

		  SqlHelper.ExecuteNonQuery("pr_pic_keyword_delete", pic.Id);
		  string[] descs = pic.Description.Split(' ');
		  foreach(string desc in descs)
		  { SqlHelper.ExecuteNonQuery(
				                    "pr_pic_keyword_add",
								    pic.Id,
								    desc);
		  }
		
		  SqlHelper.ExecuteNonQuery("pr_pic_popup_delete",
				                    pic.Id);
		  if(pic.SetDisplay != null)
		  { SqlHelper.ExecuteNonQuery(
				                    "pr_pic_popup_add",
				                    pic.Id,
				                    pic.SetDisplay.WindowHeight,
				                    pic.SetDisplay.WindowWidth );
	      }
		}


		public static void Remove(Photo pic)
		{ SqlHelper.ExecuteNonQuery("pr_pic_delete", pic.Id); }
		#endregion

		#region Single Retrievals
		public static Photo GetPic(int photoId)
		{ Photo pic = new Photo();
		  SqlDataReader dr = SqlHelper.ExecuteReader("pr_pic_get", photoId); 
			
		  if (!dr.Read())
		  { throw new ArgumentException(
				String.Format("There is no record for a Photo with an ID of {0}.", photoId.ToString()), "photoId");
		  }

		  HydratePhoto(pic, dr);

		  dr.Close();
		  return pic;
		}
		#endregion

		#region Multiple Picture Retrievals
		public static Photo GetRandomPic(MainCategory mainCat)
		{ Photo pic = new Photo();
		  SqlDataReader dr = SqlHelper.ExecuteReader(
			                       "pr_pic_get_random",
			                      mainCat.Id); 
			
		  if (dr.Read())
		  { HydratePhoto(pic, dr); }
		  
		  dr.Close();
		  return pic;
		}


		public static Photo GetRandomPic()
		{ int randCatRange = new Random().Next(
				                           0, 
				                           3);
			
		  MainCategory randCat = (MainCategory)CatSingler.Instance.MainCategories[randCatRange];
		  return GetRandomPic(randCat);
		}


		public static PhotoCollection GetThumbs(MainCategory mainCat)
		{ PhotoCollection myPhotoCol = new PhotoCollection();
		  SqlDataReader dr = SqlHelper.ExecuteReader("pr_pic_thumbs_get", mainCat.Id);
		  Photo myPhoto;
			
		  while (dr.Read())
		  { myPhoto = new Photo();
		    HydratePhoto(myPhoto, dr);
		    if(myPhoto.FileExists)
			{ myPhotoCol.Add(myPhoto); }
		  }

		  dr.Close();
		  return myPhotoCol;
		}


		public static void GetPics(MainCategory mainCat)
		{ string imgDir = Path.Combine(
			                         Path.Combine(
				                            Path.GetFullPath(
				                                 AppDomain.CurrentDomain.BaseDirectory
															), 
				                            "images"
															), 
			                         mainCat.Name.ToLower());
		  string trashDir = Path.Combine(
				                         Path.GetFullPath(
				                              AppDomain.CurrentDomain.BaseDirectory
														), 
			                             Path.Combine("images", "trash"));

		  if(!Directory.Exists(imgDir))
		  { throw new ArgumentException(
				          String.Format("No directory exists at \"{0}\".", imgDir), "dir"); }

		  //get photos from database
		  SqlDataReader dr = SqlHelper.ExecuteReader(
												"pr_pics_get_by_main_cat",
			                                    mainCat.Id);
		  Hashtable nameIDs;
		  Photo myPhoto;
		  PhotoFile picFile;
		  Image editPhoto;
		  string[] imgPath;
		  string photoFile;
			
		  mainCat.Photos = new PhotoCollection();
		  nameIDs = new Hashtable();
		  while (dr.Read())
		  { myPhoto = new Photo();
		    HydratePhoto(myPhoto, dr);
		    if(myPhoto.FileExists)
		    { mainCat.Photos.Add(myPhoto);
		      nameIDs[myPhoto.FileName] = myPhoto.Id;
		    }
		  }

		  dr.Close();

		  //get photos from File System
		  mainCat.PhotoFiles = new PhotoFileCollection();
		  imgPath = Directory.GetFiles(imgDir);
		  foreach(string path in imgPath)
		  { photoFile = Path.GetFileName(path);

			if(!nameIDs.ContainsKey(photoFile))
		    { picFile = new PhotoFile();

			  try
			  {
			    editPhoto = Image.FromFile(path);
			    
			    picFile.Height = editPhoto.Height;
			    picFile.Width = editPhoto.Width;
			    editPhoto.Dispose();
			    picFile.FileName = photoFile;
			    picFile.ImageFolder = mainCat.Name.ToLower();

			    mainCat.PhotoFiles.Add(picFile);
			  }
			  catch(OutOfMemoryException)
			  { File.Move(
				        path, 
				        Path.Combine(trashDir, String.Format("{0}_{1}_{2}",
						               mainCat.Name.ToLower().Substring(0, 3),
				                       DateTime.Now.Ticks.ToString(),
				                       photoFile))); }
			}
		  }
		}


		public static PhotoCollection GetPics(Photo thumb)
		{ PhotoCollection myPhotoCol = new PhotoCollection();
		  SqlDataReader dr = SqlHelper.ExecuteReader(
			                        "pr_pics_get_by_thumb_pic", thumb.Id);
		  Photo myPhoto;
			
		  while (dr.Read())
		  { myPhoto = new Photo();
		    HydratePhoto(myPhoto, dr);
		    if(myPhoto.FileExists)
			{ myPhotoCol.Add(myPhoto); }
		  }

		  dr.Close();
		  return myPhotoCol;
		}


		public static PhotoCollection GetHomePics()
		{ PhotoCollection myPhotoCol = new PhotoCollection();
		  SqlDataReader dr = SqlHelper.ExecuteReader("pr_pics_get_by_home");
		  Photo myPhoto;
			
		  while (dr.Read())
		  { myPhoto = new Photo();
		    HydratePhoto(myPhoto, dr);
		    if(myPhoto.FileExists)
		    { myPhotoCol.Add(myPhoto); }
		  }

		  dr.Close();
		  return myPhotoCol;
		}
		
		#endregion

		#region Search Retrievals
		public static PhotoCollection GetThumbs(Search picSearch)
		{ PhotoCollection pfc = new PhotoCollection();
		  Photo pic;
		  SqlParameter[] param = SqlHelper.GetParams("pr_pic_search");

		  param[0].Value = picSearch.Or;
		  param[1].Value = picSearch.WordOne;
		  if(picSearch.WordTwo != null)
		  { param[2].Value = picSearch.WordTwo; }
		  else { param[2].Value = DBNull.Value; }
		  if(picSearch.WordThree != null)
		  { param[3].Value = picSearch.WordThree; }
		  else { param[3].Value = DBNull.Value; }

		  SqlDataReader dr = SqlHelper.ExecuteReader("pr_pic_search", param);
			
		  while (dr.Read())
		  { pic = new Photo();
		    HydratePhoto(pic, dr);
		    if(pic.FileExists)
		    { pfc.Add(pic); }
		  }

		  dr.Close();
		  return pfc;
		}
		#endregion
	}
}
